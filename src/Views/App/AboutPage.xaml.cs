/*
 * Code-behind for a XAML page; its constructor only loads the markup.
 */
namespace CyveLia.Views.App;
public partial class AboutPage
{
    #region Constructors
    public AboutPage()
    {
        InitializeComponent();
    }
    #endregion
}
