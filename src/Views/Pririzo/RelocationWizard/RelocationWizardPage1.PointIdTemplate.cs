using Microsoft.Maui.Controls;

namespace CyveLia.Views.Pririzo.RelocationWizard;

public partial class RelocationWizardPage1 : ContentView
{
    /// <summary>
    /// Each call builds a fresh row.
    /// </summary>
    object LoadPointIdCellTemplate()
    {
        // The application stores DefaultFontSize as an OnIdiom<double>; the cast to it converts to
        // the double for this device.
        return PrismGridCells.PointId((OnIdiom<double>)FindStaticResource("DefaultFontSize"), "PointID");
    }
}
