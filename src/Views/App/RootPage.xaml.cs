/*
 * Decides what the hardware back button does in the flyout shell, which uses popover layout. An
 * open flyout menu is closed first. At the root view the user is asked to confirm exit. Elsewhere
 * a wizard page steps back one page, or otherwise the view provider navigates back. Every path
 * returns true, so the platform's default back handling is suppressed.
 */
using Microsoft.Extensions.DependencyInjection;
using CyveLia.Extensions;
using CyveLia.Service;
using CyveLia.Views.Service;
using CyveLia.ViewModels.Pririzo;

namespace CyveLia.Views.App;

public partial class RootPage : FlyoutPage
{
    public RootPage()
    {
        InitializeComponent();
        FlyoutLayoutBehavior=FlyoutLayoutBehavior.Popover;
    }
    protected override bool OnBackButtonPressed()
    {
        if (CyveLia.App.MenuIsPresented)
        {
            CyveLia.App.MenuIsPresented = false;
            return true;
        }

        var viewProvider = DependencyRegistry.Services.GetService<IViewProvider>();
        if (viewProvider.CurrentViewKey==viewProvider.RootViewKey)
        {
            // The dialog is not awaited, so the press is consumed at once; closing happens later
            // in the callback, only on a yes answer.
            DependencyRegistry.Services.GetService<IDialogService>().ShowMessageAsync(
                "CyveLia.Core.Views.Exit".GetStringFromKey(),
                "CyveLia.Core.Views.QWantToCloseMobileApp".GetStringFromKey(),
                "CyveLia.Core.Views.Yes".GetStringFromKey(),"CyveLia.Core.Views.No".GetStringFromKey(), (returnValue =>
            {
                if (!returnValue)
                    return;
                var webSocketService= DependencyRegistry.Services.GetService<IWebSocketService>();
                Task.Run(() =>
                {
                    webSocketService.Disconnect();
                });

                DependencyRegistry.Services.GetService<ICloseApplication>().Close();
                base.OnBackButtonPressed();
            }));
        }
        else
        {
            if (viewProvider.CurrentView?.BindingContext is IWizardPage wizardPage)
            {
                wizardPage.PreviousPage();
                return true;
            }
            viewProvider.GoBack();
        }
        return true;
    }
}
