/*
 * Adds a prism usage value to a checkable point, plus its display text.
 */
namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard;

public class CheckablePointIdAndPrismUsageType : CheckablePointId
{
	public string PrismUsageAsString => PrismUsageType.ToDisplayString();

	public PrismUsageType PrismUsageType { get; set; }
}
