using System.Collections.Generic;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.DirectionControlWizard
{
    /// <summary>
    /// State of the second direction control page: the measured prisms with their residuals, the
    /// unit text of the residuals and the measurement log.
    /// </summary>
    public interface IDirectionControlWizardPage2Dto : IWizardPageDto
    {
        string MeasurementStateText { get; set; }
        int MeasurementState { get; set; }
        IList<PrismMeasurementListItemDto> PrismList { get; set; }
        string NfDeviation { get; set; }
        string LogList { get; set; }
    }
}
