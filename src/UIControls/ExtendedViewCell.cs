using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CyveLia.UIControls;

/// <summary>
/// A view cell with the background colour it shows while selected (UI/ExtendedViewCellRenderer.cs).
/// </summary>
public class ExtendedViewCell : ViewCell
{
    public static readonly BindableProperty SelectedBackgroundColorProperty =
        BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(ExtendedViewCell), Colors.Transparent);

    public Color SelectedBackgroundColor
    {
        get => (Color)GetValue(SelectedBackgroundColorProperty);
        set => SetValue(SelectedBackgroundColorProperty, value);
    }
}
