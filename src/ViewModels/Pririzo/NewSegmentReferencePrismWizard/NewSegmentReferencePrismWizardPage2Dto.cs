/*
 * Plain settable properties for the wizard's second page, with the shared wizard-page fields from
 * WizardPageDto.
 */
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.NewSegmentReferencePrismWizard
{
    public class NewSegmentReferencePrismWizardPage2Dto : WizardPageDto, INewSegmentReferencePrismWizardPage2Dto
    {
        /// <summary>
        /// Here PointId is a bare string, not the ExtendedValue&lt;string&gt; used on page one.
        /// </summary>
        public string PointId { get; set; }
        public string MeasurementStateText { get; set; }
        public int MeasurementState { get; set; }
        public string LogList { get; set; }

        public ExtendedValue<double> GlobY { get; set; }
        public ExtendedValue<double> GlobX { get; set; }
        public ExtendedValue<double> GlobZ { get; set; }
        public ExtendedValue<double> Chainage { get; set; }
        public ExtendedValue<double> OffsetHor { get; set; }
        public ExtendedValue<double> OffsetVert { get; set; }
        public bool IsMeasurementRunning { get; set; }
        /// <summary>
        /// Both create flags are wrapped in ExtendedValue like the coordinates, unlike the plain
        /// IsMeasurementRunning.
        /// </summary>
        public ExtendedValue<bool> IsCreateBackSightPrism { get; set; }
        public ExtendedValue<bool> IsCreateSegmentReferencePrism { get; set; }
    }
}
