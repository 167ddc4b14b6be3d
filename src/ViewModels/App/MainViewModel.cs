/*
 * Supplies the shell's back and refresh commands. Back goes through PreviousPage. At the root view
 * it asks whether to quit and, once confirmed, disconnects the WebSocket service in the background
 * and closes the app. Elsewhere it hands the step to the current view's binding context when that
 * is an IWizardPage, or else navigates back through the view provider. Refresh forwards to the
 * LandingPageViewModel resolved from the container.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.ViewModels.Pririzo;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.App;

public class MainViewModel : ConnectedObservableObject
{
    private IViewProvider m_viewProvider;

    public RelayCommand CheckTbmsCommand { get; }

    public RelayCommand PreviousCommand { get; }

    public IViewProvider ViewProvider
    {
        get => m_viewProvider;
        set => SetProperty(ref m_viewProvider, value);
    }

    public MainViewModel (IWebSocketService webSocketService
                        , IViewProvider viewProvider
                        ) : base(webSocketService)
    {
        m_viewProvider = viewProvider;

        CheckTbmsCommand = new RelayCommand(CheckTbmAvailability);
        PreviousCommand =  new RelayCommand(PreviousPage);
    }

    public virtual void PreviousPage()
    {
        // At the root view only the exit prompt is shown; there is nothing to go back to.
        if (m_viewProvider.CurrentViewKey == m_viewProvider.RootViewKey)
        {
            DependencyRegistry.Services.GetService<IDialogService>()
                              .ShowMessageAsync(LanguageHelper.GetStringFromKey("CyveLia.Core.Views.Exit"),
                                                LanguageHelper.GetStringFromKey("CyveLia.Core.Views.QWantToCloseMobileApp"),
                                                LanguageHelper.GetStringFromKey("CyveLia.Core.Views.Yes"),
                                                LanguageHelper.GetStringFromKey("CyveLia.Core.Views.No"),
                                                (returnValue) =>
                                                {
                                                    if (!returnValue) return;

                                                    var webSocketService = DependencyRegistry.Services.GetService<IWebSocketService>();
                                               
                                                    // Disconnect runs on a pool thread and is not
                                                    // awaited, so Close is called without waiting for it
                                                    // to finish.
                                                    _ = Task.Run(() => webSocketService.Disconnect());

                                                    DependencyRegistry.Services.GetService<ICloseApplication>().Close();
                                                });
            return;
        }

        // GoBack is used only when there is no current view or its binding context is not an
        // IWizardPage; a wizard page decides for itself what back means.
        var wizardPage =  m_viewProvider.CurrentView?.BindingContext as IWizardPage;
        if (null != wizardPage)
        {
            wizardPage.PreviousPage();
        }
        else
        {
            m_viewProvider.GoBack();
        }
    }

    public override void InitializeViewModel(object param)
    {
    }

    private void CheckTbmAvailability()
    {
        // The null-conditional covers a container that returns no LandingPageViewModel.
        var vm = DependencyRegistry.Services.GetService<LandingPageViewModel>();
        vm?.CheckTbms();
    }
}
