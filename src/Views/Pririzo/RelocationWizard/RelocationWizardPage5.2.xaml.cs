using Maui.DataGrid;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using CyveLia.Extensions;

namespace CyveLia.Views.Pririzo.RelocationWizard;

public partial class RelocationWizardPage5 : ContentView
{
    /// <summary>
    /// Builds the view in code; the binding context comes from the Locator's page view model.
    /// </summary>
    public RelocationWizardPage5()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The point id cell: the row's PointID on a grey frame.
    /// </summary>
    private object LoadPointIdCellTemplate()
    {
        var frame = new Frame
        {
            BackgroundColor = Colors.Gainsboro,
            Padding = new Thickness(8, 0, 0, 0)
        };
        var label = new Label
        {
            FontSize = FindResource<OnIdiom<double>>("DefaultFontSize"),
            VerticalTextAlignment = TextAlignment.Center
        };
        label.SetBinding(Label.TextProperty, "PointID");
        frame.Content = label;
        return frame;
    }

    /// <summary>
    /// The backsight check cell: a switch that includes the row's prism in the measurement.
    /// </summary>
    private object LoadBacksightCheckCellTemplate()
    {
        var measureSwitch = new Switch
        {
            HorizontalOptions = LayoutOptions.Center
        };
        measureSwitch.SetBinding(Switch.IsToggledProperty, "IsToBeMeasured");
        return measureSwitch;
    }

    /// <summary>
    /// The first backsight cell: the switches of all rows share the grid's items as their group,
    /// so turning one on turns the others off.
    /// </summary>
    private object LoadFirstBacksightCellTemplate()
    {
        var firstBacksightSwitch = new GroupedSwitch
        {
            HorizontalOptions = LayoutOptions.Center,
            IsGroupingEnabled = true
        };
        firstBacksightSwitch.SetBinding(Switch.IsToggledProperty, "IsMeasuredFirst");
        firstBacksightSwitch.SetBinding(GroupedSwitch.GroupContextProperty, new Binding(nameof(DataGrid.ItemsSource), source: BacksightPrisms));
        return firstBacksightSwitch;
    }
}
