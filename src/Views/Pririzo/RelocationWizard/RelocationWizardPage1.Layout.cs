/*
 * Builds the relocation wizard's first page in code, binding it to a view model taken from the
 * "Locator" resource and laying out step header, last data, station, prism grid, prism picker,
 * measurement options and buttons.
 */
using Maui.DataGrid;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using CyveLia.Extensions;
using CyveLia.UIControls;

namespace CyveLia.Views.Pririzo.RelocationWizard;

public partial class RelocationWizardPage1 : ContentView
{
    private void InitializeComponent()
    {
        var resources = new ResourceDictionary();
        Resources = resources;

        resources.Add("InverseBoolConverter", new InverseBoolConverter());

        var separatorStyle = new Style(typeof(BoxView));
        separatorStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.DarkGray });
        separatorStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 1d });
        separatorStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.End });
        separatorStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
        resources.Add(separatorStyle);

        GridLength columnWidthForLabel = new OnIdiom<GridLength> { Tablet = 250, Phone = 150 };
        resources.Add("ColumnWidthForLabel", columnWidthForLabel);

        BackgroundColor = (Color)FindStaticResource("WizardBackground");
        SetBinding(BindingContextProperty, new Binding("RelocationWizardPage1VM", source: FindStaticResource("Locator")));
        Resources = resources;

        var mainGrid = new Grid
        {
            Margin = (Thickness)FindStaticResource("GroupContainerMargin"),
            VerticalOptions = LayoutOptions.FillAndExpand,
        };
        mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
        mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        // Row 0: step header
        var stepLabel = new WizardStepLabel();
        Grid.SetRow(stepLabel, 0);
        stepLabel.SetBinding(WizardStepLabel.StepCountTextProperty, new Binding("RelocationWizardPage1Dto.PositionDescription"));
        stepLabel.SetBinding(WizardStepLabel.StepNameTextProperty, new Binding("RelocationWizardPage1Dto.CurrentPageTitle"));
        mainGrid.Children.Add(stepLabel);

        // Row 1: last data
        var lastDataLayout = new StackLayout { Orientation = StackOrientation.Vertical };
        Grid.SetRow(lastDataLayout, 1);
        lastDataLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCheckTpActive"));

        var lastTargetPrismLayout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Margin = new Thickness(0d, 0d, 0d, 8d),
        };
        var lastTargetPrismCaption = new Label
        {
            Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Relocation.LastDataTargetPrism"),
            Style = (Style)FindStaticResource("LargeAndBold"),
        };
        lastTargetPrismLayout.Children.Add(lastTargetPrismCaption);
        var lastTargetPrismValue = new Label();
        lastTargetPrismValue.SetBinding(Label.TextProperty, new Binding("RelocationWizardPage1Dto.LastDataTargetPrism"));
        lastTargetPrismValue.Style = (Style)FindStaticResource("Large");
        lastTargetPrismLayout.Children.Add(lastTargetPrismValue);
        lastDataLayout.Children.Add(lastTargetPrismLayout);

        var lastPositionLayout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Margin = new Thickness(0d, 0d, 0d, 8d),
        };
        var lastPositionCaption = new Label
        {
            Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Relocation.LastDataPosition"),
            Style = (Style)FindStaticResource("LargeAndBold"),
        };
        lastPositionLayout.Children.Add(lastPositionCaption);
        var lastPositionValue = new Label();
        lastPositionValue.SetBinding(Label.TextProperty, new Binding("RelocationWizardPage1Dto.LastDataPosition"));
        lastPositionValue.Style = (Style)FindStaticResource("Large");
        lastPositionLayout.Children.Add(lastPositionValue);
        lastDataLayout.Children.Add(lastPositionLayout);
        mainGrid.Children.Add(lastDataLayout);

        // Row 2: station and prism list title
        var stationLayout = new StackLayout { Orientation = StackOrientation.Vertical };
        Grid.SetRow(stationLayout, 2);

        var stationGrid = new Grid();
        stationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        stationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        var stationCaption = new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.Station"),
            Style = (Style)FindStaticResource("Large"),
        };
        stationGrid.Children.Add(stationCaption);
        var stationFrame = new Frame
        {
            BackgroundColor = Colors.Gainsboro,
            Padding = new Thickness(15d, 5d, 15d, 5d),
        };
        Grid.SetColumn(stationFrame, 1);
        var stationValue = new Label();
        stationValue.SetBinding(Label.TextProperty, new Binding("RelocationWizardPage1Dto.StationID"));
        stationValue.Style = (Style)FindStaticResource("LargeAndBold");
        stationFrame.Content = stationValue;
        stationGrid.Children.Add(stationFrame);
        stationLayout.Children.Add(stationGrid);

        var prismListTitle = new Label
        {
            Style = (Style)FindStaticResource("Large"),
            Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.DirectionControlWizard.Page1.TitlePrismList"),
        };
        stationLayout.Children.Add(prismListTitle);
        mainGrid.Children.Add(stationLayout);

        // Row 3: backsight prisms
        var prismFrame = new Frame
        {
            BackgroundColor = (Color)FindStaticResource("ApplicationBackgroundColor"),
            Padding = new Thickness(6d),
        };
        Grid.SetRow(prismFrame, 3);

        var prismGrid = new DataGrid
        {
            HeaderLabelStyle = (Style)FindStaticResource("GridHeaderStyle"),
        };
        prismGrid.SetBinding(DataGrid.ItemsSourceProperty, new Binding("BacksightPrisms"));
        prismGrid.RowHeight = (OnIdiom<int>)FindStaticResource("DataGridRowHeightForWizards");
        prismGrid.BorderColor = (Color)FindStaticResource("ApplicationBackgroundColor");

        var pointIdColumn = new DataGridColumn
        {
            PropertyName = ".",
            HorizontalContentAlignment = LayoutOptions.StartAndExpand,
            Title = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.PointID"),
            Width = new GridLength(2.1, GridUnitType.Star),
        };
        pointIdColumn.CellTemplate = new DataTemplate(LoadPointIdCellTemplate);
        prismGrid.Columns.Add(pointIdColumn);

        var useMeasurementColumn = new DataGridColumn
        {
            Title = GetText("CyveLia.Core.Modules.Navigation.Assistants.DirectionControlWizard.UseMeasurement"),
            SortingEnabled = false,
        };
        useMeasurementColumn.CellTemplate = CreateMeasureSwitchTemplate();
        prismGrid.Columns.Add(useMeasurementColumn);

        prismFrame.Content = prismGrid;
        mainGrid.Children.Add(prismFrame);

        // Row 4: add other prism
        var addPrismGrid = new Grid();
        Grid.SetRow(addPrismGrid, 4);
        addPrismGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        addPrismGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var pickerFrame = new Frame { BackgroundColor = Colors.Gainsboro };
        var otherPrismPicker = new BorderlessPicker
        {
            HorizontalOptions = LayoutOptions.Center,
            FontAttributes = FontAttributes.Bold,
        };
        otherPrismPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("RelocationWizardPage1Dto.OtherPrisms"));
        otherPrismPicker.Title = GetText("Common.Dialogs.SelectWithDots");
        otherPrismPicker.TextColor = (Color)FindStaticResource("MenuBackground");
        otherPrismPicker.ItemDisplayBinding = new Binding("PointID");
        otherPrismPicker.SetBinding(Picker.SelectedItemProperty, new Binding("OtherSelectedPrism"));
        otherPrismPicker.BackgroundColor = Colors.Transparent;
        pickerFrame.Content = otherPrismPicker;
        addPrismGrid.Children.Add(pickerFrame);

        var addPrismButton = new BlackButton();
        Grid.SetColumn(addPrismButton, 1);
        addPrismButton.Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.Button.Add");
        addPrismButton.SetBinding(Button.CommandProperty, new Binding("AddPrismCommand"));
        addPrismGrid.Children.Add(addPrismButton);
        mainGrid.Children.Add(addPrismGrid);

        // Row 5: measurement options
        var optionsGrid = new Grid { Margin = new Thickness(6d, 0d, 6d, 0d) };
        Grid.SetRow(optionsGrid, 5);
        optionsGrid.RowDefinitions.Add(new RowDefinition());
        optionsGrid.RowDefinitions.Add(new RowDefinition());
        optionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)FindStaticResource("ColumnWidthForLabel") });
        optionsGrid.ColumnDefinitions.Add(new ColumnDefinition());

        var twoFacesLabel = new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            Style = (Style)FindStaticResource("Large"),
        };
        Grid.SetRow(twoFacesLabel, 0);
        Grid.SetColumn(twoFacesLabel, 0);
        twoFacesLabel.Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.TwoFaces");
        optionsGrid.Children.Add(twoFacesLabel);

        var twoFacesSwitch = new Switch { HorizontalOptions = LayoutOptions.End };
        Grid.SetRow(twoFacesSwitch, 0);
        Grid.SetColumn(twoFacesSwitch, 1);
        twoFacesSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsTwoFaces"));
        optionsGrid.Children.Add(twoFacesSwitch);

        var numberSetsLabel = new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            Style = (Style)FindStaticResource("Large"),
        };
        Grid.SetRow(numberSetsLabel, 1);
        Grid.SetColumn(numberSetsLabel, 0);
        numberSetsLabel.Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.NumberSets");
        optionsGrid.Children.Add(numberSetsLabel);

        var numberSetsLayout = new StackLayout
        {
            HorizontalOptions = LayoutOptions.End,
            Orientation = StackOrientation.Horizontal,
        };
        Grid.SetRow(numberSetsLayout, 1);
        Grid.SetColumn(numberSetsLayout, 1);

        var numberSetsEntry = new RoundedEntry
        {
            HorizontalTextAlignment = TextAlignment.End,
            Keyboard = Keyboard.Numeric,
        };
        numberSetsEntry.SetBinding(Entry.TextProperty, new Binding("NumberSets"));
        numberSetsEntry.WidthRequest = 50d;
        numberSetsLayout.Children.Add(numberSetsEntry);

        var numberSetsErrorImage = new Image { Source = ImageSource.FromFile("off") };
        numberSetsErrorImage.SetBinding(VisualElement.IsVisibleProperty, new Binding(
            "RelocationWizardPage1Dto.NumberSets.IsValid",
            converter: (IValueConverter)FindStaticResource("InverseBoolConverter")));
        var numberSetsErrorTap = new TapGestureRecognizer();
        numberSetsErrorTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowInfoCommand"));
        numberSetsErrorTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("RelocationWizardPage1Dto.NumberSets.ValidationError"));
        numberSetsErrorImage.GestureRecognizers.Add(numberSetsErrorTap);
        numberSetsLayout.Children.Add(numberSetsErrorImage);

        optionsGrid.Children.Add(numberSetsLayout);
        mainGrid.Children.Add(optionsGrid);

        // Row 6: navigation buttons
        var wizardButtons = new WizardButtons();
        Grid.SetRow(wizardButtons, 6);
        mainGrid.Children.Add(wizardButtons);

        Content = mainGrid;
    }

    /// <summary>
    /// Checks the page's own resources first, then the application's, and returns null when neither
    /// holds the key.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        object appValue = null;
        Application.Current?.Resources.TryGetValue(key, out appValue);
        return appValue;
    }

    private static string GetText(string key)
    {
        return (string)((IMarkupExtension)new TextResourceExtension { Text = key }).ProvideValue(null);
    }
}
