/*
 * A message with an integer severity, listed per ring item.
 */
namespace CyveLia.ViewModels.Pririzo.RingViewer;

public class InfoWithSeverityDto
{
    public string? Message { get; set; }

    public int Severity { get; set; }
}
