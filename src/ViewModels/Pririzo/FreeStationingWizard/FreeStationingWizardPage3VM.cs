/*
 * Drives the third page of a free stationing wizard, whose state lives on a remote server reached
 * over a web socket. InitializeViewModel sends a GetState request, and the reply comes back as a
 * broadcast that HandleBroadcastStream passes to Handle. Handle turns the JSON payload into the
 * page DTO and copies it into the bindable texts, process state, prism list and station name. User
 * edits go the other way: toggling a prism's IsSelected or changing the station name sends a
 * command to the server. The m_isRemoteSet flag keeps values written from a server reply from
 * being sent back again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Resources;
using CyveLia.Service;
using CyveLia.ViewModels.Service;
using CyveLia.ViewModels.Pririzo.FreeStationingWizard.Dtos;
using CyveLia.ViewModels.Pririzo.OrientationWizard;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard
{
    public class FreeStationingWizardPage3VM : FreeStationingWizardPageBase
    {
        public static readonly string YDeviationHeaderKey = "CyveLia.Core.Modules.Navigation.Assistants.FreeStationing.Page3.Deviation.Short.Y";
        public static readonly string XDeviationHeaderKey = "CyveLia.Core.Modules.Navigation.Assistants.FreeStationing.Page3.Deviation.Short.X";
        public static readonly string ZDeviationHeaderKey = "CyveLia.Core.Modules.Navigation.Assistants.FreeStationing.Page3.Deviation.Short.Z";

        /// <summary>
        /// A further page exists only in FreeStationingAndNewBacksightPrism mode, and NextPage then
        /// switches to page 4.
        /// </summary>
        public override bool IsLastPage => m_wizardMode != FreeStationingWizardMode.FreeStationingAndNewBacksightPrism;

        private IFreeStationingWizardPage3Dto m_freeStationingWizardPage3Dto;
        private ObservableCollectionExt<PrismMeasurementListItemDto> m_prismList;

        private bool m_showMeasurementView;

        private string m_nfDeviation;

        private string m_newStationName;

        /// <summary>
        /// All three deviation headers end with this value, so a change notifies each of them.
        /// SetProperty returns false for an unchanged value, and then no header notification is
        /// raised.
        /// </summary>
        public string NfDeviation
        {
            get { return m_nfDeviation; }
            set
            {
                if (SetProperty(ref m_nfDeviation, value))
                {
                    OnPropertyChanged(nameof(DeviationXHeader));
                    OnPropertyChanged(nameof(DeviationYHeader));
                    OnPropertyChanged(nameof(DeviationZHeader));
                }
            }
        }

        /// <summary>
        /// With localized text "A" and NfDeviation "B" the header is "A B". A null NfDeviation
        /// concatenates as empty, leaving "A " with a trailing space.
        /// </summary>
        public string DeviationYHeader => LanguageHelper.GetStringFromKey(YDeviationHeaderKey) + " " + NfDeviation;
        public string DeviationXHeader => LanguageHelper.GetStringFromKey(XDeviationHeaderKey) + " " + NfDeviation;
        public string DeviationZHeader => LanguageHelper.GetStringFromKey(ZDeviationHeaderKey) + " " + NfDeviation;

        /// <summary>
        /// The setter raises a change notification on every assignment, even when the same instance
        /// is set again.
        /// </summary>
        public IFreeStationingWizardPage3Dto FreeStationingWizardPage3Dto
        {
            get => m_freeStationingWizardPage3Dto;
            set
            {
                m_freeStationingWizardPage3Dto = value;
                OnPropertyChanged(nameof(FreeStationingWizardPage3Dto));
            }
        }

        public bool ShowMeasurementView
        {
            get => m_showMeasurementView;
            set => SetProperty(ref m_showMeasurementView, value);
        }

        public ObservableCollectionExt<PrismMeasurementListItemDto> PrismList
        {
            get => m_prismList;
            set
            {
                m_prismList = value;
                OnPropertyChanged(nameof(PrismList));
            }
        }

        /// <summary>
        /// Depends on m_wizardMeasurementMode, which this class reads but never sets.
        /// </summary>
        public bool CanChangeStationName => m_wizardMeasurementMode == MeasurementMode.NewStation;

        /// <summary>
        /// A new name goes to the server only when it differs from the current one and was not
        /// written by Handle, which raises m_isRemoteSet around its own assignment.
        /// </summary>
        public string NewStationName
        {
            get => m_newStationName;
            set
            {
                if(SetProperty(ref m_newStationName, value) && !m_isRemoteSet)
                    SendNewStationName(m_newStationName);
            }
        }

        private string m_processStateText;
        public string ProcessStateText
        {
            get => m_processStateText;
            set => SetProperty(ref m_processStateText, value);
        }

        private int m_processState;
        public int ProcessState
        {
            get => m_processState;
            set => SetProperty(ref m_processState, value);
        }

        private string m_freeStationingFailureInfoText;
        public string FreeStationingFailureInfoText
        {
            get => m_freeStationingFailureInfoText;
            set => SetProperty(ref m_freeStationingFailureInfoText, value);
        }

        private bool m_isFreeStationingFailureInfoVisible;
        public bool IsFreeStationingFailureInfoVisible
        {
            get => m_isFreeStationingFailureInfoVisible;
            set => SetProperty(ref m_isFreeStationingFailureInfoVisible, value);
        }

        public ICommand RetryCommand { get; set; }

        /// <summary>
        /// Computed on each read rather than stored, so Handle raises its notification after every
        /// state update. The button shows only when no measurement is running and the orientation
        /// state equals 2.
        /// </summary>
        public bool IsRetryButtonVisible => FreeStationingWizardPage3Dto is not null &&
                                           !FreeStationingWizardPage3Dto.IsMeasurementRunning
                                           && FreeStationingWizardPage3Dto.OrientationState == 2;

        /// <summary>
        /// Starts in the waiting state with an empty prism list, so Handle can clear and refill the
        /// list without a null check.
        /// </summary>
        public FreeStationingWizardPage3VM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService, viewProvider)
        {
            IsWaitingData = true;
            ShowMeasurementView = true;
            PrismList = new ObservableCollectionExt<PrismMeasurementListItemDto>();

            RetryCommand = new RelayCommand(RetryFailedMeasurements);
        }

        /// <summary>
        /// The server performs the retry, and the resulting state reaches this page through a later
        /// broadcast.
        /// </summary>
        private async void RetryFailedMeasurements() 
            => await m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page3.RetryFailedMeasurements);

        /// <summary>
        /// Only sends the request. The answer arrives later as a broadcast with the GetState
        /// context.
        /// </summary>
        private async Task GetPageState()
        {
            await m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page3.GetState);
        }

        /// <summary>
        /// Resets the waiting flags before base initialization and before asking the server for
        /// fresh state.
        /// </summary>
        public override async void InitializeViewModel(object param)
        {
            IsWaitingData = true;
            ShowMeasurementView = true;
            base.InitializeViewModel(param);
            await GetPageState();
        }

        /// <summary>
        /// Cleanup on going back follows the server-provided PreviousCommandEnabled flag.
        /// </summary>
        public override bool CleanUpOnGoBack() => IsPreviousCommandEnabled();

        /// <summary>
        /// While no DTO has arrived, Next stays disabled.
        /// </summary>
        public override bool IsNextCommandEnabled()
        {
            return m_freeStationingWizardPage3Dto != null
                   && m_freeStationingWizardPage3Dto.NextCommandEnabled;
        }

        /// <summary>
        /// The base step runs first. Page 4 is opened only in the backsight prism mode.
        /// </summary>
        public override void NextPage()
        {
            base.NextPage();
            if (m_wizardMode == FreeStationingWizardMode.FreeStationingAndNewBacksightPrism)
                ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.FreeStationingWizardPage4Key]);
        }

        public override bool IsPreviousCommandEnabled()
        {
            return m_freeStationingWizardPage3Dto != null
                   && m_freeStationingWizardPage3Dto.PreviousCommandEnabled;
        }

        /// <summary>
        /// Notifies the server, then returns to page 1 at once without waiting for a reply.
        /// </summary>
        public override void PreviousPage()
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Previous);
            ViewProvider.GoBackTo(ViewModelLocator.FreeStationingWizardPage1Key);
        }

        public override void HandleBroadcastStream(ServerBroadcast message)
        {
            // Broadcasts are ignored, base handler included, while another view is shown. This
            // keeps a page in the background from overwriting ViewProvider.CurrentViewDto.
            if (ViewProvider.CurrentView?.BindingContext != this) return;

            // State replies must carry an object payload. GoBackToPage messages must carry a
            // string page key.
            if (message.Context.Equals(RemoteCommandPaths.FreeStationing.Page3.GetState,
                    StringComparison.OrdinalIgnoreCase)
                && message.MessageType == MessageType.Object)
            {
                Handle(message.Payload);
            }
            else if (message.Context.Equals(RemoteCommandPaths.FreeStationing.GoBackToPage,
                         StringComparison.OrdinalIgnoreCase)
                     && message.MessageType == MessageType.BasicString)
            {
                if (message.Payload is string pageKey)
                    ViewProvider.GoBackTo(pageKey);
            }

            // Reached by every message this page accepts, including the two handled above.
            base.HandleBroadcastStream(message);
        }
        private void Handle(object messagePayload)
        {
            try
            {
                // A payload that is not a JObject, or that fails to convert, shows an error and
                // leaves the previous DTO and UI untouched.
                FreeStationingWizardPage3Dto = ((JObject)messagePayload).ToObject<FreeStationingWizardPage3Dto>();
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex);
                return;
            }

            if (FreeStationingWizardPage3Dto is null) return;

            // When CanBeCancel returns true for this state, none of the fields below are updated.
            if (CanBeCancel(FreeStationingWizardPage3Dto))
            {
                return;
            }

            FreeStationingFailureInfoText = FreeStationingWizardPage3Dto.FreeStationingFailureInfoText;
            IsFreeStationingFailureInfoVisible = FreeStationingWizardPage3Dto.IsFreeStationingFailureInfoVisible;

            IsWaitingData = FreeStationingWizardPage3Dto.IsMeasurementRunning;
            // The measurement view shows only while a measurement runs and has not reached
            // COMPLETED. Otherwise the orientation text and state are displayed instead.
            ShowMeasurementView = FreeStationingWizardPage3Dto.IsMeasurementRunning
                                  && FreeStationingWizardPage3Dto.MeasurementState != OrientationState.COMPLETED;

            if (ShowMeasurementView)
            {
                ProcessStateText = FreeStationingWizardPage3Dto.MeasurementStateText;
                ProcessState = FreeStationingWizardPage3Dto.MeasurementState;
            }
            else
            {
                ProcessStateText = FreeStationingWizardPage3Dto.OrientationText;
                ProcessState = FreeStationingWizardPage3Dto.OrientationState;
            }

            NfDeviation = FreeStationingWizardPage3Dto.NfDeviation;

            // No prism handler is attached while the list is rebuilt from server data. Removing
            // the handler before adding it again at the end keeps a single subscription across
            // repeated replies.
            PrismList.OnItemModified -= BacksightPrismModified;
            PrismList.Clear();
            FreeStationingWizardPage3Dto.PrismsList.ForEach(p => PrismList.Add(p));

            // Suppresses the SetNewStationName command that the NewStationName setter would
            // otherwise send.
            m_isRemoteSet = true;
            NewStationName = FreeStationingWizardPage3Dto.NewStationName?.Value;
            m_isRemoteSet = false;

            OnPropertyChanged(nameof(FreeStationingWizardPage3Dto));
            OnPropertyChanged(nameof(IsRetryButtonVisible));
            // Publishes the latest DTO as the current view's data on the view provider.
            ViewProvider.CurrentViewDto = FreeStationingWizardPage3Dto;
            // Resubscribing after the refill means only later user changes to the items reach
            // BacksightPrismModified.
            PrismList.OnItemModified += BacksightPrismModified;
            (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
            (PreviousCommand as RelayCommand)?.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Only IsSelected changes are forwarded, sent as a pair of the prism's point ID and its
        /// new selection. Other property changes and non-prism senders are ignored.
        /// </summary>
        private void BacksightPrismModified(object sender, PropertyChangedEventArgs requestArgs)
        {
            var prism = sender as PrismMeasurementListItemDto;
            if (prism is not null && requestArgs.PropertyName == nameof(PrismMeasurementListItemDto.IsSelected))
            {
                m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page3.SetPointWhetherCalculated, new KeyValuePair<string, bool>(prism.PointID, prism.IsSelected));
            }
        }

        /// <summary>
        /// The send is not awaited, so the setter returns before the server receives the name.
        /// </summary>
        private void SendNewStationName(string newStationName)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page3.SetNewStationName, newStationName);
        }

        /// <summary>
        /// Returning to this page only resets the waiting state and refreshes
        /// IsAutomaticFreeStationing. It does not request new state from the server.
        /// </summary>
        public override void InitializeOnGoBackViewModel()
        {
            IsWaitingData = true;
            ShowMeasurementView = true;
            OnPropertyChanged(nameof(IsAutomaticFreeStationing));
        }
    }
}
