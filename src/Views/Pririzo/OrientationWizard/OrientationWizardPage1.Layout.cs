/*
 * Builds the wizard page in code: a seven-row grid whose controls bind to the
 * OrientationWizardPage1VM taken from the app's Locator resource.
 */
using System.Diagnostics.CodeAnalysis;
using Maui.DataGrid;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using CyveLia.Extensions;
using CyveLia.UIControls;

namespace CyveLia.Views.Pririzo.OrientationWizard
{
	public partial class OrientationWizardPage1 : ContentView
	{
		private DataGrid BacksightPrisms;

		/// <summary>
		/// Tells nullability analysis that BacksightPrisms is assigned once this method returns.
		/// </summary>
		[MemberNotNull("BacksightPrisms")]
		private void InitializeComponent()
		{
			var appResources = Application.Current.Resources;
			string Translate(string key) => (string)((IMarkupExtension)new TextResourceExtension { Text = key }).ProvideValue(null);

			var inverseBoolConverter = new InverseBoolConverter();
			Resources = new ResourceDictionary
			{
				{ "InverseBoolConverter", inverseBoolConverter },
				{ "ColumnWidthForLabel", new GridLength(DeviceInfo.Idiom == DeviceIdiom.Tablet ? 250 : 150) }
			};

			BackgroundColor = (Color)appResources["WizardBackground"];
			SetBinding(BindingContextProperty, new Binding("OrientationWizardPage1VM", source: appResources["Locator"]));

			var grid = new Grid
			{
				Margin = (Thickness)appResources["GroupContainerMargin"],
				RowDefinitions =
				{
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Star),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto)
				}
			};

			// Step header
			var wizardStepLabel = new WizardStepLabel();
			wizardStepLabel.SetBinding(WizardStepLabel.StepCountTextProperty, new Binding("OrientationWizardPage1Dto.PositionDescription"));
			wizardStepLabel.SetBinding(WizardStepLabel.StepNameTextProperty, new Binding("OrientationWizardPage1Dto.CurrentPageTitle"));
			grid.Add(wizardStepLabel, 0, 0);

