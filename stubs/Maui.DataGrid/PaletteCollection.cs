// Stand-in for the Maui.DataGrid library, which no package registry here serves: only the members this app calls.
namespace Maui.DataGrid;

/// <summary>
/// Row colours taken in turn: row n gets colour n modulo the count; an empty palette gives transparent.
/// </summary>
public class PaletteCollection : List<Color>, IColorProvider
{
    public Color GetColor(int rowIndex, object item)
    {
        return Count == 0 ? Colors.Transparent : this[rowIndex % Count];
    }
}
