/*
 * Holds the navigation and cancel logic shared by the orientation wizard pages. Next and Previous
 * send the matching server command; the subclasses move the view forward and the base moves it
 * back. On the last page Next becomes Finish. Cancelling is a handshake: CancelWizard sends Cancel
 * and marks the attempt, and the pages' Handle methods pass their state replies to CanBeCancel,
 * which leaves for the management menu once the server no longer reports cancelling.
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

namespace CyveLia.ViewModels.Pririzo.OrientationWizard
{
    /// <summary>
    /// Shared navigation and cancel handling for the orientation wizard pages; Next and Previous
    /// availability comes from the overridable checks.
    /// </summary>
    public class OrientationWizardPageBase : ConnectedObservableObject, IWizardPage
    {
        private IViewProvider m_viewProvider;
        /// <summary>
        /// Measures how long a cancel has gone unconfirmed; CanBeCancel resets it once the server
        /// confirms.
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

        public OrientationWizardPageBase(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService)
        {
            m_viewProvider = viewProvider;
            // Can-execute comes from the virtual checks, which the pages refresh with
            // NotifyCanExecuteChanged after each state reply.
            NextCommand = new RelayCommand(NextPage, IsNextCommandEnabled);
            PreviousCommand = new RelayCommand(PreviousPage, IsPreviousCommandEnabled);
            CancelCommand = new RelayCommand(CancelWizard);
            ShowInfoCommand = new RelayCommand<object>(ShowInfo);
        }

        public virtual void NextPage()
        {
            if (IsLastPage)
            {
                // Navigation waits for the Finish send to complete in any outcome, since
                // ContinueWith runs after success, failure or cancellation alike.
                m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Finish).ContinueWith(_ =>
                {
                    ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]);
                });
            }
            else
            {
                // Only the command is sent here; the subclass overrides change the view after
                // calling this.
                m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Next);
            }
        }

        public virtual void PreviousPage()
        {
            if (IsFirstPage)
            {
                // On the first page Previous means leaving the wizard, so it goes through the
                // cancel handshake.
                CancelWizard();
                return;
            }

            m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Previous);
            // The view goes back at once, without waiting for the server's reply.
            ViewProvider.GoBack();
        }

        /// <summary>
        /// The first call sends Cancel and waits for the server to confirm it through CanBeCancel.
        /// A later call after more than 15 s, or any call while disconnected, leaves at once.
        /// </summary>
        public virtual void CancelWizard()
        {
            if (m_connectionTimeOut == null || !m_connectionTimeOut.IsRunning)
            {
                m_connectionTimeOut = Stopwatch.StartNew();
            }

            // A first call while connected starts the stopwatch near 0 s and takes the else
            // branch. A repeat at 10 s sends Cancel again. A call at 16 s sends Cancel, stops and
            // zeroes the stopwatch, and leaves for the menu.
            if (m_connectionTimeOut.Elapsed.TotalSeconds > 15 || State != ConnectionState.Connected)
            {
                m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Cancel);
                m_connectionTimeOut.Stop();
                m_connectionTimeOut.Reset();
                IsTryingToCancel = false;
                ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]);
            }
            else
            {
                IsTryingToCancel = true;
                ViewProvider.IsCancelling = true;
                m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Cancel);
            }
        }

        public virtual bool CanBeCancel(IWizardPageDto pageDto)
        {
            // A reply that is already cancelling marks the attempt even when the cancel did not
            // start on this screen.
            if (pageDto.IsCancelling)
            {
                IsTryingToCancel = true;
            }

            // Once marked, the first reply without IsCancelling counts as confirmation; returning
            // true tells the caller to stop processing that reply.
            if (IsTryingToCancel && !pageDto.IsCancelling)
            {
                m_connectionTimeOut?.Reset();
                ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]);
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

        private void ShowInfo(object param)
        {
            // Parameters other than strings are ignored.
            if (param is string message)
            {
                DependencyRegistry.Services.GetService<IDialogService>().ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"), message, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), null);
            }
        }
    }
}
