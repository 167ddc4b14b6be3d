using System.Windows.Input;

namespace CyveLia.ViewModels.Pririzo.CoordinateManager
{
    /// <summary>
    /// One row of the coordinate list as the list page shows it.
    /// </summary>
    public interface IListCoordinateDto
    {
        long IdentifierId { get; }
        string Identifier { get; }
        string AttributeString { get; }
        /// <summary>
        /// Attached by the list view model when the rows arrive; a tap runs it with the row.
        /// </summary>
        ICommand OpenCoordinateCommand { get; set; }
    }
}
