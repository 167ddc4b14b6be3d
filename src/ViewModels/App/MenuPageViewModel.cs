/*
 * Backs the side menu. Its navigation commands change the view through the view provider and then
 * close the menu. IsMenuAvailable is raised again on every ViewChanged message, so bindings follow
 * the new current view.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using CyveLia.Extensions;
using CyveLia.Service;
using CyveLia.ViewModels.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.App;

public class MenuPageViewModel: ConnectedObservableObject
{
    private IViewProvider m_viewProvider;
    private RelayCommand<string> m_navigateToViewCommand;
    /// <summary>
    /// Created on first read and reused afterwards.
    /// </summary>
    public RelayCommand<string> NavigateToViewCommand => m_navigateToViewCommand ?? (m_navigateToViewCommand = new RelayCommand<string>(NavigateToView));

    /// <summary>
    /// A new command object is created on every read of this property.
    /// </summary>
    public RelayCommand CheckTbmsCommand => new RelayCommand(ScanNetwork);

    /// <summary>
    /// True on the landing page, on the TBM management menu, or while no view key is set (null,
    /// empty or whitespace).
    /// </summary>
    public bool IsMenuAvailable => ViewModelLocator.LandingPageKey == m_viewProvider?.CurrentViewKey || VersionManager.TbmManagementMenuKey == m_viewProvider?.CurrentViewKey || string.IsNullOrWhiteSpace(m_viewProvider?.CurrentViewKey);

    public IViewProvider ViewProvider
    {
        get => m_viewProvider;
        set => SetProperty(ref m_viewProvider, value);
    }

    public MenuPageViewModel (IWebSocketService webSocketService
                            , IViewProvider viewProvider)
        : base(webSocketService)
    {
        m_viewProvider = viewProvider;

        MessagingCenter.Subscribe<ViewProvider>(this, Interactions.App.Events.ViewChanged, OnViewChanged);
    }

    private void OnViewChanged(ViewProvider sender)
    {
       OnPropertyChanged(nameof(IsMenuAvailable));
    }

    private void NavigateToView(string viewKey)
    {
        // Falls back to the landing page when the key is blank or the container has no View
        // registered under it. For example, an unknown key lands on the landing page instead of
        // failing.
        var view = DependencyRegistry.Services.GetKeyedService<View>(viewKey);
        bool viewExists = view != null;
        if (!string.IsNullOrWhiteSpace(viewKey) && viewExists)
        {
            ViewProvider.ChangeView(viewKey);
        }
        else
        {
            ViewProvider.ChangeView(ViewModelLocator.LandingPageKey);
        }

        // The menu is closed after either branch.
        CyveLia.App.MenuIsPresented = false;
    }

    private void ScanNetwork()
    {
        var vm = DependencyRegistry.Services.GetService<LandingPageViewModel>();
        // Probes all listed configurations, then closes the menu.
        vm.CheckTbms();
        CyveLia.App.MenuIsPresented = false;
    }
}
