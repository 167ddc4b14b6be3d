/*
 * Groups the segment name entries with a flag for whether they are shown.
 */
using System.Collections.Generic;

namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

public class SegmentedRingNamesDto
{
    public bool IsVisible { get; set; }
    public IEnumerable<SegmentNameDto> SegmentNames { get; set; }
}
