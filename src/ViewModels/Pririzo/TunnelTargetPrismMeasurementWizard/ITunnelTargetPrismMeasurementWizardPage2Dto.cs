/*
 * Declares page data with the same members as the segment reference page 2 contract, with
 * PrismList typed as IList.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.TunnelTargetPrismMeasurementWizard
{
    public interface ITunnelTargetPrismMeasurementWizardPage2Dto : IWizardPageDto
    {
        string MeasurementStateText { get; set; }
        int MeasurementState { get; set; }
        IList<PrismMeasurementListItemDto> PrismList { get; set; }
        string NfDeviation { get; set; }
        string LogList { get; set; }
    }
}
