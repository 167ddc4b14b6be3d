/*
 * Property-only data for the first page of the direction control wizard. It adds station,
 * measurement state, backsight and other prism lists, set count and two-face settings to what
 * WizardPageDto supplies.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CyveLia.Models;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.DirectionControlWizard;

public class DirectionControlWizardPage1Dto : WizardPageDto, IDirectionControlWizardPage1Dto
{
    public string StationID { get; set; }
    public string MeasurementStateText { get; set; }
    public int MeasurementState { get; set; }
    public IList<PrismMeasurementListItemDto> BacksightPrisms { get; set; }
    /// <summary>
    /// This is an ObservableCollection, unlike BacksightPrisms, so a bound view is told when items
    /// are added or removed.
    /// </summary>
    public ObservableCollection<PrismMeasurementListItemDto> OtherPrisms { get; set; }
    public ExtendedValue<int> NumberSets { get; set; }
    public bool IsTwoFaces { get; set; }
}
