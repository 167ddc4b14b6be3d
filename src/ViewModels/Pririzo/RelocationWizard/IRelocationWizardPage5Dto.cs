/*
 * Declares page data with a station identifier, state value and text, two prism lists of one item
 * type, and measurement settings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using CyveLia.Models;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.RelocationWizard
{
    public interface IRelocationWizardPage5Dto : IWizardPageDto
    {
        string StationID { get; set; }
        string MeasurementStateText { get; set; }
        int MeasurementState { get; set; }
        /// <summary>
        /// ObservableCollection raises change events when items are added or removed, so bound
        /// views can update without the property being replaced.
        /// </summary>
        ObservableCollection<PrismMeasurementListItemDto> BacksightPrisms { get; set; }
        ObservableCollection<PrismMeasurementListItemDto> OtherPrisms { get; set; }
        bool IsTwoFaces { get; set; }
        ExtendedValue<int> NumberSets { get; set; }
        bool UseJoystick { get; set; }
    }
}
