/*
 * View model for one page of a free-stationing wizard whose state lives on a server reached over a
 * websocket. Initialization shows a waiting state and requests the page state. The reply comes
 * back through HandleBroadcastStream, which deserializes it into a DTO and copies its values into
 * bindable properties. When the user changes a toggle, a selection or a text field, its setter
 * sends one command to the server; a flag keeps values copied from the server from being sent back
 * by the selection and text setters. Next and previous navigation are driven by the DTO's enable
 * flags and the joystick choice.
 */
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.ViewModels.Service;
using CyveLia.ViewModels.Pririzo.FreeStationingWizard.Dtos;
using CyveLia.Views.Service;
using static CyveLia.Service.VersionManager;
using ConvertExtensions = CyveLia.Extensions.PririzoDesktop.ConvertExtensions;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard
{
    public class FreeStationingWizardPage4VM : FreeStationingWizardPageBase
    {
        /// <summary>
        /// Null until the first state reply is handled, which is why the enable checks below test
        /// for null.
        /// </summary>
        private IFreeStationingWizardPage4Dto m_freeStationingWizardPage4Dto = null!;

        public IFreeStationingWizardPage4Dto FreeStationingWizardPage4Dto
        {
            get => m_freeStationingWizardPage4Dto;
            // Raises a change notification on every assignment, even when the same reference is
            // assigned again.
            set
            {
                m_freeStationingWizardPage4Dto = value;
                OnPropertyChanged();
            }
        }
        private bool m_useJoystick;
        public bool UseJoystick
        {
            get => m_useJoystick;
            // SetProperty returns true only when the value changes, so the server is told only
            // about real changes. This setter does not check the remote-copy flag, so an
            // assignment from Handle that changes the value also sends the command.
            set
            {
                if (SetProperty(ref m_useJoystick, value))
                {
                    SetJoystickUsage(m_useJoystick);
                }
            }
        }

        private bool m_aimManually;
        public bool AimManually
        {
            get => m_aimManually;
            set
            {
                if (SetProperty(ref m_aimManually, value))
                {
                    SetAimManually(m_aimManually);
                }
            }
        }

        /// <summary>
        /// Wrapper received from the server. Its Value is copied into NewBacksightPrismNameValue,
        /// the plain string that the user edits.
        /// </summary>
        private ExtendedValue<string?> m_newBacksightPrismName;
        public ExtendedValue<string?> NewBacksightPrismName
        {
            get => m_newBacksightPrismName;
            set
            {
                SetProperty(ref m_newBacksightPrismName, value);
            }
        }

        private string? m_newBacksightPrismNameValue;
        public string? NewBacksightPrismNameValue
        {
            get => m_newBacksightPrismNameValue;
            set
            {
                // Sends only when the text changes and the change did not come from Handle's copy
                // of server state.
                if(SetProperty(ref m_newBacksightPrismNameValue, value) && !m_isRemoteSet)
                {
                    SetNewBacksightPrismName(m_newBacksightPrismNameValue);
                }
            }
        }

        private KeyValuePair<string, string> m_selectedPrismType;
        public KeyValuePair<string, string> SelectedPrismType
        {
            get => m_selectedPrismType;
            set
            {
                // An empty or null Value leaves the current selection unchanged. For example, if
                // Handle finds no available entry with the server's key, FirstOrDefault returns a
                // default pair whose Value is null, and the previous selection stays.
                if (string.IsNullOrEmpty(value.Value))
                {
                    return;
                }
                if (SetProperty(ref m_selectedPrismType, value) && !m_isRemoteSet)
                {
                    SetPrismType(m_selectedPrismType);
                }
            }
        }

        private KeyValuePair<string, string> m_selectedPrismUsageType;
        public KeyValuePair<string, string> SelectedPrismUsageType
        {
            get => m_selectedPrismUsageType;
            set
            {
                // Follows the same rule as SelectedPrismType: a default or empty pair is ignored.
                if (string.IsNullOrEmpty(value.Value))
                {
                    return;
                }
                if (SetProperty(ref m_selectedPrismUsageType, value) && !m_isRemoteSet)
                {
                    SetPrismUsageType(m_selectedPrismUsageType);
                }
            }
        }

        /// <summary>
        /// Numeric wrapper from the server. The text shown in the field is kept separately in
        /// ChainageValue.
        /// </summary>
        private ExtendedValue<double?> m_chainage;
        public ExtendedValue<double?> Chainage
        {
            get => m_chainage;
            set
            {
                SetProperty(ref m_chainage, value);
            }
        }
        private string? m_chainageValue;
        public string? ChainageValue
        {
            get => m_chainageValue;
            set
            {
                // The raw text is sent as entered; no number parsing happens on this side.
                if (SetProperty(ref m_chainageValue, value) && !m_isRemoteSet)
                {
                    SetChainage(m_chainageValue);
                }
            }
        }

        private ExtendedValue<double?> m_distanceToAlignmentHz;
        public ExtendedValue<double?> DistanceToAlignmentHz
        {
            get => m_distanceToAlignmentHz;
            set
            {
                SetProperty(ref m_distanceToAlignmentHz, value);
            }
        }
        /// <summary>
        /// Text for the horizontal distance, sent to the server as a string just like
        /// ChainageValue.
        /// </summary>
        private string? m_distanceToAlignmentHzValue;
        public string? DistanceToAlignmentHzValue
        {
            get => m_distanceToAlignmentHzValue;
            set
            {
                if (SetProperty(ref m_distanceToAlignmentHzValue, value) && !m_isRemoteSet)
                {
                    SetDistanceToAlignmentHz(m_distanceToAlignmentHzValue);
                }
            }
        }

        private ExtendedValue<double?> m_distanceToAlignmentVt;
        public ExtendedValue<double?> DistanceToAlignmentVt
        {
            get => m_distanceToAlignmentVt;
            set
            {
                SetProperty(ref m_distanceToAlignmentVt, value);
            }
        }
        /// <summary>
        /// Text for the vertical distance. It is updated and sent the same way as the horizontal
        /// distance.
        /// </summary>
        private string? m_distanceToAlignmentVtValue;
        public string? DistanceToAlignmentVtValue
        {
            get => m_distanceToAlignmentVtValue;
            set
            {
                if (SetProperty(ref m_distanceToAlignmentVtValue, value) && !m_isRemoteSet)
                {
                    SetDistanceToAlignmentVt(m_distanceToAlignmentVtValue);
                }
            }
        }

        public FreeStationingWizardPage4VM(IWebSocketService webSocketService, IViewProvider viewProvider)
            : base(webSocketService, viewProvider)
        {
        }

        /// <summary>
        /// IsWaitingData stays true until Handle finishes copying a state reply, so the page shows
        /// it is waiting across the request/response round trip.
        /// </summary>
        public override async void InitializeViewModel(object param)
        {
            IsWaitingData = true;
            base.InitializeViewModel(param);
            await GetPageState();
        }

        private async Task GetPageState()
        {
            // Only sends the request. The reply arrives later as a broadcast and is processed in
            // HandleBroadcastStream.
            await m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page4.GetState);
        }

        /// <summary>
        /// Clean-up on going back is allowed only when the server state currently enables the
        /// previous command.
        /// </summary>
        public override bool CleanUpOnGoBack()
        {
            return IsPreviousCommandEnabled();
        }

        public override bool IsNextCommandEnabled()
        {
            // False before any state has arrived, and otherwise the server's NextCommandEnabled
            // flag.
            return FreeStationingWizardPage4Dto != null && FreeStationingWizardPage4Dto.NextCommandEnabled;
        }

        public override void NextPage()
        {
            base.NextPage();
            // With the joystick enabled, the wizard branches to the joystick page; otherwise it
            // continues to page 5. Both targets are resolved through VersionManager.PagesMapper.
            ViewProvider.ChangeView(UseJoystick ? VersionManager.PagesMapper[FreeStationingWizardJoystickPage3Key] : VersionManager.PagesMapper[FreeStationingWizardPage5Key]);
        }

        public override bool IsPreviousCommandEnabled()
        {
            return FreeStationingWizardPage4Dto != null && FreeStationingWizardPage4Dto.PreviousCommandEnabled;
        }

        public override void HandleBroadcastStream(ServerBroadcast message)
        {
            // Broadcasts are ignored unless this instance is bound to the view currently shown.
            if (ViewProvider.CurrentView?.BindingContext != this)
                return;

            // The context is matched without regard to case, and only object payloads are
            // processed. The base class still receives every message that passes the view check.
            if (message.Context.Equals(RemoteCommandPaths.FreeStationing.Page4.GetState, StringComparison.OrdinalIgnoreCase) &&
                message.MessageType == MessageType.Object)
            {
                Handle(message.Payload);
            }
            base.HandleBroadcastStream(message);
        }

        private void Handle(object messagePayload)
        {
            try
            {
                // A payload that is not a JObject, or one that fails to deserialize, lands in the
                // catch block. The error is shown there and no properties are updated.
                var payload = (JObject)messagePayload;

                FreeStationingWizardPage4Dto = payload.ToObject<FreeStationingWizardPage4Dto>()!;
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex);
                return;
            }

            if (FreeStationingWizardPage4Dto == null)
                return;

            // When CanBeCancel reports true for this state, the remaining copy and notifications
            // are skipped.
            if (CanBeCancel(FreeStationingWizardPage4Dto))
                return;

            // These three are assigned before the remote-copy flag is raised.
            NewBacksightPrismName = FreeStationingWizardPage4Dto.NewBacksightPrismName;
            AimManually = FreeStationingWizardPage4Dto.AimManually;
            UseJoystick = FreeStationingWizardPage4Dto.UseJoystick;
            // While this flag is set, the selection and text setters below only update their fields.
            // Values that came from the server are then not sent back to it as if the user had set them.
            m_isRemoteSet = true;
            // Looks up the entry with the server's key in the available list, so the selection
            // matches an item in that list. A missing key yields a default pair, which the setter
            // ignores.
            SelectedPrismType = FreeStationingWizardPage4Dto.AvailablePrismTypes.FirstOrDefault(apt => apt.Key == FreeStationingWizardPage4Dto.SelectedPrismType.Key);
            SelectedPrismUsageType = FreeStationingWizardPage4Dto.AvailablePrismUsageTypes.FirstOrDefault(apt => apt.Key == FreeStationingWizardPage4Dto.SelectedPrismUsageType.Key);
            Chainage = FreeStationingWizardPage4Dto.Chainage;
            DistanceToAlignmentHz = FreeStationingWizardPage4Dto.DistanceToAlignmentHz;
            DistanceToAlignmentVt = FreeStationingWizardPage4Dto.DistanceToAlignmentVt;
            NewBacksightPrismNameValue = NewBacksightPrismName.Value;
            // Null text results when either the wrapper or its Value is null. Otherwise the number
            // is formatted by ConvertExtensions.ToInvariantString.
            ChainageValue = Chainage?.Value is double chainage ? ConvertExtensions.ToInvariantString(chainage) : null;
            DistanceToAlignmentHzValue = DistanceToAlignmentHz?.Value is double distanceHz ? ConvertExtensions.ToInvariantString(distanceHz) : null;
            DistanceToAlignmentVtValue = DistanceToAlignmentVt?.Value is double distanceVt ? ConvertExtensions.ToInvariantString(distanceVt) : null;
            // Cleared again so later user edits are sent to the server.
            m_isRemoteSet = false;
            ViewProvider.CurrentViewDto = FreeStationingWizardPage4Dto;
            // Raised explicitly so bindings re-read these values even when the setters saw no
            // change and raised nothing.
            OnPropertyChanged( nameof( FreeStationingWizardPage4Dto ) );
            OnPropertyChanged( nameof( SelectedPrismType ) );
            OnPropertyChanged( nameof( SelectedPrismUsageType ) );
            (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
            (PreviousCommand as RelayCommand)?.NotifyCanExecuteChanged();
            // Clears the waiting state set in InitializeViewModel.
            IsWaitingData = false;
        }
        public override void PreviousPage()
        {
            // The returned task is not awaited, so navigation back to the first wizard page
            // happens without waiting for the server.
            m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Previous);
            ViewProvider.GoBackTo(ViewModelLocator.FreeStationingWizardPage1Key);
        }
        private void SetJoystickUsage(bool useJoystick)
        {
            // The command is sent without awaiting its task. The other setter helpers below do the
            // same.
            m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page4.SetJoystickUsage, useJoystick);
        }
        private void SetAimManually(bool aimManually)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page4.SetAimManually, aimManually);
        }
        private void SetNewBacksightPrismName(string? name)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page4.SetNewBacksightPrismName, name);
        }
        private void SetPrismType(KeyValuePair<string, string> prismType)
        {
            // Only the key of the pair is sent; the display value stays local.
            m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page4.SetSelectedPrismType, prismType.Key);
        }
        private void SetPrismUsageType(KeyValuePair<string, string> prismUsageType)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page4.SetSelectedPrismUsageType, prismUsageType.Key);
        }
        private void SetChainage(string? chainage)
        {
            // Sends the text as typed, or null when the field has no text.
            m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page4.SetChainage, chainage);
        }
        private void SetDistanceToAlignmentHz(string? distanceToAlignmentHz)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page4.SetDistanceToAlignmentHz, distanceToAlignmentHz);
        }
        private void SetDistanceToAlignmentVt(string? distanceToAlignmentVt)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page4.SetDistanceToAlignmentVt, distanceToAlignmentVt);
        }
    }
}
