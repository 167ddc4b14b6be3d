/*
 * Declares the data one relocation wizard page exposes on top of IWizardPageDto: a point
 * identifier, a state value with its text, a prism choice, three position values each paired with
 * its own format string, and measurement settings, all as read-write properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.RelocationWizard
{
    public interface IRelocationWizardPage3Dto : IWizardPageDto
    {
        ExtendedValue<string> PointId { get; set; }
        string MeasurementStateText { get; set; }
        int MeasurementState { get; set; }
        IList<KeyValuePair<string, string>> AvailablePrismTypes { get; set; }
        /// <summary>
        /// Has the same key-value shape as each entry of AvailablePrismTypes.
        /// </summary>
        KeyValuePair<string, string> SelectedPrismType { get; set; }
        bool AimManually { get; set; }
        ExtendedValue<double> PosChainage { get; set; }
        string NumberFormatPosChainage { get; set; }
        ExtendedValue<double> PosHor { get; set; }
        string NumberFormatPosHor { get; set; }
        ExtendedValue<double> PosVert { get; set; }
        string NumberFormatPosVert { get; set; }
        bool IsTwoFaces { get; set; }
        ExtendedValue<int> NumberSets { get; set; }
        bool UseJoystick { get; set; }
    }
}
