/*
 * State of free stationing page 5: new and backsight prisms as check-box rows whose IsChecked
 * changes are notified, and whether the backsight list shows.
 */
using System.Collections.Generic;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard.Dtos;

public interface IFreeStationingWizardPage5Dto : IWizardPageDto
{
    string MeasurementStateText { get; set; }
    int MeasurementState { get; set; }
    bool IsMeasurementRunning { get; set; }
    string LogList { get; set; }
    IList<CheckablePointIdAndPrismUsageType> NewPrisms { get; set; }
    IList<CheckablePointId> BacksightPrisms { get; set; }
    bool ShowBacksightPrismList { get; set; }
}
