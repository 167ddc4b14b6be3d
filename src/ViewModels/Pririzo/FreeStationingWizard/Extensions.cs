/*
 * Turns a MeasurementMode into display text by looking up a fixed resource key for each of the two
 * handled modes through GetStringFromKey.
 */
using System;
using CyveLia.Extensions;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard;

public static class Extensions
{
    private static readonly string UpdateCurrentStationModeKey = "CyveLia.Core.Modules.Navigation.Assistants.FreeStationing.MeasurementMode.UpdateCurrentStation";
    private static readonly string NewStationModeKey = "CyveLia.Core.Modules.Navigation.Assistants.FreeStationing.MeasurementMode.NewStation";

    public static string ToFriendlyText(this MeasurementMode measurementMode)
    {
        // Any other value, such as an undefined integer cast to the enum, throws
        // ArgumentOutOfRangeException instead of returning text.
        return measurementMode switch
        {
            MeasurementMode.UpdateCurrentStation => UpdateCurrentStationModeKey.GetStringFromKey(),
            MeasurementMode.NewStation => NewStationModeKey.GetStringFromKey(),
            _ => throw new ArgumentOutOfRangeException(nameof(measurementMode), measurementMode, null)
        };
    }
}
