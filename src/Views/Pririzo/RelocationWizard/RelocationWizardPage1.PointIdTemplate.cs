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
        // The application stores DefaultFontSize as an OnIdiom<double>; the cast to it converts to
        // the double for this device.
        __Label1.FontSize = (OnIdiom<double>)FindStaticResource("DefaultFontSize");
        __Label1.SetBinding(Label.TextProperty, "PointID");
        __Label1.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
        __rootElement.Content = __Label1;
        return __rootElement;
    }
}
