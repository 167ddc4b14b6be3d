/*
 * Bundles the state for a ring view: the reference name, two rings, jack shoes, segment names,
 * next-ring choices and Lead/Tsc angles. It also carries the PrimaryRingClearanceVisible and
 * IsForReportButNotAllowedRing flags.
 */
namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

public class RingUcDto
{
    public ReferenceRingNameDto ReferenceRingNameDto { get; set; }
    public RingDto Ring1Dto { get; set; }

    public RingDto Ring2Dto { get; set; }

    public JackShoeRingDto JackShoeRingDto { get; set; }
    public SegmentedRingNamesDto SegmentedRingNamesDto { get; set; }
    public NextRingsDto NextRingsDto { get; set; }
    public LeadTscDto LeadTscDto { get; set; }
    public bool PrimaryRingClearanceVisible { get; set; }
    public bool IsForReportButNotAllowedRing { get; set; }
}
