/*
 * State of free stationing page 3: the new station's values and their deviations, the standard
 * deviations and the scale, all as text in ExtendedValue<string>, along with the prism list, the
 * orientation and the failure info.
 */
using System.Collections.Generic;
using CyveLia.Models;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard.Dtos;

public interface IFreeStationingWizardPage3Dto : IWizardPageDto
{
    string MeasurementStateText { get; set; }
    /// <summary>
    /// A MeasurementState value: 0 is none, 1 succeeded, 2 failed.
    /// </summary>
    int MeasurementState { get; set; }
    bool IsMeasurementRunning { get; set; }
    string LogList { get; set; }
    ExtendedValue<string> NewStationName { get; set; }
    ExtendedValue<string> NewStationChainage { get; set; }
    ExtendedValue<string> NewStationDistanceToAlignmentHz { get; set; }
    ExtendedValue<string> NewStationDistanceToAlignmentVt { get; set; }
    ExtendedValue<string> NewStationChainageDeviation { get; set; }
    ExtendedValue<string> NewStationDistanceToAlignmentHzDeviation { get; set; }
    ExtendedValue<string> NewStationDistanceToAlignmentVtDeviation { get; set; }
    ExtendedValue<string> StdDeviationPosition { get; set; }
    ExtendedValue<string> StdDeviationElevation { get; set; }
    ExtendedValue<string> Scale { get; set; }
    IList<PrismMeasurementListItemDto> PrismsList { get; set; }
    string OrientationText { get; set; }
    /// <summary>
    /// The value 1, OrientationState.COMPLETED, marks the orientation as completed.
    /// </summary>
    int OrientationState { get; set; }
    string NfDeviation { get; set; }
    string FreeStationingFailureInfoText { get; set; }
    bool IsFreeStationingFailureInfoVisible { get; set; }
}
