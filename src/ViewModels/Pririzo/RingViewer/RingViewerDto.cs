/*
 * The full page state from the GetRingViewerState response. RingViewerVM keeps the latest one to
 * answer the CanBuildRing and CanExecuteSlumMeasurement checks, and passes the nested DTOs to its
 * child view models.
 */
using CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

namespace CyveLia.ViewModels.Pririzo.RingViewer;

public class RingViewerDto
{
    public string?     DeviationUnit          { get; set; }
    public bool        CrossJointsLegendVisible { get; set; }
    public bool        CanExecuteSlumMeasurement { get; set; }
    public RingUcDto?  RingUcDto              { get; set; }
    public bool        CanBuildRing           { get; set; }
    public bool        ShowRingList           { get; set; }
    public TscPrevNextDto? TscPrevNextDto     { get; set; }
    public LeadPrevNextDto? LeadPrevNextDto   { get; set; }
    public bool        IsLemMachine           { get; set; }
}
