/*
 * Plain settable properties for the wizard's first page, with the shared wizard-page fields coming
 * from WizardPageDto and access through the page-one interface.
 */
using System.Collections.Generic;
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.NewSegmentReferencePrismWizard
{
    public class NewSegmentReferencePrismWizardPage1Dto : WizardPageDto, INewSegmentReferencePrismWizardPage1Dto
    {
        public ExtendedValue<string> PointId { get; set; }
        public string MeasurementStateText { get; set; }
        public int MeasurementState { get; set; }

        /// <summary>
        /// Each prism type is a key and text pair; SelectedPrismType is one such pair and, being a
        /// struct, defaults to a pair of nulls rather than null.
        /// </summary>
        public IList<KeyValuePair<string, string>> AvailablePrismTypes { get; set; }
        public bool AimManually { get; set; }
        public KeyValuePair<string, string> SelectedPrismType { get; set; }
        public ExtendedValue<double> PosChainage { get; set; }
        /// <summary>
        /// Each position value has its own format string beside it.
        /// </summary>
        public string NumberFormatPosChainage { get; set; }
        public ExtendedValue<double> PosHor { get; set; }
        public string NumberFormatPosHor { get; set; }
        public ExtendedValue<double> PosVert { get; set; }
        public string NumberFormatPosVert { get; set; }
        public bool IsTwoFaces { get; set; }
        public ExtendedValue<int> NumberSets { get; set; }
        public bool UseJoystick { get; set; }
        /// <summary>
        /// The nullable long lets the ring number be absent.
        /// </summary>
        public ExtendedValue<long?> RingNumber { get; set; }
    }
}
