using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CyveLia.Views.Pririzo.RelocationWizard;

public partial class RelocationWizardPage1 : ContentView
{
    /// <summary>
    /// Each call builds a fresh row.
    /// </summary>
    object LoadDataTemplate()
    {
        Frame __rootElement;
        Label __Label1;
        __rootElement = new Frame();
        __rootElement.SetValue(VisualElement.BackgroundColorProperty, Colors.Gainsboro);
        __rootElement.Padding = new Thickness(8d, 0d, 0d, 0d);
        __Label1 = new Label();
        // Throws if the key is in neither dictionary, and the cast fails unless the stored value
        // is a double.
        __Label1.FontSize = (double)FindStaticResource("DefaultFontSize");
        __Label1.SetBinding(Label.TextProperty, "PointID");
        __Label1.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
        __rootElement.Content = __Label1;
        return __rootElement;
    }

    object FindStaticResource(string key)
    {
        // Page-level resources take precedence over application resources with the same key.
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        throw new KeyNotFoundException($"StaticResource not found for key {key}");
    }
}
