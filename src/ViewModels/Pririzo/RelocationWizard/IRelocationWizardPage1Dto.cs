using System.Collections.ObjectModel;
using CyveLia.Models;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.RelocationWizard
{
    /// <summary>
    /// Step data for choosing the backsight prisms. The last-data texts are shown only while
    /// IsCheckTpActive is set.
    /// </summary>
    public interface IRelocationWizardPage1Dto : IWizardPageDto
    {
        string StationID { get; set; }
        ObservableCollection<PrismMeasurementListItemDto> BacksightPrisms { get; set; }
        ObservableCollection<PrismMeasurementListItemDto> OtherPrisms { get; set; }
        bool IsTwoFaces { get; set; }
        ExtendedValue<int> NumberSets { get; set; }
        bool IsCheckTpActive { get; set; }
        string LastDataTargetPrism { get; set; }
        string LastDataPosition { get; set; }
    }
}
