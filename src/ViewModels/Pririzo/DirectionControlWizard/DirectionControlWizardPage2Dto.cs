/*
 * Server state for the last direction-control page, read from the Page2 GetState object. PrismList
 * rows are copied into the view model's list, and NfDeviation is appended to the residual headers.
 */
using System.Collections.Generic;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.DirectionControlWizard
{
    public class DirectionControlWizardPage2Dto : WizardPageDto, IDirectionControlWizardPage2Dto
    {
        public string MeasurementStateText { get; set; }
        public int MeasurementState { get; set; }
        public IList<PrismMeasurementListItemDto> PrismList { get; set; }
        public string NfDeviation { get; set; }
        public string LogList { get; set; }
    }
}
