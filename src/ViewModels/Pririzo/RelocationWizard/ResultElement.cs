/*
 * One axis of a relocation result: coordinates before and after relocation, and a deviation.
 */
namespace CyveLia.ViewModels.Pririzo.RelocationWizard;

public class ResultElement
{
    public double Deviation { get; set; }

    public double CoordinateBeforeRelocation { get; set; }

    public double CoordinateAfterRelocation { get; set; }

    public string CoordinateAxis { get; set; }
}
