/*
 * Pairs one segment name with the position SegmentNameVM uses to place it.
 */
namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

public class SegmentNameDto
{
    public string SegmentName { get; set; }
    public double Position { get; set; }
}
