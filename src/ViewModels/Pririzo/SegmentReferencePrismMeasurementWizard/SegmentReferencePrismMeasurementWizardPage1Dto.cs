/*
 * Holds the first wizard page's state as broadcast by the station server. The page view model
 * builds it from the JSON payload and copies its prism lists, face mode and set count into its own
 * bindable properties.
 */
using Newtonsoft.Json;
using CommunityToolkit.Mvvm.Input;
using CyveLia.Extensions.PririzoDesktop;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
namespace CyveLia.ViewModels.Pririzo.SegmentReferencePrismMeasurementWizard;

public class SegmentReferencePrismMeasurementWizardPage1Dto : WizardPageDto, ISegmentReferencePrismMeasurementWizardPage1Dto
{
    public string StationID { get; set; }
    public string MeasurementStateText { get; set; }
    public int MeasurementState { get; set; }
    public ObservableCollection<ViewModels.Pririzo.OrientationWizard.PrismMeasurementListItemDto> BacksightPrisms { get; set; }
    public ObservableCollection<ViewModels.Pririzo.OrientationWizard.PrismMeasurementListItemDto> OtherPrisms { get; set; }
    public bool IsTwoFaces { get; set; }
    /// <summary>
    /// The page reads only Value, turning it into invariant text.
    /// </summary>
    public ExtendedValue<int> NumberSets { get; set; }
}
