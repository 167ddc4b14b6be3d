/*
 * Carries the state of a later relocation page as received from the remote side: measurement
 * state, repeat flag, log text, per-axis results and the suffixes of three column headers.
 */
namespace CyveLia.ViewModels.Pririzo.RelocationWizard;

public class RelocationWizardPage7Dto : WizardPageDto, IRelocationWizardPage7Dto, IWizardPageDto
{
    public string MeasurementStateText { get; set; }

    public int MeasurementState { get; set; }

    public bool IsRepeatable { get; set; }

    public string LogList { get; set; }

    public IList<ResultElement> ResultList { get; set; }

    public string BeforeRelocationHeader { get; set; }

    public string AfterRelocationHeader { get; set; }

    public string DeviationHeader { get; set; }
}
