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
    private object LoadPointIdCellTemplate() => PrismGridCells.PointId(FindResource<OnIdiom<double>>("DefaultFontSize"), "PointID");

    /// <summary>
    /// The backsight check cell: a switch that includes the row's prism in the measurement.
    /// </summary>
    private object LoadBacksightCheckCellTemplate() => PrismGridCells.Toggle("IsToBeMeasured");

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
