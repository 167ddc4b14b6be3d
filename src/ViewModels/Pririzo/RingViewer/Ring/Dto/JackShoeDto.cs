/*
 * One jack shoe entry: an optional name and a numeric position.
 */
namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

public class JackShoeDto
{
    public string? Name { get; set; }
    public double Position { get; set; }
}
