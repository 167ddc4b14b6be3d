/*
 * Describes a relocation page state. It holds the point to aim at and the measurement status text
 * and code. It lists the offered prism types as string pairs, along with the chosen one. It
 * carries the manual aiming and joystick flags, the face mode and the number of sets. Its
 * chainage, horizontal and vertical position values are each paired with their own number format
 * string.
 */
using System.Collections.Generic;
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.RelocationWizard;

public class RelocationWizardPage3Dto : WizardPageDto, IRelocationWizardPage3Dto
{
    public ExtendedValue<string> PointId { get; set; }
    public string MeasurementStateText { get; set; }
    public int MeasurementState { get; set; }
    public IList<KeyValuePair<string, string>> AvailablePrismTypes { get; set; }
    public bool AimManually { get; set; }
    public KeyValuePair<string, string> SelectedPrismType { get; set; }
    public ExtendedValue<double> PosChainage { get; set; }
    public string NumberFormatPosChainage { get; set; }
    public ExtendedValue<double> PosHor { get; set; }
    public string NumberFormatPosHor { get; set; }
    public ExtendedValue<double> PosVert { get; set; }
    public string NumberFormatPosVert { get; set; }
    public bool IsTwoFaces { get; set; }
    public ExtendedValue<int> NumberSets { get; set; }
    public bool UseJoystick { get; set; }
}
