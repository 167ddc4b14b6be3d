/*
 * Carries the state of the wizard's second page: point id, measurement state, log text, global
 * Y/X/Z, chainage and offsets, a running flag and two optional create-prism choices.
 */
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.NewTunnelTargetPrismWizard;

public class NewTunnelTargetPrismWizardPage2Dto : WizardPageDto, INewTunnelTargetPrismWizardPage2Dto
{
    public string? PointId { get; set; }

    public string? MeasurementStateText { get; set; }

    public int MeasurementState { get; set; }

    public string? LogList { get; set; }

    public ExtendedValue<double>? GlobY { get; set; }

    public ExtendedValue<double>? GlobX { get; set; }

    public ExtendedValue<double>? GlobZ { get; set; }

    public ExtendedValue<double>? Chainage { get; set; }

    public ExtendedValue<double>? OffsetHor { get; set; }

    public ExtendedValue<double>? OffsetVert { get; set; }

    public bool IsMeasurementRunning { get; set; }

    /// <summary>
    /// Being nullable, both create choices may be absent, unlike the plain bool flags.
    /// </summary>
    public ExtendedValue<bool>? IsCreateBackSightPrism { get; set; }

    public ExtendedValue<bool>? IsCreateTunnelTargetPrism { get; set; }
}
