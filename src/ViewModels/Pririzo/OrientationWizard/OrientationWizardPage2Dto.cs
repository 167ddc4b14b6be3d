using System.Collections.Generic;

namespace CyveLia.ViewModels.Pririzo.OrientationWizard
{
    /// <summary>
    /// State of orientation wizard page 2, the last page: the residuals of the measured prisms and
    /// the measurement log.
    /// </summary>
    public class OrientationWizardPage2Dto : WizardPageDto, IOrientationWizardPage2Dto
    {
        public string MeasurementStateText { get; set; }

        public int MeasurementState { get; set; }

        public IList<PrismMeasurementListItemDto> PrismList { get; set; }

        /// <summary>
        /// Unit of the residuals, delivered already formatted as text.
        /// </summary>
        public string NfDeviation { get; set; }

        public string LogList { get; set; }
    }
}
