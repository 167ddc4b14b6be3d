using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using CyveLia.Extensions;
using CyveLia.UIControls;

namespace CyveLia.Views.Pririzo.RelocationWizard;

public partial class RelocationWizardPage3 : ContentView
{
	/// <summary>
	/// ColumnWidthForLabel is fixed here to a GridLength for the current device: 140 on tablet, 90
	/// on phone. Row 6 is the only star row, so the hint fills the leftover height and sits at its
	/// bottom.
	/// </summary>
	private void InitializeComponent()
	{
		var resources = new ResourceDictionary();
		Resources = resources;
		resources.Add("InverseBoolConverter", new InverseBoolConverter());
		resources.Add("ColumnWidthForLabel", (GridLength)new OnIdiom<GridLength> { Tablet = 140d, Phone = 90d });

		BackgroundColor = (Color)FindStaticResource("WizardBackground");
		SetBinding(BindingContextProperty, new Binding("RelocationWizardPage3VM", source: FindStaticResource("Locator")));

		var mainGrid = new Grid
		{
			Margin = (Thickness)FindStaticResource("GroupContainerMargin"),
			Padding = new Thickness(3),
		};
		mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
		mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
		mainGrid.ColumnDefinitions.Add(new ColumnDefinition());

		// Step header
		var stepLabel = new WizardStepLabel();
		Grid.SetRow(stepLabel, 0);
		Grid.SetColumnSpan(stepLabel, 2);
		stepLabel.SetBinding(WizardStepLabel.StepCountTextProperty, "RelocationWizardPage3Dto.PositionDescription");
		stepLabel.SetBinding(WizardStepLabel.StepNameTextProperty, "RelocationWizardPage3Dto.CurrentPageTitle");
		mainGrid.Children.Add(stepLabel);

		// Measurement state
		var measurementFrame = new Frame
		{
			Margin = new Thickness(0, 6, 0, 6),
			BorderColor = (Color)FindStaticResource("ElvinexOrange"),
		};
		Grid.SetRow(measurementFrame, 1);
		Grid.SetColumn(measurementFrame, 0);
		Grid.SetColumnSpan(measurementFrame, 2);
		measurementFrame.SetBinding(VisualElement.IsVisibleProperty, "AimManually");

		var measurementPanel = new StackLayout
		{
			Margin = new Thickness(7, 0, 0, 0),
			VerticalOptions = LayoutOptions.Center,
			Orientation = StackOrientation.Horizontal,
		};

		var measurementStateStyle = new Style(typeof(Image));
		var offTrigger = new DataTrigger(typeof(Image))
		{
			Binding = new Binding("RelocationWizardPage3Dto.MeasurementState"),
			Value = "2",
		};
		offTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("off") });
		measurementStateStyle.Triggers.Add(offTrigger);
		var onTrigger = new DataTrigger(typeof(Image))
		{
			Binding = new Binding("RelocationWizardPage3Dto.MeasurementState"),
			Value = "1",
		};
		onTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("on") });
		measurementStateStyle.Triggers.Add(onTrigger);
		measurementStateStyle.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("info_small_grey186") });
		measurementPanel.Children.Add(new Image { Style = measurementStateStyle });

		var measurementStateLabel = new Label
		{
			VerticalTextAlignment = TextAlignment.Center,
			VerticalOptions = LayoutOptions.Center,
		};
		measurementStateLabel.SetBinding(Label.TextProperty, "RelocationWizardPage3Dto.MeasurementStateText");
		measurementPanel.Children.Add(measurementStateLabel);

		var waitingIndicator = new ActivityIndicator { HeightRequest = 24 };
		waitingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsWaitingData");
		waitingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsWaitingData");
		measurementPanel.Children.Add(waitingIndicator);

		measurementFrame.Content = measurementPanel;
		mainGrid.Children.Add(measurementFrame);

		// Point ID and prism type
		var pointPanel = new StackLayout();
		Grid.SetRow(pointPanel, 2);
		Grid.SetColumn(pointPanel, 0);
		Grid.SetColumnSpan(pointPanel, 2);

		var pointGrid = new Grid();
		pointGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
		pointGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
		pointGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		pointGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)FindStaticResource("ColumnWidthForLabel") });
		pointGrid.ColumnDefinitions.Add(new ColumnDefinition());

		var pointIdLabel = CreateLargeLabel("CyveLia.Core.Modules.Navigation.Assistants.Common.PointID");
		pointIdLabel.VerticalTextAlignment = TextAlignment.Center;
		Grid.SetRow(pointIdLabel, 0);
		Grid.SetColumn(pointIdLabel, 0);
		pointGrid.Children.Add(pointIdLabel);

		var pointIdGrid = new Grid { VerticalOptions = LayoutOptions.EndAndExpand };
		Grid.SetRow(pointIdGrid, 0);
		Grid.SetColumn(pointIdGrid, 1);
		pointIdGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
		pointIdGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

		var pointIdEntry = new RoundedEntry { HorizontalTextAlignment = TextAlignment.Start };
		Grid.SetColumn(pointIdEntry, 0);
		pointIdEntry.SetBinding(Entry.TextProperty, "PointId");
		pointIdGrid.Children.Add(pointIdEntry);

		var pointIdInfo = CreateValidationImage("RelocationWizardPage3Dto.PointId");
		Grid.SetColumn(pointIdInfo, 1);
		pointIdInfo.Margin = new Thickness(3);
		pointIdGrid.Children.Add(pointIdInfo);

		pointGrid.Children.Add(pointIdGrid);

		var prismTypeLabel = CreateLargeLabel("CyveLia.Core.Modules.Navigation.Assistants.Common.PrismType");
		prismTypeLabel.VerticalTextAlignment = TextAlignment.Center;
		Grid.SetRow(prismTypeLabel, 1);
		Grid.SetColumn(prismTypeLabel, 0);
		pointGrid.Children.Add(prismTypeLabel);

		var prismTypeFrame = new Frame { BackgroundColor = Colors.Gainsboro };
		Grid.SetRow(prismTypeFrame, 1);
		Grid.SetColumn(prismTypeFrame, 1);

		var prismTypePicker = new BorderlessPicker
		{
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			FontSize = (OnIdiom<double>)FindStaticResource("DefaultFontSize"),
			TextColor = (Color)FindStaticResource("MenuBackground"),
			ItemDisplayBinding = new Binding("Value"),
			BackgroundColor = Colors.Transparent,
		};
		prismTypePicker.SetBinding(Picker.ItemsSourceProperty, "RelocationWizardPage3Dto.AvailablePrismTypes");
		prismTypePicker.SetBinding(Picker.SelectedItemProperty, "SelectedPrismType");
		prismTypeFrame.Content = prismTypePicker;
		pointGrid.Children.Add(prismTypeFrame);

		pointPanel.Children.Add(pointGrid);
		mainGrid.Children.Add(pointPanel);

		// Manual aiming switch
		var aimGrid = new Grid();
		Grid.SetRow(aimGrid, 3);
		Grid.SetColumn(aimGrid, 0);
		Grid.SetColumnSpan(aimGrid, 2);
		aimGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
		aimGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

		var aimLabel = CreateLargeLabel("CyveLia.Core.Modules.Navigation.Assistants.Relocation.AimPrismManually");
		aimLabel.VerticalTextAlignment = TextAlignment.Center;
		aimLabel.VerticalOptions = LayoutOptions.Center;
		Grid.SetRow(aimLabel, 0);
		Grid.SetColumn(aimLabel, 0);
		aimGrid.Children.Add(aimLabel);

		var aimSwitch = new Switch { HorizontalOptions = LayoutOptions.End };
		Grid.SetRow(aimSwitch, 0);
		Grid.SetColumn(aimSwitch, 1);
		aimSwitch.SetBinding(Switch.IsToggledProperty, "AimManually");
		aimGrid.Children.Add(aimSwitch);

		mainGrid.Children.Add(aimGrid);

		// Position (chainage and deviations)
		var positionFrame = new Frame { BorderColor = (Color)FindStaticResource("ApplicationBackgroundColor") };
		positionFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("AimManually", converter: InverseBoolConverter));
		Grid.SetRow(positionFrame, 4);
		Grid.SetColumn(positionFrame, 0);
		Grid.SetColumnSpan(positionFrame, 2);

		var positionGrid = new Grid { Margin = new Thickness(4) };
		positionGrid.RowDefinitions.Add(new RowDefinition());
		positionGrid.RowDefinitions.Add(new RowDefinition());
		positionGrid.RowDefinitions.Add(new RowDefinition());
		positionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
		positionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });

		AddPositionRow(positionGrid, 0, "CyveLia.Core.Modules.Navigation.Assistants.Relocation.Chainage", "PosChainage");
		AddPositionRow(positionGrid, 1, "CyveLia.Core.Modules.Navigation.Assistants.Relocation.HorizontalDeviation", "PosHor");
		AddPositionRow(positionGrid, 2, "CyveLia.Core.Modules.Navigation.Assistants.Relocation.VerticalDeviation", "PosVert");

		positionFrame.Content = positionGrid;
		mainGrid.Children.Add(positionFrame);

		// Measurement options
		var optionsGrid = new Grid();
		Grid.SetRow(optionsGrid, 5);
		Grid.SetColumn(optionsGrid, 0);
		Grid.SetColumnSpan(optionsGrid, 2);
		optionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		optionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		optionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		optionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
		optionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

		var joystickLabel = CreateLargeLabel("CyveLia.Core.Modules.Navigation.Assistants.Common.UseJoystick");
		Grid.SetRow(joystickLabel, 0);
		Grid.SetColumn(joystickLabel, 0);
		joystickLabel.SetBinding(VisualElement.IsVisibleProperty, "AimManually");
		optionsGrid.Children.Add(joystickLabel);

		var joystickSwitch = new Switch { HorizontalOptions = LayoutOptions.End };
		Grid.SetRow(joystickSwitch, 0);
		Grid.SetColumn(joystickSwitch, 1);
		joystickSwitch.SetBinding(VisualElement.IsVisibleProperty, "AimManually");
		joystickSwitch.SetBinding(Switch.IsToggledProperty, "UseJoystick");
		optionsGrid.Children.Add(joystickSwitch);

		var twoFacesLabel = CreateLargeLabel("CyveLia.Core.Modules.Navigation.Assistants.Common.TwoFaces");
		twoFacesLabel.VerticalTextAlignment = TextAlignment.End;
		Grid.SetRow(twoFacesLabel, 1);
		Grid.SetColumn(twoFacesLabel, 0);
		optionsGrid.Children.Add(twoFacesLabel);

		var twoFacesSwitch = new Switch { HorizontalOptions = LayoutOptions.End };
		Grid.SetRow(twoFacesSwitch, 1);
		Grid.SetColumn(twoFacesSwitch, 1);
		twoFacesSwitch.SetBinding(Switch.IsToggledProperty, "IsTwoFaces");
		optionsGrid.Children.Add(twoFacesSwitch);

		var numberSetsLabel = CreateLargeLabel("CyveLia.Core.Modules.Navigation.Assistants.Common.NumberSets");
		numberSetsLabel.VerticalTextAlignment = TextAlignment.End;
		Grid.SetRow(numberSetsLabel, 2);
		Grid.SetColumn(numberSetsLabel, 0);
		optionsGrid.Children.Add(numberSetsLabel);

		var numberSetsPanel = new StackLayout
		{
			HorizontalOptions = LayoutOptions.End,
			Orientation = StackOrientation.Horizontal,
		};
		Grid.SetRow(numberSetsPanel, 2);
		Grid.SetColumn(numberSetsPanel, 1);

		var numberSetsEntry = new RoundedEntry
		{
			HorizontalTextAlignment = TextAlignment.End,
			Keyboard = Keyboard.Numeric,
			WidthRequest = 50,
		};
		numberSetsEntry.SetBinding(Entry.TextProperty, "NumberSets");
		numberSetsPanel.Children.Add(numberSetsEntry);
		numberSetsPanel.Children.Add(CreateValidationImage("RelocationWizardPage3Dto.NumberSets"));

		optionsGrid.Children.Add(numberSetsPanel);
		mainGrid.Children.Add(optionsGrid);

		// Hint
		var hideTargetLabel = CreateLargeLabel("CyveLia.Core.Modules.Navigation.Assistants.Relocation.PleaseHideTargetPrism");
		hideTargetLabel.VerticalTextAlignment = TextAlignment.End;
		Grid.SetRow(hideTargetLabel, 6);
		Grid.SetColumn(hideTargetLabel, 0);
		Grid.SetColumnSpan(hideTargetLabel, 2);
		mainGrid.Children.Add(hideTargetLabel);

		var wizardButtons = new WizardButtons();
		Grid.SetRow(wizardButtons, 7);
		Grid.SetColumn(wizardButtons, 0);
		Grid.SetColumnSpan(wizardButtons, 2);
		mainGrid.Children.Add(wizardButtons);

		Content = mainGrid;
	}

	/// <summary>
	/// Looked up again on every access, so it works only after InitializeComponent has registered
	/// it.
	/// </summary>
	private IValueConverter InverseBoolConverter => (IValueConverter)FindStaticResource("InverseBoolConverter");

	private object FindStaticResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
		{
			return value;
		}
		// Unlike Page1's lookup, this throws when neither dictionary has the key.
		return Application.Current.Resources[key];
	}

	private static string GetText(string key)
	{
		var extension = new TextResourceExtension { Text = key };
		return (string)((IMarkupExtension)extension).ProvideValue(new Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider());
	}

	private Label CreateLargeLabel(string textKey)
	{
		return new Label
		{
			Text = GetText(textKey),
			Style = (Style)FindStaticResource("Large"),
		};
	}

	/// <summary>
	/// The icon shows only while IsValid is false. Tapping it passes that field's ValidationError
	/// to ShowInfoCommand.
	/// </summary>
	private Image CreateValidationImage(string fieldPath)
	{
		var image = new Image { Source = ImageSource.FromFile("off") };
		image.SetBinding(VisualElement.IsVisibleProperty, new Binding(fieldPath + ".IsValid", converter: InverseBoolConverter));
		var tap = new TapGestureRecognizer();
		tap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowInfoCommand");
		tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, fieldPath + ".ValidationError");
		image.GestureRecognizers.Add(tap);
		return image;
	}

	/// <summary>
	/// valueName must exist on the view model for the entry and on RelocationWizardPage3Dto for the
	/// format and validation.
	/// </summary>
	private void AddPositionRow(Grid positionGrid, int row, string textKey, string valueName)
	{
		var label = CreateLargeLabel(textKey);
		label.VerticalTextAlignment = TextAlignment.Center;
		label.VerticalOptions = LayoutOptions.Center;
		Grid.SetRow(label, row);
		Grid.SetColumn(label, 0);
		positionGrid.Children.Add(label);

		var valueGrid = new Grid();
		Grid.SetRow(valueGrid, row);
		Grid.SetColumn(valueGrid, 1);
		valueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75, GridUnitType.Star) });
		valueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
		valueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

		var entry = new RoundedEntry();
		entry.SetBinding(Entry.TextProperty, valueName);
		Grid.SetColumn(entry, 0);
		valueGrid.Children.Add(entry);

		var formatLabel = new Label
		{
			HorizontalTextAlignment = TextAlignment.Center,
			VerticalTextAlignment = TextAlignment.Center,
			BackgroundColor = (Color)FindStaticResource("ApplicationBackgroundColor"),
		};
		// The path is built by concatenation. For example, PosHor binds
		// RelocationWizardPage3Dto.NumberFormatPosHor.
		formatLabel.SetBinding(Label.TextProperty, "RelocationWizardPage3Dto.NumberFormat" + valueName);
		Grid.SetColumn(formatLabel, 1);
		valueGrid.Children.Add(formatLabel);

		var info = CreateValidationImage("RelocationWizardPage3Dto." + valueName);
		Grid.SetColumn(info, 2);
		valueGrid.Children.Add(info);

		positionGrid.Children.Add(valueGrid);
	}
}
