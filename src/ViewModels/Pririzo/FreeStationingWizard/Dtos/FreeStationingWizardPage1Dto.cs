/*
 * Property-only data for page 1 of the free stationing wizard. It holds the station ID, the
 * measurement state as both text and a number, the backsight and other prism lists, set and face
 * settings, joystick use, the measurement mode as an int, and a validity flag with its message for
 * the backsight prism count.
 */
using System.Collections.Generic;
using CyveLia.Models;
using CyveLia.ViewModels.Pririzo.OrientationWizard;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard.Dtos;

public class FreeStationingWizardPage1Dto : WizardPageDto, IFreeStationingWizardPage1Dto
{
    public string StationID { set; get; }
    public string MeasurementStateText { get; set; }
    public int MeasurementState { get; set; }
    public IList<PrismMeasurementListItemDto> BacksightPrisms { get; set; }
    public IList<PrismMeasurementListItemDto> OtherPrisms { get; set; }
    public bool IsTwoFaces { set; get; }
    public ExtendedValue<int> NumberSets { set; get; }
    public bool UseJoystick { set; get; }
    public int MeasurementMode { get; set; }
    public bool IsBacksightPrismCountValid { get; set; }
    public string BacksightPrismCountInvalidText { get; set; }
}
