/*
 * Carries the state of the first relocation page as the server sends it.
 * RelocationWizardPage1VM.Handle builds it from the JSON payload and copies its prism lists, face
 * mode, set count and check flag into bindable properties.
 */
using System.Collections.ObjectModel;
using CyveLia.Models;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.RelocationWizard;

public class RelocationWizardPage1Dto : WizardPageDto, IRelocationWizardPage1Dto
{
    public string StationID { get; set; }
    public ObservableCollection<PrismMeasurementListItemDto> BacksightPrisms { get; set; }
    public ObservableCollection<PrismMeasurementListItemDto> OtherPrisms { get; set; }
    public bool IsTwoFaces { get; set; }
    public ExtendedValue<int> NumberSets { get; set; }

    public bool IsCheckTpActive { get; set; }

    public string LastDataTargetPrism { get; set; }
    public string LastDataPosition { get; set; }
}
