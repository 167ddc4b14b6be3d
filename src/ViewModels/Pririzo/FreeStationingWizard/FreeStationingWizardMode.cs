namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard;

/// <summary>
/// The flow the free stationing wizard runs; the server sends it as a decimal string.
/// </summary>
public enum FreeStationingWizardMode
{
    FreeStationingOnly = 0,
    FreeStationingAndNewBacksightPrism = 1,
    AutomaticFreeStationing = 2
}
