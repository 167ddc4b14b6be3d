using System.Diagnostics;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.NewSegmentReferencePrismWizard
{
    /// <summary>
    /// Shared navigation for the wizard steps. The client sends Next, Previous, Cancel and Finish,
    /// and cancel completion is detected from the page DTOs the server sends back.
    /// </summary>
    public class NewSegmentReferencePrismWizardPageBase : ConnectedObservableObject, IWizardPage
    {
        #region Fields
        private IViewProvider m_viewProvider;
        private Stopwatch m_connectionTimeOut;
        private bool m_isWaitingData;
        #endregion

        #region Properties
        public bool IsWaitingData
        {
            get => m_isWaitingData;
            set => SetProperty(ref m_isWaitingData, value);
        }

        public virtual bool IsLastPage { get; set; }
        public virtual bool IsFirstPage => false;

        /// <summary>
        /// Passage à l'étape suivante
        /// </summary>
        public ICommand NextCommand { get; }
        /// <summary>
        /// Retour à l'étape précédente
        /// </summary>
        public ICommand PreviousCommand { get; }
        /// <summary>
        /// Annulation du wizard
        /// </summary>
        public ICommand CancelCommand { get; }
        /// <summary>
        /// Affichage d'une information
        /// </summary>
        public ICommand ShowInfoCommand { get; }

        public virtual IViewProvider ViewProvider
        {
            get => m_viewProvider;
            set => SetProperty(ref m_viewProvider, value);
        }
        #endregion

        #region Constructors
        public NewSegmentReferencePrismWizardPageBase(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService)
        {
            m_viewProvider = viewProvider;

            NextCommand = new RelayCommand(NextPage, IsNextCommandEnabled);
            PreviousCommand = new RelayCommand(PreviousPage, IsPreviousCommandEnabled);
            CancelCommand = new RelayCommand(CancelWizard);
            ShowInfoCommand = new RelayCommand<object>(ShowInfo);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Appelé sur clic Next Button
        /// </summary>
        public virtual void NextPage()
        {
            // Page de confirmation dernière page continue step, dis que c'est fini
            //! On passe par notre propre bouton FINISH car on a des informations en plus à lui fournir. 
            if (this.IsLastPage)
            {
                // On the last page, Finish replaces Next. The continuation runs once the send task
                // ends, even if it faulted, and uses the current TaskScheduler rather than the UI
                // context.
                m_webSocketService.SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Finish).ContinueWith(result =>
                {
                    ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]);
                });
                
                return;
            }

            // Only the command is sent here. Any view change is left to overrides or to the
            // server's answer.
            m_webSocketService.SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Next);
        }

        /// <summary>
        /// Appelé sur clic previous button
        /// </summary>
        public virtual void PreviousPage()
        {
            // There is no earlier step, so Back on the first page acts as Cancel.
            if (IsFirstPage)
            {
                CancelWizard();
                return;
            }

            // The view goes back right away, without waiting for the server.
            m_webSocketService.SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Previous);
            ViewProvider.GoBack();
        }

        /// <summary>
        /// Annule le wizard
        /// </summary>
        public virtual void CancelWizard()
        {
            // The stopwatch starts at the first cancel attempt and keeps running across repeated
            // presses. For example, a press at 0 s sends Cancel and waits, while a press at 16 s
            // exits immediately.
            if (m_connectionTimeOut == null || !m_connectionTimeOut.IsRunning)
                m_connectionTimeOut = Stopwatch.StartNew();

            // Si timeout dépassé ou pas de serveur connecté, on quitte le wizard
            if (m_connectionTimeOut.Elapsed.TotalSeconds > 15 || State != Models.ConnectionState.Connected)
            {
                m_webSocketService.SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Cancel);
                // Stop and Reset so that the next cancel starts a fresh 15 s window.
                m_connectionTimeOut.Stop();
                m_connectionTimeOut.Reset();
                IsTryingToCancel = false;
                ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]);
                return;
            }

            // Makes CanBeCancel leave the wizard on the first page DTO that no longer reports
            // IsCancelling.
            IsTryingToCancel = true;
            ViewProvider.IsCancelling = true;

            // Sinon on calle le cancel
            m_webSocketService.SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Cancel);
        }

        /// <summary>
        /// Vérifie si on peut cancel
        /// </summary>
        /// <param name="pageDto">Le dto de page pour lequel on vérifie si on est en train d'annuler dessus</param>
        /// <returns>Retourne true si on peut cancel false sinon</returns>
        public virtual bool CanBeCancel(IWizardPageDto pageDto)
        {
            // pageDto is dereferenced and must not be null. A DTO with IsCancelling set arms the
            // flag even if this client never pressed Cancel.
            if (pageDto.IsCancelling)
                IsTryingToCancel = true;

            // True means the cancel has finished and navigation already happened, so the caller
            // must stop processing this DTO.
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
        #endregion

        #region Private methods
        private void ShowInfo(object param)
        {
            // Non-string parameters are ignored. The string is shown as the message body as it is,
            // without a language lookup.
            if (param is string message)
                DependencyRegistry.Services.GetService<IDialogService>().ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"), message, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"));
        }
        #endregion
    }
}
