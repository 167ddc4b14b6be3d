/*
 * Builds the first wizard page in code, binding its controls to a view model found through the
 * "Locator" resource, with a prism grid, picker, options and a validation image.
 */
using Maui.DataGrid;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using CyveLia.Extensions;
using CyveLia.UIControls;
using CyveLia.ViewModels.Pririzo.SegmentReferencePrismMeasurementWizard;

namespace CyveLia.Views.Pririzo.SegmentReferencePrismMeasurementWizard;

public partial class SegmentReferencePrismMeasurementWizardPage1 : ContentView
{
    private void InitializeComponent()
    {
        Resources = new ResourceDictionary
        {
            { "InverseBoolConverter", new InverseBoolConverter() },
            { "ColumnWidthForLabel", DeviceInfo.Idiom == DeviceIdiom.Tablet ? new GridLength(250) : new GridLength(150) }
        };

        BackgroundColor = (Color)FindResource("WizardBackground");
        SetBinding(BindingContextProperty, new Binding("SegmentReferencePrismMeasurementWizardPage1VM", source: FindResource("Locator")));

        var mainGrid = new Grid
        {
            Margin = (Thickness)FindResource("GroupContainerMargin"),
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
        var stepLabel = new WizardStepLabel();
        stepLabel.SetBinding(WizardStepLabel.StepCountTextProperty, "SegmentReferencePrismMeasurementWizardPage1Dto.PositionDescription");
        stepLabel.SetBinding(WizardStepLabel.StepNameTextProperty, "SegmentReferencePrismMeasurementWizardPage1Dto.CurrentPageTitle");
        mainGrid.Children.Add(stepLabel);

        // Station and list title
        var stationLabel = new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            Text = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.Station"),
            Style = (Style)FindResource("Large")
        };

        var stationIdLabel = new Label { Style = (Style)FindResource("LargeAndBold") };
        stationIdLabel.SetBinding(Label.TextProperty, "SegmentReferencePrismMeasurementWizardPage1Dto.StationID");

        var stationFrame = new Frame
        {
            BackgroundColor = Colors.Gainsboro,
            Padding = new Thickness(15, 5, 15, 5),
            Content = stationIdLabel
        };
        Grid.SetColumn(stationFrame, 1);

        var stationGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        stationGrid.Children.Add(stationLabel);
        stationGrid.Children.Add(stationFrame);

        var headerStack = new StackLayout { Orientation = StackOrientation.Vertical };
        headerStack.Children.Add(stationGrid);
        headerStack.Children.Add(new Label
        {
            Style = (Style)FindResource("Large"),
            Text = Translate("CyveLia.Core.Modules.Navigation.Assistants.SegmentReferencePrismMeasurementWizard.Page1.TitleActiveSegmentPrismList")
        });
        Grid.SetRow(headerStack, 1);
        mainGrid.Children.Add(headerStack);

        // Active prism list
        BacksightPrisms = new DataGrid
        {
            StyleId = "BacksightPrisms",
            HeaderLabelStyle = (Style)FindResource("GridHeaderStyle"),
            RowHeight = (OnIdiom<int>)FindResource("DataGridRowHeightForWizards"),
            BorderColor = (Color)FindResource("ApplicationBackgroundColor")
        };
        var nameScope = new NameScope();
        NameScope.SetNameScope(this, nameScope);
        ((INameScope)nameScope).RegisterName("BacksightPrisms", BacksightPrisms);
        BacksightPrisms.SetBinding(DataGrid.ItemsSourceProperty, "BacksightPrisms");

        BacksightPrisms.Columns.Add(new DataGridColumn
        {
            PropertyName = ".",
            HorizontalContentAlignment = LayoutOptions.StartAndExpand,
            Title = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.PointID"),
            Width = new GridLength(5.3, GridUnitType.Star),
            CellTemplate = new DataTemplate(new PointIdCellTemplate { root = this }.LoadDataTemplate)
        });
        BacksightPrisms.Columns.Add(new DataGridColumn
        {
            Title = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.PrismType"),
            SortingEnabled = false,
            Width = new GridLength(4, GridUnitType.Star),
            CellTemplate = new DataTemplate(new PrismTypeCellTemplate { root = this }.LoadDataTemplate)
        });
        BacksightPrisms.Columns.Add(new DataGridColumn
        {
            Title = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.RingNumber"),
            SortingEnabled = false,
            Width = new GridLength(4, GridUnitType.Star),
            CellTemplate = new DataTemplate(new RingNumberCellTemplate { root = this }.LoadDataTemplate)
        });
        BacksightPrisms.Columns.Add(new DataGridColumn
        {
            Title = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.Use"),
            SortingEnabled = false,
            Width = new GridLength(4, GridUnitType.Star),
            CellTemplate = new DataTemplate(new UseCellTemplate { root = this }.LoadDataTemplate)
        });

        var prismListFrame = new Frame
        {
            BackgroundColor = (Color)FindResource("ApplicationBackgroundColor"),
            Padding = new Thickness(6),
            Content = BacksightPrisms
        };
        Grid.SetRow(prismListFrame, 3);
        mainGrid.Children.Add(prismListFrame);

        // Add another prism
        var otherPrismGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        Grid.SetRow(otherPrismGrid, 4);
        otherPrismGrid.SetBinding(IsVisibleProperty, "AreThereOtherPrisms");

        var otherPrismPicker = new BorderlessPicker
        {
            HorizontalOptions = LayoutOptions.Center,
            FontAttributes = FontAttributes.Bold,
            Title = Translate("Common.Dialogs.SelectWithDots"),
            TextColor = (Color)FindResource("MenuBackground"),
            ItemDisplayBinding = new Binding("PointID"),
            BackgroundColor = Colors.Transparent
        };
        otherPrismPicker.SetBinding(Picker.ItemsSourceProperty, "SegmentReferencePrismMeasurementWizardPage1Dto.OtherPrisms");
        otherPrismPicker.SetBinding(Picker.SelectedItemProperty, "OtherSelectedPrism");

        otherPrismGrid.Children.Add(new Frame
        {
            BackgroundColor = Colors.Gainsboro,
            Content = otherPrismPicker
        });

        var addPrismButton = new BlackButton
        {
            Text = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.Button.Add")
        };
        Grid.SetColumn(addPrismButton, 1);
        addPrismButton.SetBinding(Button.CommandProperty, "AddPrismCommand");
        addPrismButton.SetBinding(IsEnabledProperty, "IsOtherPrismSelected");
        otherPrismGrid.Children.Add(addPrismButton);
        mainGrid.Children.Add(otherPrismGrid);

        // Measurement options
        var optionsGrid = new Grid
        {
            Margin = new Thickness(6, 0, 6, 0),
            RowDefinitions =
            {
                new RowDefinition(),
                new RowDefinition(),
                new RowDefinition()
            },
            ColumnDefinitions =
            {
                new ColumnDefinition((GridLength)FindResource("ColumnWidthForLabel")),
                new ColumnDefinition()
            }
        };
        Grid.SetRow(optionsGrid, 5);

        var twoFacesLabel = new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            Style = (Style)FindResource("Large"),
            Text = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.TwoFaces")
        };
        Grid.SetRow(twoFacesLabel, 0);
        Grid.SetColumn(twoFacesLabel, 0);
        optionsGrid.Children.Add(twoFacesLabel);

