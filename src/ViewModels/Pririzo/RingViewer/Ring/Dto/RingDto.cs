/*
 * Holds one ring's visibility and its integer Kind.
 */
namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

public class RingDto
{
    public bool IsVisible { get; set; }
    public int Kind { get; set; }
}
