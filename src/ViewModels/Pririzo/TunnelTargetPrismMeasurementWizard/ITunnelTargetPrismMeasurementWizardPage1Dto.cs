/*
 * Declares page data with the same members as the segment reference page 1 contract: station
 * identifier, state, two observable prism lists and measurement settings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using CyveLia.Models;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.TunnelTargetPrismMeasurementWizard
{
    public interface ITunnelTargetPrismMeasurementWizardPage1Dto : IWizardPageDto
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
