/*
 * Property-only data for page 4 of the free stationing wizard: prism type and usage choices, the
 * new backsight prism's name and position values, and the joystick and manual-aim options.
 */
using System.Collections.Generic;
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard.Dtos;

public class FreeStationingWizardPage4Dto : WizardPageDto, IFreeStationingWizardPage4Dto
{
    public string MeasurementStateText { get; set; }

    public int MeasurementState { get; set; }

    /// <summary>
    /// Options are key/value string pairs. The matching selection is a struct, so it is never null;
    /// unset, it is a pair of nulls.
    /// </summary>
    public IList<KeyValuePair<string, string>> AvailablePrismTypes { get; set; }

    public KeyValuePair<string, string> SelectedPrismType { get; set; }

    public IList<KeyValuePair<string, string>> AvailablePrismUsageTypes { get; set; }

    public KeyValuePair<string, string> SelectedPrismUsageType { get; set; }

    public ExtendedValue<string> NewBacksightPrismName { get; set; }

    /// <summary>
    /// These are nullable doubles, so an unset chainage or distance stays distinct from an actual
    /// zero.
    /// </summary>
    public ExtendedValue<double?> Chainage { get; set; }

    public ExtendedValue<double?> DistanceToAlignmentHz { get; set; }

    public ExtendedValue<double?> DistanceToAlignmentVt { get; set; }

    public bool UseJoystick { get; set; }

    public bool AimManually { get; set; }
}
