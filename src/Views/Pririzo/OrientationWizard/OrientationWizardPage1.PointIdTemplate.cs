/*
 * Builds the point ID cell template, looking up its font size in this view's resources first and
 * falling back to the application-wide resources.
 */
using CyveLia.UIControls;

namespace CyveLia.Views.Pririzo.OrientationWizard;

public partial class OrientationWizardPage1 : ContentView
{
    private DataTemplate CreatePointIDTemplate()
    {
        // The cast throws if the resource is not an OnIdiom<double>.
        return new DataTemplate(() => PrismGridCells.PointId((OnIdiom<double>)FindResource("DefaultFontSize"), "PointID"));
    }

    private object FindResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        return Application.Current.Resources[key];
    }
}
