/*
 * Holds the server-sent state of the tunnel target prism measurement's last page: the measurement
 * state as a number and as text, the prism rows, the deviation header suffix and the log text.
 */
using System.Collections.Generic;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.TunnelTargetPrismMeasurementWizard
{
    public class TunnelTargetPrismMeasurementWizardPage2Dto : WizardPageDto, ITunnelTargetPrismMeasurementWizardPage2Dto
    {
        public string MeasurementStateText { get; set; }
        public int MeasurementState { get; set; }
        public IList<PrismMeasurementListItemDto> PrismList { get; set; }
        public string NfDeviation { get; set; }
        public string LogList { get; set; }
    }
}
