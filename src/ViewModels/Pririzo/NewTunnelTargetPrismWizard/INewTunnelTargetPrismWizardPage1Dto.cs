using System.Collections.Generic;
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.NewTunnelTargetPrismWizard;

/// <summary>
/// State of the first page: the new prism's point id, description and type, how it is aimed at,
/// its position and the measurement options.
/// </summary>
public interface INewTunnelTargetPrismWizardPage1Dto : IWizardPageDto
{
    ExtendedValue<string> PointId { get; set; }

    string MeasurementStateText { get; set; }

    int MeasurementState { get; set; }

    IList<KeyValuePair<string, string>> AvailablePrismTypes { get; set; }

    bool AimManually { get; set; }

    KeyValuePair<string, string> SelectedPrismType { get; set; }

    ExtendedValue<double> PosChainage { get; set; }

    string NumberFormatPosChainage { get; set; }

    ExtendedValue<double> PosHor { get; set; }

    string NumberFormatPosHor { get; set; }

    ExtendedValue<double> PosVert { get; set; }

    string NumberFormatPosVert { get; set; }

    bool IsTwoFaces { get; set; }

    ExtendedValue<int> NumberSets { get; set; }

    bool UseJoystick { get; set; }

    ExtendedValue<string> Description { get; set; }
}
