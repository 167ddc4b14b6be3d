/*
 * Describes one next-ring choice: a first and an optional second name with selection flags,
 * whether the second is shown, whether the ring is allowed, and a build direction angle.
 */
namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

public class NextRingDto
{
    public string Name1 { get; set; }
    public string? Name2 { get; set; }
    public bool Visible2 { get; set; }
    public bool Selected1 { get; set; }
    public bool Selected2 { get; set; }
    public bool IsRingAllowed { get; set; }
    public double BuildDirectionAngle { get; set; }
}
