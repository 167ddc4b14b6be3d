/*
 * Backs the about page. On initialization it closes the side menu and publishes the installed app
 * version. It exposes an impressum as HTML built from a localized string, and its OK command
 * returns to the previous view through the injected view provider.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using CyveLia.Extensions;
using CyveLia.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.App;

public class AboutPageViewModel : ConnectedObservableObject
{
    private IViewProvider m_viewProvider;
    public ICommand OkCommand { get; }

    public string Version { get; private set; }

    /// <summary>
    /// A new source is built on every read, so each binding read looks up the key again.
    /// </summary>
    public HtmlWebViewSource Impressum => new ()
                                          {
                                              Html = LanguageHelper.GetStringFromKey("CyveLia.Core.Impressum"),
                                          };
    public IViewProvider ViewProvider
    {
        get => m_viewProvider;
        set => SetProperty(ref m_viewProvider, value);
    }

    public AboutPageViewModel(IWebSocketService webSocketService, IViewProvider viewProvider)
        : base(webSocketService)
    {
        m_viewProvider = viewProvider;
        OkCommand = new RelayCommand(Close);
    }

    public override void InitializeViewModel(object param)
    {
        CyveLia.App.MenuIsPresented = false;
        // Version has a private setter without change notification, so the explicit
        // OnPropertyChanged below is what updates bindings.
        Version = VersionTracking.Default.CurrentVersion;
        OnPropertyChanged(nameof(Version));
    }

    public override bool CleanUpOnGoBack()
    {
        return true;
    }

    private void Close()
    {
        ViewProvider.GoBack();
    }
}
