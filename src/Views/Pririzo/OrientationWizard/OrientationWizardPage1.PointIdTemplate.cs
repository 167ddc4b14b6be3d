using CyveLia.UIControls;

namespace CyveLia.Views.Pririzo.OrientationWizard;

public partial class OrientationWizardPage1 : ContentView
{
    private DataTemplate CreatePointIDTemplate()
    {
        return new DataTemplate(() =>
        {
            // Runs once per created cell; the cast throws unless DefaultFontSize resolves to a
            // double.
            var pointIdLabel = new Label
            {
                FontSize = (OnIdiom<double>)FindResource("DefaultFontSize"),
                VerticalTextAlignment = TextAlignment.Center
            };
            pointIdLabel.SetBinding(Label.TextProperty, new Binding("PointID"));

            return new Frame
            {
                BackgroundColor = Colors.Gainsboro,
                Padding = new Thickness(8, 0, 0, 0),
                Content = pointIdLabel
            };
        });
    }

    private object FindResource(string key)
    {
        // Page-level resources win over application ones; the application indexer below throws if
        // neither dictionary has the key.
        if (Resources != null && Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        return Application.Current.Resources[key];
    }
}
