/*
 * State of free stationing page 1: the station, the backsight and other prisms, the measurement
 * options, and whether enough backsight prisms are chosen.
 */
using System.Collections.Generic;
using CyveLia.Models;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard.Dtos;

public interface IFreeStationingWizardPage1Dto : IWizardPageDto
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
    /// <summary>
    /// A MeasurementMode as an int: 0 updates the current station and 1 measures a new one.
    /// </summary>
    int MeasurementMode { get; set; }
    bool IsBacksightPrismCountValid { get; set; }
    string BacksightPrismCountInvalidText { get; set; }
}
