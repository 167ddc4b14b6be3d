/*
 * Carries the state of the wizard's first page: point id, measurement state as number and text,
 * prism type choices and selection, manual aiming, the three Pos values each with its own number
 * format string, two-face and set count, description, and whether the joystick page follows.
 */
using System.Collections.Generic;
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.NewTunnelTargetPrismWizard;

public class NewTunnelTargetPrismWizardPage1Dto : WizardPageDto, INewTunnelTargetPrismWizardPage1Dto
{
    public ExtendedValue<string>? PointId { get; set; }

    public string? MeasurementStateText { get; set; }

    public int MeasurementState { get; set; }

    public IList<KeyValuePair<string, string>>? AvailablePrismTypes { get; set; }

    public bool AimManually { get; set; }

    /// <summary>
    /// KeyValuePair is a struct, so this is never null; when unset it is a pair with null key and
    /// null value.
    /// </summary>
    public KeyValuePair<string, string> SelectedPrismType { get; set; }

    public ExtendedValue<double>? PosChainage { get; set; }

    public string? NumberFormatPosChainage { get; set; }

    public ExtendedValue<double>? PosHor { get; set; }

    public string? NumberFormatPosHor { get; set; }

    public ExtendedValue<double>? PosVert { get; set; }

    public string? NumberFormatPosVert { get; set; }

    public bool IsTwoFaces { get; set; }

    public ExtendedValue<int>? NumberSets { get; set; }

    /// <summary>
    /// Whether the wizard goes on to the joystick page after page 1.
    /// </summary>
    public bool UseJoystick { get; set; }

    public ExtendedValue<string>? Description { get; set; }
}
