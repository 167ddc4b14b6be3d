/*
 * Builds the fifth relocation wizard page in code as a seven-row grid (step header, measurement
 * state, station, prism grid, prism picker, options, buttons), bound to the view model fetched
 * from "Locator".
 */
using Maui.DataGrid;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using CyveLia.Extensions;
using CyveLia.UIControls;

namespace CyveLia.Views.Pririzo.RelocationWizard;

public partial class RelocationWizardPage5 : ContentView
{
	private DataGrid BacksightPrisms;

	private void InitializeComponent()
	{
		Resources = new ResourceDictionary
		{
			{ "InverseBoolConverter", new InverseBoolConverter() },
			{ "ColumnWidthForLabel", (GridLength)new OnIdiom<GridLength> { Phone = 150, Tablet = 250 } }
		};

		BackgroundColor = FindResource<Color>("WizardBackground");
		SetBinding(BindingContextProperty, new Binding("RelocationWizardPage5VM", source: FindResource<object>("Locator")));

		var mainGrid = new Grid
		{
			Margin = FindResource<Thickness>("GroupContainerMargin")
		};
		mainGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
		mainGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
		mainGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
		mainGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
		mainGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
		mainGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
		mainGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));

		// Step header
		var stepLabel = new WizardStepLabel();
		Grid.SetRow(stepLabel, 0);
		stepLabel.SetBinding(WizardStepLabel.StepCountTextProperty, new Binding("RelocationWizardPage5Dto.PositionDescription"));
		stepLabel.SetBinding(WizardStepLabel.StepNameTextProperty, new Binding("RelocationWizardPage5Dto.CurrentPageTitle"));
		mainGrid.Children.Add(stepLabel);

		// Measurement state
		var measurementFrame = new Frame
		{
			BorderColor = FindResource<Color>("ElvinexOrange")
		};
		Grid.SetRow(measurementFrame, 1);

		var measurementStack = new StackLayout
		{
			Margin = new Thickness(7, 0, 0, 0),
			VerticalOptions = LayoutOptions.Center,
			Orientation = StackOrientation.Horizontal
		};

		var measurementStateStyle = new Style(typeof(Image));
		var offTrigger = new DataTrigger(typeof(Image))
		{
			Binding = new Binding("RelocationWizardPage5Dto.MeasurementState"),
			Value = "2"
		};
		offTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("off") });
		measurementStateStyle.Triggers.Add(offTrigger);
		var onTrigger = new DataTrigger(typeof(Image))
		{
			Binding = new Binding("RelocationWizardPage5Dto.MeasurementState"),
			Value = "1"
		};
		onTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("on") });
		measurementStateStyle.Triggers.Add(onTrigger);
		measurementStateStyle.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("info_small_grey186") });
		measurementStack.Children.Add(new Image { Style = measurementStateStyle });

		var measurementStateLabel = new Label
		{
			VerticalTextAlignment = TextAlignment.Center,
			VerticalOptions = LayoutOptions.Center
		};
		measurementStateLabel.SetBinding(Label.TextProperty, new Binding("RelocationWizardPage5Dto.MeasurementStateText"));
		measurementStack.Children.Add(measurementStateLabel);

		var waitingIndicator = new ActivityIndicator
		{
			HeightRequest = 24
		};
		waitingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsWaitingData"));
		waitingIndicator.SetBinding(IsVisibleProperty, new Binding("IsWaitingData"));
		measurementStack.Children.Add(waitingIndicator);

		measurementFrame.Content = measurementStack;
		mainGrid.Children.Add(measurementFrame);

		// Station and prism list title
		var stationStack = new StackLayout
		{
			Orientation = StackOrientation.Vertical
		};
		Grid.SetRow(stationStack, 2);

		var stationGrid = new Grid();
		stationGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
		stationGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));

		stationGrid.Children.Add(new Label
		{
			VerticalTextAlignment = TextAlignment.Center,
			Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.Station"),
			Style = FindResource<Style>("Large")
		});

		var stationIdFrame = new Frame
		{
			BackgroundColor = Colors.Gainsboro,
			Padding = new Thickness(15, 5, 15, 5)
		};
		Grid.SetColumn(stationIdFrame, 1);
		var stationIdLabel = new Label
		{
			Style = FindResource<Style>("LargeAndBold")
		};
		stationIdLabel.SetBinding(Label.TextProperty, new Binding("RelocationWizardPage5Dto.StationID"));
		stationIdFrame.Content = stationIdLabel;
		stationGrid.Children.Add(stationIdFrame);

		stationStack.Children.Add(stationGrid);
		stationStack.Children.Add(new Label
		{
			Style = FindResource<Style>("Large"),
			Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.DirectionControlWizard.Page1.TitlePrismList")
		});
		mainGrid.Children.Add(stationStack);

		// Backsight prisms
		var prismsFrame = new Frame
		{
			BackgroundColor = FindResource<Color>("ApplicationBackgroundColor"),
			Padding = new Thickness(6)
		};
		Grid.SetRow(prismsFrame, 3);

		BacksightPrisms = new DataGrid
		{
			HeaderLabelStyle = FindResource<Style>("GridHeaderStyle"),
			RowHeight = FindResource<OnIdiom<int>>("DataGridRowHeightForWizards"),
			BorderColor = FindResource<Color>("ApplicationBackgroundColor")
		};
		BacksightPrisms.SetBinding(DataGrid.ItemsSourceProperty, new Binding("BacksightPrisms"));

		BacksightPrisms.Columns.Add(new DataGridColumn
		{
			PropertyName = ".",
			HorizontalContentAlignment = LayoutOptions.StartAndExpand,
			Title = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.PointID"),
			Width = new GridLength(5.3, GridUnitType.Star),
			CellTemplate = new DataTemplate(LoadPointIdCellTemplate)
		});
		BacksightPrisms.Columns.Add(new DataGridColumn
		{
			Title = GetText("CyveLia.Core.Modules.Navigation.Assistants.OrientationWizard.Header.BTCheck"),
			SortingEnabled = false,
			Width = new GridLength(4, GridUnitType.Star),
			CellTemplate = new DataTemplate(LoadBacksightCheckCellTemplate)
		});
		BacksightPrisms.Columns.Add(new DataGridColumn
		{
			Title = GetText("CyveLia.Core.Modules.Navigation.Assistants.OrientationWizard.Header.FirstBT"),
			SortingEnabled = false,
			Width = new GridLength(4, GridUnitType.Star),
			CellTemplate = new DataTemplate(LoadFirstBacksightCellTemplate)
		});

		prismsFrame.Content = BacksightPrisms;
		mainGrid.Children.Add(prismsFrame);

		// Add another prism
		var addPrismGrid = new Grid();
		Grid.SetRow(addPrismGrid, 4);
		addPrismGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
		addPrismGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));

		var otherPrismsFrame = new Frame
		{
			BackgroundColor = Colors.Gainsboro
		};
		var otherPrismsPicker = new BorderlessPicker
		{
			HorizontalOptions = LayoutOptions.Center,
			FontAttributes = FontAttributes.Bold,
			Title = GetText("Common.Dialogs.SelectWithDots"),
			TextColor = FindResource<Color>("MenuBackground"),
			ItemDisplayBinding = new Binding("PointID"),
			BackgroundColor = Colors.Transparent
		};
		otherPrismsPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("RelocationWizardPage5Dto.OtherPrisms"));
		otherPrismsPicker.SetBinding(Picker.SelectedItemProperty, new Binding("OtherSelectedPrism"));
		otherPrismsFrame.Content = otherPrismsPicker;
		addPrismGrid.Children.Add(otherPrismsFrame);

		var addPrismButton = new BlackButton
		{
			Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.Button.Add")
		};
		Grid.SetColumn(addPrismButton, 1);
		addPrismButton.SetBinding(Button.CommandProperty, new Binding("AddPrismCommand"));
		addPrismGrid.Children.Add(addPrismButton);

		mainGrid.Children.Add(addPrismGrid);

		// Options
		var optionsGrid = new Grid
		{
			Margin = new Thickness(6, 0, 6, 0)
		};
		Grid.SetRow(optionsGrid, 5);
		optionsGrid.RowDefinitions.Add(new RowDefinition());
		optionsGrid.RowDefinitions.Add(new RowDefinition());
		optionsGrid.RowDefinitions.Add(new RowDefinition());
		optionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = FindResource<GridLength>("ColumnWidthForLabel") });
		optionsGrid.ColumnDefinitions.Add(new ColumnDefinition());

		var twoFacesLabel = new Label
		{
			VerticalTextAlignment = TextAlignment.Center,
			Style = FindResource<Style>("Large"),
			Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.TwoFaces")
		};
		Grid.SetRow(twoFacesLabel, 0);
		Grid.SetColumn(twoFacesLabel, 0);
		optionsGrid.Children.Add(twoFacesLabel);

		var twoFacesSwitch = new Switch
		{
			HorizontalOptions = LayoutOptions.End
		};
		Grid.SetRow(twoFacesSwitch, 0);
		Grid.SetColumn(twoFacesSwitch, 1);
		twoFacesSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsTwoFaces"));
		optionsGrid.Children.Add(twoFacesSwitch);

		var numberSetsLabel = new Label
		{
			VerticalTextAlignment = TextAlignment.Center,
			Style = FindResource<Style>("Large"),
			Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.NumberSets")
		};
		Grid.SetRow(numberSetsLabel, 1);
		Grid.SetColumn(numberSetsLabel, 0);
		optionsGrid.Children.Add(numberSetsLabel);

		var numberSetsStack = new StackLayout
		{
			HorizontalOptions = LayoutOptions.End,
			Orientation = StackOrientation.Horizontal
		};
		Grid.SetRow(numberSetsStack, 1);
		Grid.SetColumn(numberSetsStack, 1);

		var numberSetsEntry = new RoundedEntry
		{
			HorizontalTextAlignment = TextAlignment.End,
			Keyboard = Keyboard.Numeric,
			WidthRequest = 50
		};
		numberSetsEntry.SetBinding(Entry.TextProperty, new Binding("NumberSets"));
		numberSetsStack.Children.Add(numberSetsEntry);

		var numberSetsInfoImage = new Image
		{
			Source = ImageSource.FromFile("off")
		};
		numberSetsInfoImage.SetBinding(IsVisibleProperty, new Binding("RelocationWizardPage5Dto.NumberSets.IsValid", converter: FindResource<IValueConverter>("InverseBoolConverter")));
		var numberSetsInfoTap = new TapGestureRecognizer();
		numberSetsInfoTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowInfoCommand"));
		numberSetsInfoTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("RelocationWizardPage5Dto.NumberSets.ValidationError"));
		numberSetsInfoImage.GestureRecognizers.Add(numberSetsInfoTap);
		numberSetsStack.Children.Add(numberSetsInfoImage);

		optionsGrid.Children.Add(numberSetsStack);

		var useJoystickLabel = new Label
		{
			VerticalTextAlignment = TextAlignment.Center,
			Style = FindResource<Style>("Large"),
			Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.UseJoystick")
		};
		Grid.SetRow(useJoystickLabel, 2);
		Grid.SetColumn(useJoystickLabel, 0);
		optionsGrid.Children.Add(useJoystickLabel);

		var useJoystickSwitch = new Switch
		{
			HorizontalOptions = LayoutOptions.End
		};
		Grid.SetRow(useJoystickSwitch, 2);
		Grid.SetColumn(useJoystickSwitch, 1);
		useJoystickSwitch.SetBinding(Switch.IsToggledProperty, new Binding("UseJoystick"));
		optionsGrid.Children.Add(useJoystickSwitch);

		mainGrid.Children.Add(optionsGrid);

		// Navigation buttons
		var wizardButtons = new WizardButtons();
		Grid.SetRow(wizardButtons, 6);
		mainGrid.Children.Add(wizardButtons);

		Content = mainGrid;
	}

	private T FindResource<T>(string key)
	{
		// Page resources are checked before application resources, so keys like
		// ColumnWidthForLabel resolve locally.
		if (Resources.TryGetValue(key, out var value))
			return (T)value;
		return (T)Application.Current.Resources[key];
	}

	private static string GetText(string key) =>
		(string)((IMarkupExtension)new TextResourceExtension { Text = key }).ProvideValue(null);
}
