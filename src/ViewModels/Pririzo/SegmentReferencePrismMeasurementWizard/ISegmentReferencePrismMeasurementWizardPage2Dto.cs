/*
 * Declares page data with state value and text, a prism list, a deviation format string and a log
 * string.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.SegmentReferencePrismMeasurementWizard
{
    public interface ISegmentReferencePrismMeasurementWizardPage2Dto : IWizardPageDto
    {
        string MeasurementStateText { get; set; }
        int MeasurementState { get; set; }
        /// <summary>
        /// Declared as IList, so unlike the relocation page 6 contract the type promises no change
        /// notification.
        /// </summary>
        IList<PrismMeasurementListItemDto> PrismList { get; set; }
        string NfDeviation { get; set; }
        string LogList { get; set; }
    }
}
