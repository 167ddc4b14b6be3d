/*
 * Shared base for the wizard pages. It binds the Next, Previous, Cancel and ShowInfo commands and
 * turns each into a remote command, plus a view change where one applies. Cancelling is a
 * handshake: CancelWizard sends Cancel and sets IsTryingToCancel. A later page DTO passed to
 * CanBeCancel that no longer reports IsCancelling then returns the wizard to the management menu.
 * A stopwatch started on the first cancel attempt limits the handshake to 15 seconds; after that,
 * or when not connected, the wizard exits at once.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics;
using System.Windows.Input;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.NewTunnelTargetPrismWizard;

public class NewTunnelTargetPrismWizardPageBase : ConnectedObservableObject, IWizardPage
{
    private IViewProvider m_viewProvider;
    private bool m_isWaitingData;
    private Stopwatch? m_connectionTimeOut;

    public bool IsWaitingData
    {
        get => m_isWaitingData;
        set
        {
            SetProperty(ref m_isWaitingData, value);
        }
    }

    public virtual bool IsLastPage { get; set; }

    public virtual bool IsFirstPage => false;

    public ICommand NextCommand { get; }

    public ICommand PreviousCommand { get; }

    public ICommand CancelCommand { get; }

    public ICommand ShowInfoCommand { get; }

    public virtual IViewProvider ViewProvider
    {
        get => m_viewProvider;
        set
        {
            SetProperty(ref m_viewProvider, value, nameof(ViewProvider));
        }
    }

    public NewTunnelTargetPrismWizardPageBase(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService)
    {
        m_viewProvider = viewProvider;

        // Both enable predicates return true here; pages override them to gate navigation.
        NextCommand = new RelayCommand(NextPage, IsNextCommandEnabled);
        PreviousCommand = new RelayCommand(PreviousPage, IsPreviousCommandEnabled);
        CancelCommand = new RelayCommand(CancelWizard);
        ShowInfoCommand = new RelayCommand<object>(ShowInfo);
    }

    public virtual void NextPage()
    {
        if (IsLastPage)
        {
            // ContinueWith runs once the send task completes, whether it succeeded or failed, so
            // the menu is shown either way.
            m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Finish).ContinueWith(result =>
            {
                ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]);
            });
        }
        else
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Next);
        }
    }

    public virtual void PreviousPage()
    {
        // IsFirstPage is false in this base, so only a page overriding it turns Previous into a
        // cancel.
        if (IsFirstPage)
        {
            CancelWizard();
        }
        else
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Previous);
            ViewProvider.GoBack();
        }
    }

    public virtual void CancelWizard()
    {
        // The timer starts on the first press and keeps running across repeated presses, so the
        // window counts from the first one: a second press at 16 s forces the exit.
        if (m_connectionTimeOut == null || !m_connectionTimeOut.IsRunning)
        {
            m_connectionTimeOut = Stopwatch.StartNew();
        }

        if (m_connectionTimeOut.Elapsed.TotalSeconds <= 15 && State == ConnectionState.Connected)
        {
            IsTryingToCancel = true;
            ViewProvider.IsCancelling = true;
            m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Cancel);
            return;
        }

        // On a forced exit, Cancel is sent and the timer is reset, so a later
        // wizard starts a fresh 15 s window.
        m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Cancel);
        m_connectionTimeOut.Stop();
        m_connectionTimeOut.Reset();
        IsTryingToCancel = false;
        ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]);
    }

    public virtual bool CanBeCancel(IWizardPageDto pageDto)
    {
        // A server-side cancel marks the attempt even if this page did not start it.
        if (pageDto.IsCancelling)
        {
            IsTryingToCancel = true;
        }

        // Completion is the first DTO without IsCancelling after an attempt: a DTO with true
        // returns false, and the next DTO with false goes to the menu and returns true.
        if (IsTryingToCancel && !pageDto.IsCancelling)
        {
            m_connectionTimeOut?.Stop();
            m_connectionTimeOut?.Reset();
            ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]);
            IsTryingToCancel = false;
            return true;
        }

        return false;
    }

    public virtual bool IsNextCommandEnabled() => true;

    public virtual bool IsPreviousCommandEnabled() => true;

    private void ShowInfo(object? param)
    {
        string? text = param as string;
        // Non-string parameters are ignored; the dialog uses the failure title and an OK button.
        if (text != null)
        {
            DependencyRegistry.Services.GetService<IDialogService>()!.ShowMessageAsync(
                LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"), text,
                LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"));
        }
    }
}
