/*
 * Holds the server-sent state of the tunnel target prism measurement's first page: the station ID,
 * the measurement state, the prisms chosen for measuring and those still available, the two-face
 * mode and the number of sets.
 */
using System.Collections.ObjectModel;
using CyveLia.Models;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.TunnelTargetPrismMeasurementWizard
{
    public class TunnelTargetPrismMeasurementWizardPage1Dto : WizardPageDto, ITunnelTargetPrismMeasurementWizardPage1Dto
    {
        public string StationID { get; set; }
        public string MeasurementStateText { get; set; }
        public int MeasurementState { get; set; }
        public ObservableCollection<PrismMeasurementListItemDto> BacksightPrisms { get; set; }
        public ObservableCollection<PrismMeasurementListItemDto> OtherPrisms { get; set; }
        public bool IsTwoFaces { get; set; }
        public ExtendedValue<int> NumberSets { get; set; }
    }
}
