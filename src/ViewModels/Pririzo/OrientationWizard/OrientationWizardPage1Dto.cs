using System.Collections.Generic;
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.OrientationWizard
{
    /// <summary>
    /// State of orientation wizard page 1: the station, the backsight prisms chosen for the
    /// measurement and the remaining prisms that can still be added.
    /// </summary>
    public class OrientationWizardPage1Dto : WizardPageDto, IOrientationWizardPage1Dto
    {
        public string StationID { get; set; }

        public string MeasurementStateText { get; set; }

        public int MeasurementState { get; set; }

        public IList<PrismMeasurementListItemDto> BacksightPrisms { get; set; }

        public IList<PrismMeasurementListItemDto> OtherPrisms { get; set; }

        public bool IsTwoFaces { get; set; }

        /// <summary>
        /// Number of measurement sets; the page model shows it as text and sends it back as an
        /// integer.
        /// </summary>
        public ExtendedValue<int> NumberSets { get; set; }

        /// <summary>
        /// When true, the wizard goes to the joystick page 1b before page 2.
        /// </summary>
        public bool UseJoystick { get; set; }
    }
}
