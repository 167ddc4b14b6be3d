/*
 * Gives every DataGrid row the same colour: the running application's ApplicationBackgroundColor
 * resource, or transparent when there is no application or no such resource.
 */
namespace CyveLia.Resources.Styles;

using Maui.DataGrid;

internal class DataGridColorProvider : IColorProvider
{
    public Color GetColor(int rowIndex, object item)
    {
        return
            Application.Current is not null
            && Application.Current.Resources.TryGetValue("ApplicationBackgroundColor", out object appBackgroundColor)
            ? (Color)appBackgroundColor
            : Colors.Transparent;
    }
}
