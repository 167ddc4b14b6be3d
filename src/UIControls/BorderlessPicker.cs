/*
 * Picker subclass that adds no members or behaviour; its constructor is empty.
 */
namespace CyveLia.UIControls
{
    public class BorderlessPicker : Picker
    {
        public BorderlessPicker()
        {

        }
    }
}
