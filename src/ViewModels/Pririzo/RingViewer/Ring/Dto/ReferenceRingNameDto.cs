/*
 * Holds the optional reference ring name and whether it is shown.
 */
namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

public class ReferenceRingNameDto
{
    public bool IsVisible { get; set; }
    public string? ReferenceRingName { get; set; }
}
