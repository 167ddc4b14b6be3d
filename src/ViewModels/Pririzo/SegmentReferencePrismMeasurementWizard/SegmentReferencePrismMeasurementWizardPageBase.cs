/*
 * Shared base for the pages of the segment reference prism measurement wizard. Next, Previous and
 * Cancel send the matching command over the web socket and navigate. Finishing on the last page
 * and a completed cancel both go back to the TBM management menu page. Cancelling is a handshake:
 * CancelWizard sends Cancel and waits, and CanBeCancel leaves the wizard once a page DTO stops
 * reporting IsCancelling. A repeated cancel after 15 seconds, or any cancel while disconnected,
 * leaves at once.
 */
using System.Diagnostics;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.SegmentReferencePrismMeasurementWizard;

public class SegmentReferencePrismMeasurementWizardPageBase : ConnectedObservableObject, IWizardPage
{
    private IViewProvider? m_viewProvider;
    private bool           m_isWaitingData;
    /// <summary>
    /// This is null until the first cancel; it measures how long a cancel has been pending.
    /// </summary>
    private Stopwatch?     m_connectionTimeOut;

    public bool IsWaitingData
    {
        get => m_isWaitingData;
        set => SetProperty(ref m_isWaitingData, value);
    }

    public virtual bool IsLastPage => false;

    public virtual bool IsFirstPage => false;

    public ICommand NextCommand { get; }

    public ICommand PreviousCommand { get; }

    public ICommand CancelCommand { get; }

    public virtual IViewProvider? ViewProvider
    {
        get => m_viewProvider;
        set => SetProperty(ref m_viewProvider, value);
    }

    public ICommand ShowInfoCommand { get; }

    public SegmentReferencePrismMeasurementWizardPageBase(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService)
    {
        m_viewProvider = viewProvider;
        NextCommand    = new RelayCommand(NextPage, IsNextCommandEnabled);
        PreviousCommand = new RelayCommand(PreviousPage, IsPreviousCommandEnabled);
        CancelCommand = new RelayCommand(CancelWizard);
        ShowInfoCommand = new RelayCommand<object>(ShowInfo);
    }

    public virtual void NextPage()
    {
        if (IsLastPage)
        {
            // The continuation has no options, so the navigation runs when the send finishes,
            // whether it succeeded or faulted.
            m_webSocketService.SendCommand(RemoteCommandPaths.SegmentReferencePrismMeasurement.Finish)
                              .ContinueWith(result =>
                                            {
                                                ViewProvider?.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]);
                                            });
        }
        else
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.SegmentReferencePrismMeasurement.Next);
        }
    }

    public virtual void PreviousPage()
    {
        if (IsFirstPage)
        {
            CancelWizard();
        }
        else
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.SegmentReferencePrismMeasurement.Previous);
            // Navigates back right away, without awaiting the Previous send.
            ViewProvider?.GoBack();
        }
    }

    public virtual void CancelWizard()
    {
        // The stopwatch starts on the first attempt and keeps running across repeats. Example: a
        // cancel at 0 s while connected waits for the server; a second cancel at 20 s leaves
        // immediately.
        if (m_connectionTimeOut == null || !m_connectionTimeOut.IsRunning)
        {
            m_connectionTimeOut = Stopwatch.StartNew();
        }

        if ((m_connectionTimeOut.Elapsed.TotalSeconds > 15) || State != ConnectionState.Connected)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.SegmentReferencePrismMeasurement.Cancel);
            m_connectionTimeOut.Stop();
            m_connectionTimeOut.Reset();
            IsTryingToCancel = false;
            ViewProvider?.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]);
        }
        else
        {
            IsTryingToCancel = true;
            if (ViewProvider != null)
            {
                ViewProvider.IsCancelling = true;
            }

            m_webSocketService.SendCommand(RemoteCommandPaths.SegmentReferencePrismMeasurement.Cancel);
        }
    }

    public virtual bool CanBeCancel(IWizardPageDto pageDto)
    {
        // When the server reports cancelling, the page is marked as cancelling even if it did not
        // start the cancel.
        if (pageDto.IsCancelling)
        {
            IsTryingToCancel = true;
        }

        // The first DTO without IsCancelling after a cancel attempt stops the timer and leaves the
        // wizard; this is the only case that returns true.
        if (IsTryingToCancel && !pageDto.IsCancelling)
        {
            m_connectionTimeOut?.Stop();
            m_connectionTimeOut?.Reset();
            ViewProvider?.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]);
            IsTryingToCancel = false;
            return true;
        }

        return false;
    }

    public virtual bool IsNextCommandEnabled()
    {
        return true;
    }

    public virtual bool IsPreviousCommandEnabled()
    {
        return true;
    }

    private void ShowInfo(object? param)
    {
        // Non-string parameters are ignored; the dialog uses the failure title and is not awaited.
        if (param is string message)
        {
            DependencyRegistry.Services.GetService<IDialogService>()?.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"), message,
                LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"));
        }
    }
}
