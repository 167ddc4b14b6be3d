namespace CyveLia.Views.Pririzo;

/// <summary>
/// Cells of the prism grids that the wizard pages build in code, each bound to a property of its row.
/// </summary>
internal static class PrismGridCells
{
    internal static Label Text(double fontSize, string path)
    {
        var label = new Label
        {
            FontSize = fontSize,
            VerticalTextAlignment = TextAlignment.Center
        };
        label.SetBinding(Label.TextProperty, path);
        return label;
    }

    /// <summary>
    /// The point id column: the text on a grey frame.
    /// </summary>
    internal static Frame PointId(double fontSize, string path) => new()
    {
        BackgroundColor = Colors.Gainsboro,
        Padding = new Thickness(8, 0, 0, 0),
        Content = Text(fontSize, path)
    };

    internal static Switch Toggle(string path)
    {
        var toggle = new Switch { HorizontalOptions = LayoutOptions.Center };
        toggle.SetBinding(Switch.IsToggledProperty, path);
        return toggle;
    }
}
