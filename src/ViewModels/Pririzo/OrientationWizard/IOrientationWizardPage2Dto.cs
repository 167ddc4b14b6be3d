/*
 * State of orientation wizard page 2: the measured prisms, the deviation text and the log as one
 * string.
 */
using System.Collections.Generic;

namespace CyveLia.ViewModels.Pririzo.OrientationWizard
{
    public interface IOrientationWizardPage2Dto : IWizardPageDto
    {
        string MeasurementStateText { get; set; }
        int MeasurementState { get; set; }
        IList<PrismMeasurementListItemDto> PrismList { get; set; }
        string NfDeviation { get; set; }
        string LogList { get; set; }
    }
}
