/*
 * Holds the server-sent state of the segment reference prism measurement's last page: the
 * measurement state as a number and as text, the prism rows, the deviation header suffix and the
 * log text.
 */
using System.Collections.Generic;
namespace CyveLia.ViewModels.Pririzo.SegmentReferencePrismMeasurementWizard;

public class SegmentReferencePrismMeasurementWizardPage2Dto : WizardPageDto, ISegmentReferencePrismMeasurementWizardPage2Dto
{
    public string MeasurementStateText { get; set; }
    public int MeasurementState { get; set; }
    public IList<ViewModels.Pririzo.OrientationWizard.PrismMeasurementListItemDto> PrismList { get; set; }
    public string NfDeviation { get; set; }
    public string LogList { get; set; }
}
