/*
 * Maps a PrismUsageType to display text through one of two resource keys.
 */
using CyveLia.Extensions;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard;

public static class PrismUsageTypeExtensions
{
    private static readonly string ResBacksightPrism = "CyveLia.Core.Modules.Navigation.Assistants.FreeStationing.Page5.BacksightPrism";

    private static readonly string ResSegmentReferencePrism = "CyveLia.Core.Modules.Navigation.Assistants.FreeStationing.Page5.SegmentReferencePrism";

    /// <summary>
    /// Only Backsight has its own text. Every other value, including undefined casts, falls back to
    /// the segment reference prism text, so unlike ToFriendlyText this never throws.
    /// </summary>
    public static string ToDisplayString(this PrismUsageType type) => type switch
    {
        PrismUsageType.Backsight => ResBacksightPrism.GetStringFromKey(),
        _ => ResSegmentReferencePrism.GetStringFromKey()
    };
}
