using System.Collections.Generic;
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.CoordinateManager.CoordinatePage
{
    /// <summary>
    /// State of the coordinate edit dialog open on the remote station.
    /// </summary>
    public interface ICoordinateDialogDto
    {
        IEnumerable<AttributeDto> Attributes { get; }
        IEnumerable<string> PrismTypes { get; }
        ExtendedValue<string> Identifier { get; }
        ExtendedValue<double> Y { get; }
        ExtendedValue<double> X { get; }
        ExtendedValue<double> Z { get; }
        string PrismType { get; }
        /// <summary>
        /// Values of the chosen attributes; the page shows only the first.
        /// </summary>
        IEnumerable<int> SelectedAttributes { get; }
        bool IsValid { get; }
        /// <summary>
        /// Null for a coordinate that is not stored yet.
        /// </summary>
        long? IdentifierId { get; }
        bool ReadOnly { get; }
    }
}
