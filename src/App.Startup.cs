using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using CyveLia.ViewModels.Service;
using CyveLia.Views.App;
using CyveLia.Views.Service;

namespace CyveLia
{
  /// <summary>
  /// The start of the app: the services, the root page with its menu, and the landing view.
  /// </summary>
  public partial class App
  {
    public IServiceProvider Services { get; }

    /// <summary>
    /// The version of the app; a machine newer than this is refused.
    /// </summary>
    public static Version AppVersion => typeof(App).Assembly.GetName().Version;

    /// <summary>
    /// Whether the side menu is open.
    /// </summary>
    public static bool MenuIsPresented
    {
      get => Current?.MainPage is FlyoutPage rootPage && rootPage.IsPresented;
      set
      {
        if (Current?.MainPage is FlyoutPage rootPage)
        {
          rootPage.IsPresented = value;
        }
      }
    }

    public App(IServiceProvider services)
    {
      // Services first: the view models read them through DependencyRegistry while the pages are built.
      Services = services;
      InitializeComponent();
      MainPage = new RootPage
      {
        Flyout = services.GetRequiredKeyedService<Page>("MenuPage"),
        Detail = new NavigationPage(services.GetRequiredService<MainPage>())
      };
      services.GetRequiredService<IViewProvider>().ChangeView(ViewModelLocator.LandingPageKey);
    }

    /// <summary>
    /// The data grid cell that shows its value.
    /// </summary>
    static object LoadDefaultCellTemplate()
    {
      var label = new Label { VerticalTextAlignment = TextAlignment.Center };
      label.SetBinding(Label.TextProperty, new Binding("."));
      return label;
    }

    /// <summary>
    /// The first data grid cell of a row, shown in bold.
    /// </summary>
    static object LoadFirstCellTemplate()
    {
      var label = (Label)LoadDefaultCellTemplate();
      label.FontAttributes = FontAttributes.Bold;
      return label;
    }
  }
}
