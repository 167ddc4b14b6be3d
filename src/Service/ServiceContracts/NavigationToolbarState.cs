/*
 * Carries the navigation toolbar's state. For each tool it records whether the button is enabled,
 * whether the tool has started and, for some tools, whether it is disabled. It also holds a wizard
 * flag, station-move and steering-curve flags, and optional prerequisites error text.
 * Newtonsoft.Json attributes on the Disabled flags make deserialization set them to true when the
 * JSON omits them.
 */
namespace CyveLia.Service.ServiceContracts;

using System.ComponentModel;
using Newtonsoft.Json;

public class NavigationToolbarState : INavigationToolbarState
{
    /// <summary>
    /// Plain flags start as false both when the object is constructed and when they are missing
    /// from the JSON, so an absent value leaves them off.
    /// </summary>
    public bool IsAnyWizardActive { get; set; } = false;

    public bool IsNavigationButtonEnabled { get; set; } = false;
    public bool IsNavigationStarted { get; set; } = false;

    public bool IsOrientationButtonEnabled { get; set; } = false;
    public bool IsOrientationStarted { get; set; } = false;
    /// <summary>
    /// Populate sets this to true only during Json.NET deserialization, when the property is
    /// absent. DefaultValue does nothing on construction, so an instance made with new starts with
    /// false here.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(true)]
    public bool IsOrientationDisabled { get; set; }

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(true)]
    public bool IsJoystickDisabled { get; set; }
    public bool IsJoystickStarted { get; set; } = false;

    public bool IsDirectionControlButtonEnabled { get; set; } = false;
    public bool IsDirectionControlStarted { get; set; } = false;

    public bool IsRelocationButtonEnabled { get; set; } = false;
    public bool IsRelocationStarted { get; set; } = false;
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(true)]
    public bool IsRelocationDisabled { get; set; }

    public bool IsSegmentReferenceMeasurementWizardButtonEnabled { get; set; } = false;
    public bool IsSegmentReferenceMeasurementWizardStarted { get; set; } = false;
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(true)]
    public bool IsSegmentReferenceMeasurementWizardDisabled { get; set; }

    public bool IsNewSegmentReferencePrismWizardButtonEnabled { get; set; } = false;
    public bool IsNewSegmentReferencePrismWizardStarted { get; set; } = false;
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(true)]
    public bool IsNewSegmentReferencePrismWizardDisabled { get; set; }

    public bool IsFreeStationingButtonEnabled { get; set; } = false;
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(true)]
    public bool IsFreeStationingDisabled { get; set; }
    public bool IsFreeStationingStarted { get; set; } = false;

    public bool IsNewBacksightPrismButtonEnabled { get; set; } = false;
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(true)]
    public bool IsNewBacksightPrismDisabled { get; set; }
    public bool IsNewBacksightPrismStarted { get; set; } = false;

    public bool IsMovingStationSystem { get; set; } = false;

    public bool IsSteeringCurveStarted { get; set; } = false;

    /// <summary>
    /// This is null when no error text is set. It has no default attribute, so absent JSON leaves
    /// it null.
    /// </summary>
    public string? PrerequisitesError { get; set; }

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(true)]
    public bool IsCoordinateManagerDisabled { get; set; }

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(true)]
    public bool IsRingViewerDisabled { get; set; }
}
