/*
 * Defines a MAUI Grid whose child layout comes from its compiled XAML markup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace CyveLia.Views.Pririzo.RingViewer; 

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LeadPrevNext : Grid
{
    /// <summary>
    /// Without InitializeComponent, none of the XAML-declared children would be created.
    /// </summary>
    public LeadPrevNext() => InitializeComponent();
}
