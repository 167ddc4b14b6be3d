/*
 * Plain data pairing a title with an optional number.
 */
namespace CyveLia.ViewModels.Pririzo.PositionView;

public class AdvanceNumberDataModelDto
{
    public string Title { get; set; }
    public long? Number { get; set; }
}
