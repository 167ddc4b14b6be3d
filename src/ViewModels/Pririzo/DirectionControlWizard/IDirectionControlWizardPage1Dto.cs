using System.Collections.Generic;
using System.Collections.ObjectModel;
using CyveLia.Models;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.DirectionControlWizard;

/// <summary>
/// State of the first direction control page: the station, the backsight prisms to measure, the
/// other prisms that can still be added, and the measurement options.
/// </summary>
public interface IDirectionControlWizardPage1Dto : IWizardPageDto
{
    string StationID { get; set; }
    string MeasurementStateText { get; set; }
    int MeasurementState { get; set; }
    IList<PrismMeasurementListItemDto> BacksightPrisms { get; set; }
    ObservableCollection<PrismMeasurementListItemDto> OtherPrisms { get; set; }
    ExtendedValue<int> NumberSets { get; set; }
    bool IsTwoFaces { get; set; }
}
