/*
 * Carries the TSC panel title, unit and previous/next texts that TscPrevNextVM copies into
 * bindable properties.
 */
namespace CyveLia.ViewModels.Pririzo.RingViewer;

public class TscPrevNextDto
{
    public string UserControlTitle { get; set; }
    public string UnitToShow { get; set; }
    public string TscHzPrevToShow { get; set; }
    public string TscHzNextToShow { get; set; }
    public string TscVtPrevToShow { get; set; }
    public string TscVtNextToShow { get; set; }
}
