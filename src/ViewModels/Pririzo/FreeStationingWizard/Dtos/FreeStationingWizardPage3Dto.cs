/*
 * Property-only data for page 3 of the free stationing wizard. It holds the running flag and log,
 * the new station's name, chainage and alignment distances with their deviations, position and
 * elevation standard deviations, scale, the prism list, orientation text and state, and failure
 * info.
 */
using System.Collections.Generic;
using CyveLia.Models;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard.Dtos;

public class FreeStationingWizardPage3Dto : WizardPageDto, IFreeStationingWizardPage3Dto
{
    public string MeasurementStateText { get; set; }

    public int MeasurementState { get; set; }

    public bool IsMeasurementRunning { get; set; }

    public string LogList { get; set; }

    /// <summary>
    /// The station values are wrapped as ExtendedValue of string rather than numbers, so they reach
    /// the page as text.
    /// </summary>
    public ExtendedValue<string> NewStationName { get; set; }

    public ExtendedValue<string> NewStationChainage { get; set; }

    public ExtendedValue<string> NewStationDistanceToAlignmentHz { get; set; }

    public ExtendedValue<string> NewStationDistanceToAlignmentVt { get; set; }

    public ExtendedValue<string> NewStationChainageDeviation { get; set; }

    public ExtendedValue<string> NewStationDistanceToAlignmentHzDeviation { get; set; }

    public ExtendedValue<string> NewStationDistanceToAlignmentVtDeviation { get; set; }

    public ExtendedValue<string> StdDeviationPosition { get; set; }

    public ExtendedValue<string> StdDeviationElevation { get; set; }

    public ExtendedValue<string> Scale { get; set; }

    public IList<PrismMeasurementListItemDto> PrismsList { get; set; }

    public string OrientationText { get; set; }

    public int OrientationState { get; set; }

    /// <summary>
    /// This one is a plain string, not wrapped in ExtendedValue like the values above.
    /// </summary>
    public string NfDeviation { get; set; }
    /// <summary>
    /// The failure text and its visibility flag are separate values, so a view can keep the text
    /// and still hide it.
    /// </summary>
    public string FreeStationingFailureInfoText { get; set; }
    public bool IsFreeStationingFailureInfoVisible { get; set; }
}
