using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CyveLia.Views.Pririzo.RelocationWizard;

public partial class RelocationWizardPage1 : ContentView
{
    /// <summary>
    /// Each call builds a fresh row.
    /// </summary>
    object LoadPointIdCellTemplate()
    {
        Frame pointIdFrame;
        Label pointIdLabel;
        pointIdFrame = new Frame();
        pointIdFrame.SetValue(VisualElement.BackgroundColorProperty, Colors.Gainsboro);
        pointIdFrame.Padding = new Thickness(8d, 0d, 0d, 0d);
        pointIdLabel = new Label();
        // The application stores DefaultFontSize as an OnIdiom<double>; the cast to it converts to
        // the double for this device.
        pointIdLabel.FontSize = (OnIdiom<double>)FindStaticResource("DefaultFontSize");
        pointIdLabel.SetBinding(Label.TextProperty, "PointID");
        pointIdLabel.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
        pointIdFrame.Content = pointIdLabel;
        return pointIdFrame;
    }
}
