/*
 * Property-only data for page 2 of the free stationing wizard: the measurement state as text and
 * number, plus a log held as one string.
 */
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard.Dtos;

public class FreeStationingWizardPage2Dto : WizardPageDto, IFreeStationingWizardPage2Dto
{
    public string MeasurementStateText { get; set; }
    public int MeasurementState { get; set; }
    public string LogList { get; set; }
}
