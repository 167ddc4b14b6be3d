namespace CyveLia.Views.App;

public partial class SystemStatus
{
    /// <summary>
    /// Its view model comes from the Locator resource set in the XAML.
    /// </summary>
    public SystemStatus()
    {
        InitializeComponent();
    }
}
