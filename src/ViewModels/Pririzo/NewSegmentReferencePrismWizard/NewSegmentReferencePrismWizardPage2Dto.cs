namespace CyveLia.ViewModels.Pririzo.NewSegmentReferencePrismWizard
{
    /// <summary>
    /// PointId is a plain string here but an ExtendedValue on page 1, so the two page payloads have
    /// different shapes.
    /// </summary>
    public class NewSegmentReferencePrismWizardPage2Dto : WizardPageDto, INewSegmentReferencePrismWizardPage2Dto
    {
        public string PointId { get; set; }
        public string MeasurementStateText { get; set; }
        public int MeasurementState { get; set; }
        /// <summary>
        /// The log arrives as one string, not as a collection.
        /// </summary>
        public string LogList { get; set; }

        public CyveLia.Models.ExtendedValue<double> GlobY { get; set; }
        public CyveLia.Models.ExtendedValue<double> GlobX { get; set; }
        public CyveLia.Models.ExtendedValue<double> GlobZ { get; set; }
        public CyveLia.Models.ExtendedValue<double> Chainage { get; set; }
        public CyveLia.Models.ExtendedValue<double> OffsetHor { get; set; }
        public CyveLia.Models.ExtendedValue<double> OffsetVert { get; set; }
        public bool IsMeasurementRunning { get; set; }
        public CyveLia.Models.ExtendedValue<bool> IsCreateBackSightPrism { get; set; }
        public CyveLia.Models.ExtendedValue<bool> IsCreateSegmentReferencePrism { get; set; }

        public NewSegmentReferencePrismWizardPage2Dto()
        {
        }
    }
}
