using System.Collections.ObjectModel;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.RelocationWizard
{
    /// <summary>
    /// Step data for the measurement of the backsight prisms: progress, residuals and log.
    /// </summary>
    public interface IRelocationWizardPage2Dto : IWizardPageDto
    {
        string MeasurementStateText { get; set; }
        int MeasurementState { get; set; }
        ObservableCollection<PrismMeasurementListItemDto> PrismList { get; set; }
        string NfDeviation { get; set; }
        string LogList { get; set; }
    }
}
