/*
 * A MAUI Grid whose layout is declared in compiled XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace CyveLia.Views.Pririzo.RingViewer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TscPrevNext : Grid
    {
        public TscPrevNext()
        {
            // Named XAML elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
