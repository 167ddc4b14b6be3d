/*
 * Button subclass built from its compiled XAML markup, which the constructor loads.
 */
using Microsoft.Maui.Controls.Xaml;

namespace CyveLia.UIControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlackButton : Button
    {
        public BlackButton()
        {
            InitializeComponent();
        }
    }
}
