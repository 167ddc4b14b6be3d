using System.Collections.Generic;
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.NewSegmentReferencePrismWizard
{
    /// <summary>
    /// State of the first page: the new prism's point id, ring number and type, how it is aimed at,
    /// its position and the measurement options. Each position value is paired by name with its
    /// own number format string.
    /// </summary>
    public interface INewSegmentReferencePrismWizardPage1Dto : IWizardPageDto
    {
        ExtendedValue<string> PointId { get; set; }
        string MeasurementStateText { get; set; }
        int MeasurementState { get; set; }
        IList<KeyValuePair<string, string>> AvailablePrismTypes { get; set; }
        bool AimManually { get; set; }
        KeyValuePair<string, string> SelectedPrismType { get; set; }
        ExtendedValue<double> PosChainage { get; set; }
        string NumberFormatPosChainage { get; set; }
        ExtendedValue<double> PosHor { get; set; }
        string NumberFormatPosHor { get; set; }
        ExtendedValue<double> PosVert { get; set; }
        string NumberFormatPosVert { get; set; }
        bool IsTwoFaces { get; set; }
        ExtendedValue<int> NumberSets { get; set; }
        bool UseJoystick { get; set; }
        ExtendedValue<long?> RingNumber { get; set; }
    }
}
