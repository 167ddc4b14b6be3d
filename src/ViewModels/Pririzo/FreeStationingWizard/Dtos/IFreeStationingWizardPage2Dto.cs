/*
 * State of free stationing page 2: the measurement result and its log as one string.
 */
namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard.Dtos;

public interface IFreeStationingWizardPage2Dto : IWizardPageDto
{
    string MeasurementStateText { get; set; }
    int MeasurementState { get; set; }
    string LogList { get; set; }
}
