/*
 * A MAUI Label subclass with only an empty constructor.
 */
using Microsoft.Maui.Controls;

namespace CyveLia.UIControls;

public class AdjustedSizeLabel : Label
{
    public AdjustedSizeLabel()
    {
    }
}
