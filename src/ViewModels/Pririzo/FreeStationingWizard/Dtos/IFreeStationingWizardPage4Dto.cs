/*
 * State of free stationing page 4: prism type and usage type chosen from key/value lists, the new
 * backsight prism's name and position, and the aiming options.
 */
using System.Collections.Generic;
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard.Dtos;

public interface IFreeStationingWizardPage4Dto : IWizardPageDto
{
    string MeasurementStateText { get; set; }
    int MeasurementState { get; set; }
    IList<KeyValuePair<string, string>> AvailablePrismTypes { get; set; }
    KeyValuePair<string, string> SelectedPrismType { get; set; }
    IList<KeyValuePair<string, string>> AvailablePrismUsageTypes { get; set; }
    KeyValuePair<string, string> SelectedPrismUsageType { get; set; }
    ExtendedValue<string> NewBacksightPrismName { get; set; }
    /// <summary>
    /// Nullable like the two distances, so a position value can be left empty.
    /// </summary>
    ExtendedValue<double?> Chainage { get; set; }
    ExtendedValue<double?> DistanceToAlignmentHz { get; set; }
    ExtendedValue<double?> DistanceToAlignmentVt { get; set; }
    bool UseJoystick { get; set; }
    bool AimManually { get; set; }
}
