// Stand-in for the Maui.DataGrid library, which no package registry here serves: only the members this app calls.
namespace Maui.DataGrid;

/// <summary>
/// Gives the background colour of one data row.
/// </summary>
public interface IColorProvider
{
    Color GetColor(int rowIndex, object item);
}