        var twoFacesSwitch = new Switch { HorizontalOptions = LayoutOptions.End };
        Grid.SetRow(twoFacesSwitch, 0);
        Grid.SetColumn(twoFacesSwitch, 1);
        twoFacesSwitch.SetBinding(Switch.IsToggledProperty, "IsTwoFaces");
        optionsGrid.Children.Add(twoFacesSwitch);

        var numberSetsLabel = new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            Style = (Style)FindResource("Large"),
            Text = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.NumberSets")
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
        numberSetsEntry.SetBinding(Entry.TextProperty, "NumberSets");
        numberSetsStack.Children.Add(numberSetsEntry);

        var numberSetsErrorImage = new Image { Source = ImageSource.FromFile("off") };
        numberSetsErrorImage.SetBinding(IsVisibleProperty, new Binding(
            "SegmentReferencePrismMeasurementWizardPage1Dto.NumberSets.IsValid",
            converter: (IValueConverter)FindResource("InverseBoolConverter")));
        var showInfoTap = new TapGestureRecognizer();
        showInfoTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowInfoCommand");
        showInfoTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "SegmentReferencePrismMeasurementWizardPage1Dto.NumberSets.ValidationError");
        numberSetsErrorImage.GestureRecognizers.Add(showInfoTap);
        numberSetsStack.Children.Add(numberSetsErrorImage);

        optionsGrid.Children.Add(numberSetsStack);
        mainGrid.Children.Add(optionsGrid);

        // Wizard navigation
        var wizardButtons = new WizardButtons();
        Grid.SetRow(wizardButtons, 6);
        mainGrid.Children.Add(wizardButtons);

        Content = mainGrid;
    }

    /// <summary>
    /// Checks this view's own resources first, then the application's, whose indexer throws if the
    /// key is missing.
    /// </summary>
    private object FindResource(string key) =>
        Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

    /// <summary>
    /// Calls the translation markup extension directly with a null service provider.
    /// </summary>
    private static string Translate(string key) =>
        (string)((IMarkupExtension)new TextResourceExtension { Text = key }).ProvideValue(null);
}
