/*
 * Groups the next-ring choices with a flag for whether they are shown.
 */
using System.Collections.Generic;

namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

public class NextRingsDto
{
    public bool IsVisible { get; set; }
    public IEnumerable<NextRingDto> NextRings { get; set; }
}
