/*
 * Shared navigation for the direction-control wizard pages: Next, Previous, Cancel and Info
 * commands, with enablement coming from virtual checks that the pages override. Next and Previous
 * send the matching server command. Cancelling is a handshake: CancelWizard sends Cancel and
 * waits. CanBeCancel, called by the pages on each incoming state, returns to the management menu
 * once the server stops reporting IsCancelling. A stopwatch bounds that wait, so a repeated cancel
 * after 15 seconds, or any cancel while disconnected, returns to the menu at once.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.DirectionControlWizard
{
    public class DirectionControlWizardPageBase : ConnectedObservableObject, IWizardPage
    {
        private IViewProvider m_viewProvider;
        /// <summary>
        /// Started by the first cancel attempt, and stopped and reset when a cancel completes,
        /// whether forced in CancelWizard or confirmed in CanBeCancel.
        /// </summary>
        private System.Diagnostics.Stopwatch m_connectionTimeOut;
        private bool m_isWaitingData;
            
        public bool IsWaitingData
        {
            get => m_isWaitingData;
            set => SetProperty(ref m_isWaitingData, value);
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
            set => SetProperty(ref m_viewProvider, value);
        }

        public DirectionControlWizardPageBase(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService)
        {
            m_viewProvider = viewProvider;
            // The CanExecute checks are virtual, so page overrides decide; pages call
            // NotifyCanExecuteChanged after new state arrives so the buttons update.
            NextCommand = new RelayCommand(NextPage, IsNextCommandEnabled);
            PreviousCommand = new RelayCommand(PreviousPage, IsPreviousCommandEnabled);
            CancelCommand = new RelayCommand(CancelWizard);
            ShowInfoCommand = new RelayCommand<object>(ShowInfo);
        }

        public virtual void NextPage()
        {
            if (IsLastPage)
            {
                // The continuation runs however the Finish send ends, so the view returns to the
                // menu even if that task faulted.
                m_webSocketService.SendCommand(RemoteCommandPaths.DirectionControl.Finish)
                    .ContinueWith(result => { ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]); });
                return;
            }

            // Only the server is told here; a page subclass does its own navigation, as the first
            // page does.
            m_webSocketService.SendCommand(RemoteCommandPaths.DirectionControl.Next);
        }

        public virtual void PreviousPage()
        {
            if (IsFirstPage)
            {
                // The first page has nothing before it, so Previous cancels the wizard.
                CancelWizard();
                return;
            }

            // The view goes back at once, without waiting for a server reply.
            m_webSocketService.SendCommand(RemoteCommandPaths.DirectionControl.Previous);
            ViewProvider.GoBack();
        }

        public virtual void CancelWizard()
        {
            // A stopwatch that is not running means no cancel is pending, so this attempt opens
            // the 15-second window and later attempts reuse it.
            if(m_connectionTimeOut == null || !m_connectionTimeOut.IsRunning)
                m_connectionTimeOut = System.Diagnostics.Stopwatch.StartNew();

            // Worked case: a press at 0 s while connected only sends Cancel and waits. A second
            // press at 20 s falls through, sends Cancel again and returns to the menu at once.
            // When disconnected, even the first press falls through.
            if (m_connectionTimeOut.Elapsed.TotalSeconds <= 15 && State == ConnectionState.Connected)
            {
                IsTryingToCancel = true;
                ViewProvider.IsCancelling = true;
                //Waiting for server confirmation to cancel
                m_webSocketService.SendCommand(RemoteCommandPaths.DirectionControl.Cancel);

                return;
            }

            m_webSocketService.SendCommand(RemoteCommandPaths.DirectionControl.Cancel);
            
            m_connectionTimeOut.Stop();
            m_connectionTimeOut.Reset();
            IsTryingToCancel = false;
            ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]);
        }

        public virtual bool CanBeCancel(IWizardPageDto pageDto)
        {
            // A DTO with IsCancelling also marks a cancel as pending, so a cancel started by the
            // server ends the same way as one started here.
            if (pageDto.IsCancelling)
                IsTryingToCancel = true;

            // Completion is the first state after a pending cancel whose IsCancelling is false;
            // callers stop processing that state when true is returned.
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
            // Only a string parameter opens a dialog; any other value is ignored.
            if (param is string text)
                DependencyRegistry.Services.GetService<IDialogService>().ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"), 
                    text, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), null);
        }
    }
}
