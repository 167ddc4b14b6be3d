namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard;

/// <summary>
/// How the free stationing measures the station; the value is the index in the page 1 mode picker
/// and is sent to the server as an int.
/// </summary>
public enum MeasurementMode
{
    UpdateCurrentStation = 0,
    NewStation = 1
}
