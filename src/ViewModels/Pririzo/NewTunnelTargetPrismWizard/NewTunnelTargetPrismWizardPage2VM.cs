/*
 * Backs the last page of the new tunnel target prism wizard, where two flags choose whether a back
 * sight prism and a tunnel target prism are created. Each flag's setter sends its Set command over
 * the web socket unless m_isRemoteSet is on. Entering or returning to the page sends GetState, and
 * Handle turns the answering broadcast into the DTO and copies both flags from it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using Pririzo.Web.WebSockets;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.NewTunnelTargetPrismWizard
{
    public class NewTunnelTargetPrismWizardPage2VM : NewTunnelTargetPrismWizardPageBase
    {
        private bool m_isCreateBackSightPrism;
        private bool m_isCreateTunnelTargetPrism;
        private INewTunnelTargetPrismWizardPage2Dto m_newTunnelTargetPrismWizardPage2Dto;

        public NewTunnelTargetPrismWizardPage2VM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService, viewProvider)
        {
        }

        public override bool IsLastPage { get => true; }

        public INewTunnelTargetPrismWizardPage2Dto NewTunnelTargetPrismWizardPage2Dto
        {
            get => m_newTunnelTargetPrismWizardPage2Dto;
            set
            {
                m_newTunnelTargetPrismWizardPage2Dto = value;
                OnPropertyChanged(nameof(NewTunnelTargetPrismWizardPage2Dto)); 
            }
        }

        public bool IsCreateBackSightPrism
        {
            get => m_isCreateBackSightPrism;
            set
            {
                // Sends only on a real change made outside Handle; values copied from the server
                // are not sent back.
                if (SetProperty(ref m_isCreateBackSightPrism, value) && !m_isRemoteSet)
                {
                    CreateBackSightPrism(m_isCreateBackSightPrism);
                }
            }
        }

        public bool IsCreateTunnelTargetPrism
        {
            get => m_isCreateTunnelTargetPrism;
            set
            {
                if (SetProperty(ref m_isCreateTunnelTargetPrism, value) && !m_isRemoteSet)
                {
                    CreateTunnelTargetPrism(m_isCreateTunnelTargetPrism);
                }
            }
        }


        public override async void InitializeViewModel(object param)
        {
            IsWaitingData = true;
            base.InitializeViewModel(param);

            await GetPageState();
        }

        public override async void InitializeOnGoBackViewModel()
        {
            IsWaitingData = true;
            // Here the base handling runs before the state request is sent.
            base.InitializeOnGoBackViewModel();
            await GetPageState();
        }

        /// <summary>
        /// Going back cleans up only when the latest DTO enables Previous; with no DTO yet it is
        /// false.
        /// </summary>
        public override bool CleanUpOnGoBack() => IsPreviousCommandEnabled();

        public override bool IsNextCommandEnabled() => m_newTunnelTargetPrismWizardPage2Dto != null && m_newTunnelTargetPrismWizardPage2Dto.NextCommandEnabled;

        public override bool IsPreviousCommandEnabled() => m_newTunnelTargetPrismWizardPage2Dto != null && m_newTunnelTargetPrismWizardPage2Dto.PreviousCommandEnabled;

        public override void HandleBroadcastStream(ServerBroadcast message)
        {
            // Only the view model bound to the current view reacts, so replies meant for another
            // page are ignored.
            if (ViewProvider.CurrentView?.BindingContext != this)
            {
                return;
            }

            if (message.Context.Equals(RemoteCommandPaths.NewTunnelTargetPrism.Page2.GetState, StringComparison.OrdinalIgnoreCase) &&
                message.MessageType == MessageType.Object)
            {
                Handle(message.Payload);
            }
        }

        private async Task GetPageState()
        {
            await m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Page2.GetState);
        }

        private void Handle(object messagePayload)
        {
            try
            {
                // A non-JObject payload, or one that does not fit the DTO, is reported through
                // ShowErrorMessage and the stored DTO stays as it was.
                JObject container = (JObject)messagePayload;

                m_newTunnelTargetPrismWizardPage2Dto = container.ToObject<NewTunnelTargetPrismWizardPage2Dto>();
            }
            catch (Exception e)
            {
                ShowErrorMessage(e);
                return;
            }

            if (NewTunnelTargetPrismWizardPage2Dto == null)
            {
                return;
            }

            // When CanBeCancel reports true nothing is copied, although the new DTO is already
            // stored and drives IsNextCommandEnabled.
            if (CanBeCancel(NewTunnelTargetPrismWizardPage2Dto))
            {
                return;
            }

            m_isRemoteSet = true;

            ViewProvider.CurrentViewDto = m_newTunnelTargetPrismWizardPage2Dto;

            // A missing value counts as false, so a null IsCreateBackSightPrism unticks the box.
            IsCreateBackSightPrism = NewTunnelTargetPrismWizardPage2Dto.IsCreateBackSightPrism?.Value == true;
            IsCreateTunnelTargetPrism = NewTunnelTargetPrismWizardPage2Dto.IsCreateTunnelTargetPrism?.Value == true;

            // Raised after both flags are copied, so bindings to the DTO read the new object.
            OnPropertyChanged(nameof(NewTunnelTargetPrismWizardPage2Dto));

            if (NextCommand is CommunityToolkit.Mvvm.Input.RelayCommand nextCommand)
            {
                nextCommand.NotifyCanExecuteChanged();
            }

            if (PreviousCommand is CommunityToolkit.Mvvm.Input.RelayCommand previousCommand)
            {
                previousCommand.NotifyCanExecuteChanged();
            }

            // Cleared after the command notifications; the setters above ran with it on, so
            // nothing was sent back.
            m_isRemoteSet = false;

            // Waiting ends when either Next or Previous is enabled; otherwise it stays on until a
            // later state message.
            if (NewTunnelTargetPrismWizardPage2Dto.NextCommandEnabled || NewTunnelTargetPrismWizardPage2Dto.PreviousCommandEnabled)
            {
                IsWaitingData = false;
            }
        }

        /// <summary>
        /// Not awaited, so the setter returns without waiting for the send; CreateTunnelTargetPrism
        /// does the same.
        /// </summary>
        private void CreateBackSightPrism(bool isCreateBackSightPrism)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Page2.SetCreateBackSightPrism, isCreateBackSightPrism);
        }

        private void CreateTunnelTargetPrism(bool isCreateTunnelTargetPrism)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Page2.SetCreateTunnelTargetPrism, isCreateTunnelTargetPrism);
        }
    }
}
