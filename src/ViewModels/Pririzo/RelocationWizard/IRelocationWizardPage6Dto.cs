/*
 * Declares page data with state value and text, an observable prism list, a deviation format
 * string, a log string and two flags, all read-write.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.RelocationWizard
{
    public interface IRelocationWizardPage6Dto : IWizardPageDto
    {
        string MeasurementStateText { get; set; }
        int MeasurementState { get; set; }
        ObservableCollection<PrismMeasurementListItemDto> PrismList { get; set; }
        string NfDeviation { get; set; }
        string LogList { get; set; }
        bool IsTargetPrismCheckActive { get; set; }
        bool Failure { get; set; }
    }
}
