/*
 * A base view model for wizard pages whose steps are driven over the web socket service: Next,
 * Previous, Finish and Cancel are sent as remote command paths, and the page returns to the page
 * mapped under TbmManagementMenuKey when finishing or cancelling ends. Cancelling takes two steps.
 * CancelWizard asks the remote side to cancel and starts a 15-second window. CanBeCancel is then
 * fed page DTOs and completes the return once the remote side stops reporting IsCancelling.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics;
using System.Windows.Input;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.ViewModels.Pririzo;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.TunnelTargetPrismMeasurementWizard
{
    public class TunnelTargetPrismMeasurementWizardPageBase : ConnectedObservableObject, IWizardPage
    {
        private IViewProvider m_viewProvider;
        /// <summary>
        /// Measures how long a cancel has been pending. It is created on the first cancel attempt
        /// and stopped and reset when the cancel completes.
        /// </summary>
        private Stopwatch m_connectionTimeOut;
        private bool m_isWaitingData;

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

        public ICommand ShowInfoCommand { get; }

        public virtual IViewProvider ViewProvider
        {
            get => m_viewProvider;
            set => SetProperty(ref m_viewProvider, value);
        }

        public TunnelTargetPrismMeasurementWizardPageBase(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService)
        {
            m_viewProvider = viewProvider;

            // The can-execute delegates are the virtual predicates below, so subclasses can
            // disable the buttons.
            NextCommand = new RelayCommand(NextPage, IsNextCommandEnabled);
            PreviousCommand = new RelayCommand(PreviousPage, IsPreviousCommandEnabled);
            CancelCommand = new RelayCommand(CancelWizard);
            ShowInfoCommand = new RelayCommand<object>(ShowInfo);
        }

        public virtual void NextPage()
        {
            if (IsLastPage)
            {
                // ContinueWith runs the navigation once the send task ends, whether it completed
                // or faulted.
                m_webSocketService.SendCommand(global::Pririzo.Web.WebSockets.RemoteCommandPaths.TunnelTargetPrismMeasurement.Finish)
                    .ContinueWith(result => ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]));
                
                return;
            }

            // Only the command is sent; this method does not change the local page.
            m_webSocketService.SendCommand(global::Pririzo.Web.WebSockets.RemoteCommandPaths.TunnelTargetPrismMeasurement.Next);
        }

        public virtual void PreviousPage()
        {
            if (IsFirstPage)
            {
                CancelWizard();
                return;
            }
            
            m_webSocketService.SendCommand(global::Pririzo.Web.WebSockets.RemoteCommandPaths.TunnelTargetPrismMeasurement.Previous);
            // Local navigation happens right after sending, without awaiting the send task.
            ViewProvider.GoBack();
        }

        public virtual void CancelWizard()
        {
            // The stopwatch keeps running across repeated presses, so the window counts from the
            // first attempt.
            if (m_connectionTimeOut == null || !m_connectionTimeOut.IsRunning)
                m_connectionTimeOut = Stopwatch.StartNew();

            // Example: a press at 0 s while connected only sends Cancel and waits. A press at 20
            // s, or while not connected, takes the else branch and leaves at once.
            if (m_connectionTimeOut.Elapsed.TotalSeconds <= 15 && State == ConnectionState.Connected)
            {
                IsTryingToCancel = true;
                ViewProvider.IsCancelling = true;
                m_webSocketService.SendCommand(global::Pririzo.Web.WebSockets.RemoteCommandPaths.TunnelTargetPrismMeasurement.Cancel);
            }
            else
            {
                // Cancel is still sent, but the page navigates away immediately instead of waiting
                // for confirmation.
                m_webSocketService.SendCommand(global::Pririzo.Web.WebSockets.RemoteCommandPaths.TunnelTargetPrismMeasurement.Cancel);
                m_connectionTimeOut.Stop();
                m_connectionTimeOut.Reset();
                IsTryingToCancel = false;
                ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]);
            }
        }

        public virtual bool CanBeCancel(IWizardPageDto pageDto)
        {
            // A DTO that reports cancelling marks the cancel as in progress, even if it started
            // remotely.
            if (pageDto.IsCancelling)
                IsTryingToCancel = true;

            // Once a cancel was pending and a DTO arrives with IsCancelling false, the cancel
            // counts as finished. Returning true tells the caller the page has already navigated
            // away.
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

        /// <summary>
        /// used to disable the next page navigation button
        /// </summary>
        public virtual bool IsNextCommandEnabled()
        {
            return true;
        }

        /// <summary>
        /// used to disable the previous page navigation button
        /// </summary>
        public virtual bool IsPreviousCommandEnabled()
        {
            return true;
        }
        
        private void ShowInfo(object param)
        {
            // Non-string parameters are ignored. The text is shown under the failure dialog title.
            if (param is string info)
                DependencyRegistry.Services.GetService<IDialogService>()
                    .ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"), info, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), null);
        }
    }
}
