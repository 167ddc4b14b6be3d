/*
 * Declares page data that matches the relocation page 5 contract member for member, except that it
 * has no UseJoystick flag.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using CyveLia.Models;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.SegmentReferencePrismMeasurementWizard
{
    public interface ISegmentReferencePrismMeasurementWizardPage1Dto : IWizardPageDto
    {
        string StationID { get; set; }
        string MeasurementStateText { get; set; }
        int MeasurementState { get; set; }
        ObservableCollection<PrismMeasurementListItemDto> BacksightPrisms { get; set; }
        ObservableCollection<PrismMeasurementListItemDto> OtherPrisms { get; set; }
        bool IsTwoFaces { get; set; }
        ExtendedValue<int> NumberSets { get; set; }
    }
}
