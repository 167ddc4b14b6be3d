/*
 * Carries the lead panel texts and manual-warning flag that LeadPrevNextVM copies into bindable
 * properties.
 */
namespace CyveLia.ViewModels.Pririzo.RingViewer;

public class LeadPrevNextDto
{
    public bool ShowManualWarning { get; set; }


    public string? UserControlTitle { get; set; }

    public string? UnitToShow { get; set; }

    public string? LeadHzPrevToShow { get; set; }

    public string? LeadHzNextToShow { get; set; }

    public string? LeadVtPrevToShow { get; set; }

    public string? LeadVtNextToShow { get; set; }
}
