/*
 * Carries the second relocation page's state from the server: status text and code, the measured
 * prisms, a deviation label and log text.
 */
using System.Collections.ObjectModel;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.RelocationWizard;

public class RelocationWizardPage2Dto : WizardPageDto, IRelocationWizardPage2Dto
{
    public string MeasurementStateText { get; set; }
    public int MeasurementState { get; set; }
    public ObservableCollection<PrismMeasurementListItemDto> PrismList { get; set; }
    public string NfDeviation { get; set; }
    public string LogList { get; set; }
}
