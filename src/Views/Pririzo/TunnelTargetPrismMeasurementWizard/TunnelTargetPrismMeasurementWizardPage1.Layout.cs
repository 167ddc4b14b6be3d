using Maui.DataGrid;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using CyveLia.Extensions;
using CyveLia.UIControls;

namespace CyveLia.Views.Pririzo.TunnelTargetPrismMeasurementWizard;

public partial class TunnelTargetPrismMeasurementWizardPage1 : ContentView
{
    [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(BacksightPrisms))]
    private void InitializeComponent()
    {
        Resources = new ResourceDictionary
        {
            { "InverseBoolConverter", new InverseBoolConverter() },
            { "ColumnWidthForLabel", (GridLength)new OnIdiom<GridLength> { Tablet = 250, Phone = 150 } },
        };

        BackgroundColor = (Color)LookupStaticResource("WizardBackground");
        SetBinding(BindingContextProperty, new Binding("TunnelTargetPrismMeasurementWizardPage1VM", source: LookupStaticResource("Locator")));

        var rootGrid = new Grid
        {
            Margin = (Thickness)LookupStaticResource("GroupContainerMargin"),
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
            },
        };

        // Step header
        var stepLabel = new WizardStepLabel();
        stepLabel.SetBinding(WizardStepLabel.StepCountTextProperty, "TunnelTargetPrismMeasurementWizardPage1Dto.PositionDescription");
        stepLabel.SetBinding(WizardStepLabel.StepNameTextProperty, "TunnelTargetPrismMeasurementWizardPage1Dto.CurrentPageTitle");
        rootGrid.Add(stepLabel, 0, 0);

        // Station and list title
        var headerStack = new StackLayout { Orientation = StackOrientation.Vertical };
        var stationGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
            },
        };
        stationGrid.Add(new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            Text = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.Station"),
            Style = (Style)LookupStaticResource("Large"),
        });
        var stationIdLabel = new Label { Style = (Style)LookupStaticResource("LargeAndBold") };
        stationIdLabel.SetBinding(Label.TextProperty, "TunnelTargetPrismMeasurementWizardPage1Dto.StationID");
        var stationFrame = new Frame
        {
            BackgroundColor = Colors.Gainsboro,
            Padding = new Thickness(15, 5, 15, 5),
            Content = stationIdLabel,
        };
        stationGrid.Add(stationFrame, 1, 0);
        headerStack.Add(stationGrid);
        headerStack.Add(new Label
        {
            Style = (Style)LookupStaticResource("Large"),
            Text = Translate("CyveLia.Core.Modules.Navigation.Assistants.TunnelTargetPrismMeasurementWizard.Page1.TitleActiveTunnelTargetList"),
        });
        rootGrid.Add(headerStack, 0, 1);

        // Backsight prisms
        BacksightPrisms = new DataGrid
        {
            HeaderLabelStyle = (Style)LookupStaticResource("GridHeaderStyle"),
            RowHeight = (OnIdiom<int>)LookupStaticResource("DataGridRowHeightForWizards"),
            BorderColor = (Color)LookupStaticResource("ApplicationBackgroundColor"),
        };
        BacksightPrisms.SetBinding(DataGrid.ItemsSourceProperty, "BacksightPrisms");
        BacksightPrisms.Columns.Add(new DataGridColumn
        {
            PropertyName = ".",
            HorizontalContentAlignment = LayoutOptions.StartAndExpand,
            Title = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.PointID"),
            Width = new GridLength(5.3, GridUnitType.Star),
            CellTemplate = new DataTemplate(new PointIdCellTemplate { root = this }.LoadDataTemplate),
        });
        BacksightPrisms.Columns.Add(new DataGridColumn
        {
            Title = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.PrismType"),
            SortingEnabled = false,
            Width = new GridLength(4, GridUnitType.Star),
            CellTemplate = new DataTemplate(new PrismTypeCellTemplate { root = this }.LoadDataTemplate),
        });
        BacksightPrisms.Columns.Add(new DataGridColumn
        {
            Title = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.RingNumber"),
            SortingEnabled = false,
            Width = new GridLength(4, GridUnitType.Star),
            CellTemplate = new DataTemplate(new RingNumberCellTemplate { root = this }.LoadDataTemplate),
        });
        BacksightPrisms.Columns.Add(new DataGridColumn
        {
            Title = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.Use"),
            SortingEnabled = false,
            Width = new GridLength(4, GridUnitType.Star),
            CellTemplate = new DataTemplate(new UseCellTemplate { root = this }.LoadDataTemplate),
        });
        var prismsFrame = new Frame
        {
            BackgroundColor = (Color)LookupStaticResource("ApplicationBackgroundColor"),
            Padding = new Thickness(6),
            Content = BacksightPrisms,
        };
        rootGrid.Add(prismsFrame, 0, 3);

        // Adding another prism
        var otherPrismsGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
            },
        };
        otherPrismsGrid.SetBinding(IsVisibleProperty, "AreThereOtherPrisms");
        var otherPrismPicker = new BorderlessPicker
        {
            HorizontalOptions = LayoutOptions.Center,
            FontAttributes = FontAttributes.Bold,
            Title = Translate("Common.Dialogs.SelectWithDots"),
            TextColor = (Color)LookupStaticResource("MenuBackground"),
            ItemDisplayBinding = new Binding("PointID"),
            BackgroundColor = Colors.Transparent,
        };
        otherPrismPicker.SetBinding(Picker.ItemsSourceProperty, "TunnelTargetPrismMeasurementWizardPage1Dto.OtherPrisms");
        otherPrismPicker.SetBinding(Picker.SelectedItemProperty, "OtherSelectedPrism");
        otherPrismsGrid.Add(new Frame
        {
            BackgroundColor = Colors.Gainsboro,
            Content = otherPrismPicker,
        });
        var addPrismButton = new BlackButton
        {
            Text = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.Button.Add"),
        };
        addPrismButton.SetBinding(Button.CommandProperty, "AddPrismCommand");
        addPrismButton.SetBinding(IsEnabledProperty, "IsOtherPrismSelected");
        otherPrismsGrid.Add(addPrismButton, 1, 0);
        rootGrid.Add(otherPrismsGrid, 0, 4);

        // Measurement settings
        var settingsGrid = new Grid
        {
            Margin = new Thickness(6, 0, 6, 0),
            RowDefinitions =
            {
                new RowDefinition(),
                new RowDefinition(),
                new RowDefinition(),
            },
            ColumnDefinitions =
            {
                new ColumnDefinition((GridLength)LookupStaticResource("ColumnWidthForLabel")),
                new ColumnDefinition(),
            },
        };
        settingsGrid.Add(new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            Style = (Style)LookupStaticResource("Large"),
            Text = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.TwoFaces"),
        }, 0, 0);
        var twoFacesSwitch = new Switch { HorizontalOptions = LayoutOptions.End };
        twoFacesSwitch.SetBinding(Switch.IsToggledProperty, "IsTwoFaces");
        settingsGrid.Add(twoFacesSwitch, 1, 0);
        settingsGrid.Add(new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            Style = (Style)LookupStaticResource("Large"),
            Text = Translate("CyveLia.Core.Modules.Navigation.Assistants.Common.NumberSets"),
        }, 0, 1);

        var numberSetsStack = new StackLayout
        {
            HorizontalOptions = LayoutOptions.End,
            Orientation = StackOrientation.Horizontal,
        };
        var numberSetsEntry = new RoundedEntry
        {
            HorizontalTextAlignment = TextAlignment.End,
            Keyboard = Keyboard.Numeric,
            WidthRequest = 50,
        };
        numberSetsEntry.SetBinding(Entry.TextProperty, "NumberSets");
        numberSetsStack.Add(numberSetsEntry);

        var numberSetsInfoImage = new Image { Source = ImageSource.FromFile("off") };
        numberSetsInfoImage.SetBinding(IsVisibleProperty, new Binding(
            "TunnelTargetPrismMeasurementWizardPage1Dto.NumberSets.IsValid",
            converter: (IValueConverter)LookupStaticResource("InverseBoolConverter")));
        var showInfoTap = new TapGestureRecognizer();
        showInfoTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowInfoCommand");
        showInfoTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "TunnelTargetPrismMeasurementWizardPage1Dto.NumberSets.ValidationError");
        numberSetsInfoImage.GestureRecognizers.Add(showInfoTap);
        numberSetsStack.Add(numberSetsInfoImage);
        settingsGrid.Add(numberSetsStack, 1, 1);
        rootGrid.Add(settingsGrid, 0, 5);

        rootGrid.Add(new WizardButtons(), 0, 6);

        Content = rootGrid;
    }

    private object LookupStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        return Application.Current.Resources[key];
    }

    private static string Translate(string key)
    {
        return (string)((IMarkupExtension)new TextResourceExtension { Text = key }).ProvideValue(null);
    }
}
