/*
 * Plain strings for one position box: a title, labels and values for up to two rows, and a unit.
 */
namespace CyveLia.ViewModels.Pririzo.PositionView
{
    public class PositionBoxModelDto
    {
        public bool TwoRows { get; set; }
        public string Title { get; set; }
        public string Value1Text { get; set; }
        public string Value2Text { get; set; }
        public string Value1 { get; set; }
        public string Value2 { get; set; }
        public string Unit { get; set; }
    }
}