			// Measurement state
			var measurementStateImage = new Image
			{
				Style = new Style(typeof(Image))
				{
					Triggers =
					{
						new DataTrigger(typeof(Image))
						{
							Binding = new Binding("OrientationWizardPage1Dto.MeasurementState"),
							Value = "2",
							Setters = { new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("off") } }
						},
						new DataTrigger(typeof(Image))
						{
							Binding = new Binding("OrientationWizardPage1Dto.MeasurementState"),
							Value = "1",
							Setters = { new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("on") } }
						}
					},
					Setters = { new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("info_small_grey186") } }
				}
			};

			var measurementStateLabel = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center
			};
			measurementStateLabel.SetBinding(Label.TextProperty, new Binding("OrientationWizardPage1Dto.MeasurementStateText"));

			var activityIndicator = new ActivityIndicator { HeightRequest = 24 };
			activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsWaitingData"));
			activityIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsWaitingData"));

			var measurementStateFrame = new Frame
			{
				BorderColor = (Color)appResources["ElvinexOrange"],
				Content = new StackLayout
				{
					Margin = new Thickness(7, 0, 0, 0),
					VerticalOptions = LayoutOptions.Center,
					Orientation = StackOrientation.Horizontal,
					Children = { measurementStateImage, measurementStateLabel, activityIndicator }
				}
			};
			grid.Add(measurementStateFrame, 0, 1);

			// Station and prism list title
			var stationGrid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Auto)
				}
			};
			stationGrid.Add(new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				Text = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.Station"),
				Style = (Style)appResources["Large"]
			}, 0, 0);

			var stationIdLabel = new Label { Style = (Style)appResources["LargeAndBold"] };
			stationIdLabel.SetBinding(Label.TextProperty, new Binding("OrientationWizardPage1Dto.StationID"));
			stationGrid.Add(new Frame
			{
				BackgroundColor = Colors.Gainsboro,
				Padding = new Thickness(15, 5, 15, 5),
				Content = stationIdLabel
			}, 1, 0);

			var stationStack = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Children =
				{
					stationGrid,
					new Label
					{
						Style = (Style)appResources["Large"],
						Text = Translate("CyveLia.Core.Modules.Navigation.Assistants.DirectionControlWizard.Page1.TitlePrismList")
					}
				}
			};
			grid.Add(stationStack, 0, 2);

			// Backsight prisms
			var prismFrame = new Frame
			{
				BackgroundColor = (Color)appResources["ApplicationBackgroundColor"],
				Padding = new Thickness(6)
			};

			BacksightPrisms = new DataGrid
			{
				StyleId = "BacksightPrisms",
				HeaderLabelStyle = (Style)appResources["GridHeaderStyle"],
				RowHeight = (OnIdiom<int>)appResources["DataGridRowHeightForWizards"],
				BorderColor = (Color)appResources["ApplicationBackgroundColor"]
			};
			BacksightPrisms.SetBinding(DataGrid.ItemsSourceProperty, new Binding("BacksightPrisms"));

			var pointTemplate = CreatePointIDTemplate();
			var pointColumn = new DataGridColumn
			{
				PropertyName = ".",
				HorizontalContentAlignment = LayoutOptions.StartAndExpand,
				Title = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.PointID"),
				Width = new GridLength(5.3, GridUnitType.Star),
				CellTemplate = pointTemplate
			};
			BacksightPrisms.Columns.Add(pointColumn);

			var checkTemplate = IsToBeMeasuredTemplate;
			var checkColumn = new DataGridColumn
			{
				Title = Translate("CyveLia.Core.Modules.Navigation.Assistants.OrientationWizard.Header.BTCheck"),
				SortingEnabled = false,
				Width = new GridLength(4, GridUnitType.Star),
				CellTemplate = checkTemplate
			};
			BacksightPrisms.Columns.Add(checkColumn);

			var firstTemplate = new DataTemplate(LoadFirstBacksightTemplate);
			var firstColumn = new DataGridColumn
			{
				Title = Translate("CyveLia.Core.Modules.Navigation.Assistants.OrientationWizard.Header.FirstBT"),
				SortingEnabled = false,
				Width = new GridLength(4, GridUnitType.Star),
				CellTemplate = firstTemplate
			};
			BacksightPrisms.Columns.Add(firstColumn);

			prismFrame.Content = BacksightPrisms;
			grid.Add(prismFrame, 0, 3);

			// Other prisms
			var otherPrismsGrid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Auto)
				}
			};
			otherPrismsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("OtherPrismsExist"));

			var otherPrismsPicker = new BorderlessPicker
			{
				HorizontalOptions = LayoutOptions.Center,
				FontAttributes = FontAttributes.Bold,
				Title = Translate("Common.Dialogs.SelectWithDots"),
				TextColor = (Color)appResources["MenuBackground"],
				ItemDisplayBinding = new Binding("PointID"),
				BackgroundColor = Colors.Transparent
			};
			otherPrismsPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("OrientationWizardPage1Dto.OtherPrisms"));
			otherPrismsPicker.SetBinding(Picker.SelectedItemProperty, new Binding("OtherSelectedPrism"));
			otherPrismsGrid.Add(new Frame
			{
				BackgroundColor = Colors.Gainsboro,
				Content = otherPrismsPicker
			}, 0, 0);

			var addPrismButton = new BlackButton
			{
				Text = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.Button.Add")
			};
			addPrismButton.SetBinding(Button.CommandProperty, new Binding("AddPrismCommand"));
			otherPrismsGrid.Add(addPrismButton, 1, 0);
			grid.Add(otherPrismsGrid, 0, 4);

			// Options
			var optionsGrid = new Grid
			{
				Margin = new Thickness(6, 0, 6, 0),
				RowDefinitions =
				{
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto)
				},
				ColumnDefinitions =
				{
					new ColumnDefinition((GridLength)Resources["ColumnWidthForLabel"]),
					new ColumnDefinition()
				}
			};

			optionsGrid.Add(new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				Style = (Style)appResources["Large"],
				Text = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.TwoFaces")
			}, 0, 0);

			var twoFacesSwitch = new Switch { HorizontalOptions = LayoutOptions.End };
			twoFacesSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsTwoFaces"));
			optionsGrid.Add(twoFacesSwitch, 1, 0);

			optionsGrid.Add(new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				Style = (Style)appResources["Large"],
				Text = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.NumberSets")
			}, 0, 1);

			var numberSetsEntry = new RoundedEntry
			{
				HorizontalTextAlignment = TextAlignment.End,
				Keyboard = Keyboard.Numeric,
				WidthRequest = 50
			};
			numberSetsEntry.SetBinding(Entry.TextProperty, new Binding("NumberSets"));

			var numberSetsInfoImage = new Image { Source = ImageSource.FromFile("off") };
			numberSetsInfoImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("OrientationWizardPage1Dto.NumberSets.IsValid", converter: inverseBoolConverter));
			var showInfoTap = new TapGestureRecognizer();
			showInfoTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowInfoCommand"));
			showInfoTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("OrientationWizardPage1Dto.NumberSets.ValidationError"));
			numberSetsInfoImage.GestureRecognizers.Add(showInfoTap);

			optionsGrid.Add(new StackLayout
			{
				HorizontalOptions = LayoutOptions.End,
				Orientation = StackOrientation.Horizontal,
				Children = { numberSetsEntry, numberSetsInfoImage }
			}, 1, 1);

			optionsGrid.Add(new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				Style = (Style)appResources["Large"],
				Text = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.UseJoystick")
			}, 0, 2);

			var useJoystickSwitch = new Switch { HorizontalOptions = LayoutOptions.End };
			useJoystickSwitch.SetBinding(Switch.IsToggledProperty, new Binding("UseJoystick"));
			optionsGrid.Add(useJoystickSwitch, 1, 2);

			grid.Add(optionsGrid, 0, 5);

			grid.Add(new WizardButtons(), 0, 6);

			Content = grid;
		}
	}
}
