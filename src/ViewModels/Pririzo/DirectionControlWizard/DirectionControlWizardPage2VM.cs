/*
 * Drives the last direction-control wizard page, which lists measurement results per prism. On
 * entry and on returning, it marks the page as waiting and requests state. Each Page2 GetState
 * broadcast, taken only while this page is current, refills PrismList and re-evaluates Next and
 * Previous. The page stays waiting until the server enables one of those commands. Because this is
 * the last page, Next sends Finish through the base class and returns to the management menu.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.ViewModels.Pririzo.OrientationWizard;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.DirectionControlWizard
{
    public class DirectionControlWizardPage2VM : DirectionControlWizardPageBase
    {
        private IDirectionControlWizardPage2Dto m_directionControlWizardPage2Dto;
        private ObservableList<PrismMeasurementListItemDto> m_prismList;

        public override bool IsLastPage => true;

        /// <summary>
        /// Filled from the incoming state only while it is still blank, so the first non-blank
        /// value received is kept from then on.
        /// </summary>
        public string NfDeviation { get; set; }

        /// <summary>
        /// For example, if the Hz label resolved to "dHz" and NfDeviation were "(u)", the header
        /// would read "dHz (u)"; while NfDeviation is null the header ends in a space.
        /// </summary>
        public string QCorrectionHeader => $"{LanguageHelper.GetStringFromKey("Common.Residuals.Short.Hz")} {NfDeviation}";

        public string HCorrectionHeader => $"{LanguageHelper.GetStringFromKey("Common.Residuals.Short.E")} {NfDeviation}";

        public string SCorrectionHeader => $"{LanguageHelper.GetStringFromKey("Common.Residuals.Short.D")} {NfDeviation}";
        
        public IDirectionControlWizardPage2Dto DirectionControlWizardPage2Dto
        {
            get => m_directionControlWizardPage2Dto;
            set
            {
                m_directionControlWizardPage2Dto = value;
                OnPropertyChanged(nameof(DirectionControlWizardPage2Dto));
                OnPropertyChanged(nameof(PrismList));
            } 
        }

        public ObservableList<PrismMeasurementListItemDto> PrismList
        {
            get => m_prismList;
            set
            {
                m_prismList = value;
                OnPropertyChanged(nameof(PrismList));
            }
        }

        public DirectionControlWizardPage2VM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService, viewProvider)
        {
            m_prismList = new ObservableList<PrismMeasurementListItemDto>();
        }

        public override async void InitializeViewModel(object param)
        {
            // Raised before the request, so the page blocks interaction until Handle sees an
            // enabled command.
            IsWaitingData = true;
            base.InitializeViewModel(param);
            await GetPageState();
        }

        public override async void InitializeOnGoBackViewModel()
        {
            IsWaitingData = true;
            base.InitializeOnGoBackViewModel();
            await GetPageState();
        }

        public override bool CleanUpOnGoBack()
        {
            // Going back is allowed only when the server has enabled Previous for the current
            // state.
            return IsPreviousCommandEnabled();
        }

        public override bool IsNextCommandEnabled()
        {
            return m_directionControlWizardPage2Dto is {NextCommandEnabled: true};
        }

        public override bool IsPreviousCommandEnabled()
        {
            return m_directionControlWizardPage2Dto is {PreviousCommandEnabled: true};
        }

        public override void HandleBroadcastStream(ServerBroadcast message)
        {
            //The ViewModel can Receive a Broadcast message even in case that the it is not the current page 
            if (ViewProvider.CurrentView?.BindingContext != this) return;
        
            if (message.Context.Equals(RemoteCommandPaths.DirectionControl.Page2.GetState, StringComparison.OrdinalIgnoreCase)
                && message.MessageType == MessageType.Object)
            {
                Handle(message.Payload);
            }
        }

        private async Task GetPageState()
        {
            await m_webSocketService.SendCommand(RemoteCommandPaths.DirectionControl.Page2.GetState);
        }

        private void Handle(object messagePayload)
        {
            try
            {
                var pageContent = (JObject)messagePayload;
                m_directionControlWizardPage2Dto = pageContent.ToObject<DirectionControlWizardPage2Dto>();
            }
            catch (Exception exception)
            {
                ShowErrorMessage(exception);
                return;
            }
            
            if (DirectionControlWizardPage2Dto == null) return;

            if (CanBeCancel(DirectionControlWizardPage2Dto)) return;

            // The headers are raised only here, when NfDeviation is filled, because it is the only
            // header input this class sets.
            if (string.IsNullOrWhiteSpace(NfDeviation))
            {
                NfDeviation = DirectionControlWizardPage2Dto.NfDeviation;
                RefreshGridHeader();
            }

            // The same list instance is cleared and refilled, so PrismList keeps its reference and
            // no PrismList change is raised.
            m_prismList.Clear();

            DirectionControlWizardPage2Dto.PrismList.ToList().ForEach(y => m_prismList.Add(y));
            OnPropertyChanged(nameof(DirectionControlWizardPage2Dto));
            ViewProvider.CurrentViewDto = m_directionControlWizardPage2Dto;

            (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
            (PreviousCommand as RelayCommand)?.NotifyCanExecuteChanged();

            //Notify that the process is ready so the User can Interact with the page
            if (DirectionControlWizardPage2Dto.NextCommandEnabled || DirectionControlWizardPage2Dto.PreviousCommandEnabled)
                IsWaitingData = false;
        }
        
        private void RefreshGridHeader()
        {
            //Header
            OnPropertyChanged(nameof(QCorrectionHeader));
            OnPropertyChanged(nameof(HCorrectionHeader));
            OnPropertyChanged(nameof(SCorrectionHeader));
        }
    }
}
