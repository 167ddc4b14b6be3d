/*
 * State of orientation wizard page 1: the station, the backsight prisms to measure, the other
 * prisms and the measurement options.
 */
using System.Collections.Generic;
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.OrientationWizard
{
    public interface IOrientationWizardPage1Dto : IWizardPageDto
    {
        string StationID { get; set; }
        string MeasurementStateText { get; set; }
        /// <summary>
        /// A MeasurementState value: 0 is none, 1 succeeded, 2 failed.
        /// </summary>
        int MeasurementState { get; set; }
        IList<PrismMeasurementListItemDto> BacksightPrisms { get; set; }
        IList<PrismMeasurementListItemDto> OtherPrisms { get; set; }
        bool IsTwoFaces { get; set; }
        ExtendedValue<int> NumberSets { get; set; }
        bool UseJoystick { get; set; }
    }
}
