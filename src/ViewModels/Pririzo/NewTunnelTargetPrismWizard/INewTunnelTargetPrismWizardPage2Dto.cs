using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.NewTunnelTargetPrismWizard;

/// <summary>
/// State of the last page: the measured prism's coordinates, the measurement log and the two
/// create options.
/// </summary>
public interface INewTunnelTargetPrismWizardPage2Dto : IWizardPageDto
{
    string PointId { get; set; }

    string MeasurementStateText { get; set; }

    int MeasurementState { get; set; }

    string LogList { get; set; }

    ExtendedValue<double> GlobY { get; set; }

    ExtendedValue<double> GlobX { get; set; }

    ExtendedValue<double> GlobZ { get; set; }

    ExtendedValue<double> Chainage { get; set; }

    ExtendedValue<double> OffsetHor { get; set; }

    ExtendedValue<double> OffsetVert { get; set; }

    bool IsMeasurementRunning { get; set; }

    ExtendedValue<bool> IsCreateBackSightPrism { get; set; }

    ExtendedValue<bool> IsCreateTunnelTargetPrism { get; set; }
}
