/*
 * Backs the first wizard page for a new tunnel target prism and keeps each editable field in step
 * with state held on the server over the web socket. Each setter stores its value and, unless
 * m_isRemoteSet is on, sends one Set command for that field; text fields are parsed to numbers
 * first. Entering or returning to the page sends GetState. The matching broadcast reaches Handle,
 * which replaces the DTO and copies its values back through the same setters with m_isRemoteSet
 * raised, so they are not sent back. Next and Previous availability come from flags in the latest
 * DTO.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions.PririzoDesktop;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;
using Microsoft.Maui.Controls;

namespace CyveLia.ViewModels.Pririzo.NewTunnelTargetPrismWizard
{
    public class NewTunnelTargetPrismWizardPage1VM : NewTunnelTargetPrismWizardPageBase
    {
        private INewTunnelTargetPrismWizardPage1Dto m_newTunnelTargetPrismWizardPage1Dto;
        private string m_numberSets;
        private bool m_isTwoFaces;
        /// <summary>
        /// AimManually also writes this field directly, skipping the UseJoystick setter, so that
        /// path sends no SetJoystickUsage command.
        /// </summary>
        private bool m_useJoystick;
        private bool m_aimManually;

        private string m_pointId;
        private KeyValuePair<string, string> m_selectedPrismType;
        private string m_posChainage;
        private string m_posHor;
        private string m_posVert;
        private string m_description;

        public NewTunnelTargetPrismWizardPage1VM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService, viewProvider)
        {
        }

        public override bool IsFirstPage { get => true; }

        public INewTunnelTargetPrismWizardPage1Dto NewTunnelTargetPrismWizardPage1Dto
        {
            get => m_newTunnelTargetPrismWizardPage1Dto;
            set
            {
                m_newTunnelTargetPrismWizardPage1Dto = value;
                OnPropertyChanged(nameof(NewTunnelTargetPrismWizardPage1Dto));
            }
        }

        public bool IsTwoFaces
        {
            get => m_isTwoFaces;
            set
            {
                // SetProperty reports whether the value changed. The command goes out only for a
                // change made while Handle is not copying server state, so server values are never
                // echoed back.
                if (SetProperty(ref m_isTwoFaces, value) && !m_isRemoteSet)
                {
                    SetTwoFace(m_isTwoFaces);
                }
            }
        }

        public string NumberSets
        {
            get => m_numberSets;
            set
            {
                if (SetProperty(ref m_numberSets, value) && !m_isRemoteSet)
                {
                    // Text that does not parse as an int is sent as 0, while the field keeps the
                    // typed text. For example, "3" sends 3, but "three" or "" sends 0.
                    SetNumberSets(int.TryParse(m_numberSets, out int result) ? result : 0);
                }
            }
        }

        public bool AimManually
        {
            get => m_aimManually;
            set
            {
                // This runs before the change check and even during Handle, so the waiting state
                // always follows the manual-aim value: true turns it on and false clears it.
                IsWaitingData = value;
                if (SetProperty(ref m_aimManually, value) && !m_isRemoteSet)
                {
                    // The joystick flag copies the new value without going through its setter. The
                    // view still hears about it through the change event, but only SetAimManually
                    // is sent.
                    m_useJoystick = m_aimManually;
                    OnPropertyChanged(nameof(UseJoystick));
                    SetAimManually(m_aimManually);
                }
            }
        }

        public bool UseJoystick
        {
            get => m_useJoystick;
            set
            {
                if (SetProperty(ref m_useJoystick, value)  && !m_isRemoteSet)
                {
                    SetJoystickUsage(m_useJoystick);
                    // Raises change for the whole DTO after the send so bindings to DTO members
                    // re-read, although the DTO object itself is not altered here.
                    OnPropertyChanged(nameof(NewTunnelTargetPrismWizardPage1Dto));
                }
            }
        }

        public string PointId
        {
            get => m_pointId;
            set
            {
                if (SetProperty(ref m_pointId, value) && !m_isRemoteSet)
                {
                    SetPointId(m_pointId);
                }
            }
        }

        public string Description
        {
            get => m_description;
            set
            {
                if (SetProperty(ref m_description, value) && !m_isRemoteSet)
                {
                    SetDescription(m_description);
                }
            }
        }

        public KeyValuePair<string, string> SelectedPrismType
        {
            get => m_selectedPrismType;
            set
            {
                // Pairs with a null or empty Value are dropped and the previous selection stays.
                // This includes the default pair FirstOrDefault returns when Handle finds no
                // matching key.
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

        public string PosChainage
        {
            get => m_posChainage;
            set
            {
                if (SetProperty(ref m_posChainage, value) && !m_isRemoteSet)
                {
                    // Parsed with the invariant culture and NumberStyles.Float, which allows a
                    // decimal point, sign and exponent but no thousands separator. So "12.5" sends
                    // 12.5 and "-1e2" sends -100, while "12,5" or an empty box sends 0.
                    SetPosChainage(double.TryParse(m_posChainage, NumberStyles.Float, CultureInfo.InvariantCulture, out double result) ? result : 0);
                }
            }
        }

        public string PosHor
        {
            get => m_posHor;
            set
            {
                if (SetProperty(ref m_posHor, value) && !m_isRemoteSet)
                {
                    SetPosHor(double.TryParse(m_posHor, NumberStyles.Float, CultureInfo.InvariantCulture, out double result) ? result : 0);
                }
            }
        }

        public string PosVert
        {
            get => m_posVert;
            set
            {
                if (SetProperty(ref m_posVert, value) && !m_isRemoteSet)
                {
                    SetPosVert(double.TryParse(m_posVert, NumberStyles.Float, CultureInfo.InvariantCulture, out double result) ? result : 0);
                }
            }
        }

        public override async void InitializeViewModel(object param)
        {
            // These are cleared through the setters. If m_isRemoteSet is off and a field held
            // text, an empty value is also sent to the server before the state request.
            // IsWaitingData stays on until Handle clears it.
            PointId = string.Empty;
            Description = string.Empty;
            IsWaitingData = true;
            base.InitializeViewModel(param);

            // Only sends the request; the reply arrives later through HandleBroadcastStream, which
            // fills the page.
            await GetPageState();
        }

        public override async void InitializeOnGoBackViewModel()
        {
            IsWaitingData = true;
            // Here the state request is awaited before the base handling, the reverse of the order
            // in InitializeViewModel.
            await GetPageState();
            base.InitializeOnGoBackViewModel();
        }

        /// <summary>
        /// Cleanup on going back is allowed only when the latest DTO enables Previous; with no DTO
        /// yet it is false.
        /// </summary>
        public override bool CleanUpOnGoBack() => IsPreviousCommandEnabled();

        public override bool IsNextCommandEnabled() => m_newTunnelTargetPrismWizardPage1Dto != null && m_newTunnelTargetPrismWizardPage1Dto.NextCommandEnabled;

        public override void NextPage()
        {
            base.NextPage();
            // Joystick mode goes to the joystick page instead of page 2. The choice uses
            // UseJoystick as last set by the user or by Handle.
            ViewProvider.ChangeView(UseJoystick ? VersionManager.PagesMapper[VersionManager.NewTunnelTargetPrismWizardJoystickPageKey] : VersionManager.PagesMapper[VersionManager.NewTunnelTargetPrismWizardPage2Key]);
        }

        public override bool IsPreviousCommandEnabled() => m_newTunnelTargetPrismWizardPage1Dto != null && m_newTunnelTargetPrismWizardPage1Dto.PreviousCommandEnabled;

        public override void HandleBroadcastStream(ServerBroadcast message)
        {
            // Only the view model bound to the current view acts on broadcasts, so a page not on
            // screen ignores replies.
            if (ViewProvider.CurrentView?.BindingContext != this)
            {
                return;
            }

            // The context is matched case-insensitively, and only object payloads pass, since
            // Handle casts to JObject.
            if (message.Context.Equals(RemoteCommandPaths.NewTunnelTargetPrism.Page1.GetState, StringComparison.OrdinalIgnoreCase) &&
                message.MessageType == MessageType.Object)
            {
                Handle(message.Payload);
            }
        }

        private async Task GetPageState()
        {
            await m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Page1.GetState);
        }

        /// <summary>
        /// Not awaited, so the setter returns without waiting for the send; the Set methods below
        /// behave the same way.
        /// </summary>
        private void SetTwoFace(bool isTwoFaces)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Page1.SetTwoFaces, isTwoFaces);
        }

        private void SetNumberSets(int numberSets)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Page1.SetNumberSets, numberSets);
        }

        private void SetJoystickUsage(bool useJoystick)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Page1.SetJoystickUsage, useJoystick);
        }

        private void SetAimManually(bool aimManually)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Page1.SetAimManually, aimManually);
        }


        private void SetPointId(string pointId)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Page1.SetPointId, pointId);
        }


        private void SetDescription(string description)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Page1.SetDescription, description);
        }

        /// <summary>
        /// Only the Key of the pair goes to the server.
        /// </summary>
        private void SetPrismType(KeyValuePair<string, string> prismType)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Page1.SetPrismType, prismType.Key);
        }

        private void SetPosChainage(double posChainage)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Page1.SetPosChainage, posChainage);
        }

        private void SetPosHor(double posHor)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Page1.SetPosHor, posHor);
        }

        private void SetPosVert(double posVert)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.Page1.SetPosVert, posVert);
        }

        private void Handle(object messagePayload)
        {
            try
            {
                // A payload that is not a JObject, or that does not fit the DTO, throws and is
                // shown as an error; the stored DTO stays as it was.
                JObject container = (JObject)messagePayload;

                // The field is set directly, so IsNextCommandEnabled sees the new DTO at once.
                // Change notification is raised later, and only if the checks below pass.
                m_newTunnelTargetPrismWizardPage1Dto = container.ToObject<NewTunnelTargetPrismWizardPage1Dto>();
            }
            catch (Exception e)
            {
                ShowErrorMessage(e);
                return;
            }

            if (NewTunnelTargetPrismWizardPage1Dto == null)
            {
                return;
            }

            // When CanBeCancel reports true the method stops with the new DTO stored but no fields
            // copied and the waiting state unchanged.
            if (CanBeCancel(NewTunnelTargetPrismWizardPage1Dto))
            {
                return;
            }

            // Raised so the setters below only update values and notify the view instead of
            // sending each value back.
            m_isRemoteSet = true;

            ViewProvider.CurrentViewDto = m_newTunnelTargetPrismWizardPage1Dto;

            OnPropertyChanged(nameof(NewTunnelTargetPrismWizardPage1Dto));

            PointId = NewTunnelTargetPrismWizardPage1Dto.PointId?.Value;
            Description = NewTunnelTargetPrismWizardPage1Dto.Description?.Value;
            IsTwoFaces = NewTunnelTargetPrismWizardPage1Dto.IsTwoFaces;
            NumberSets = NewTunnelTargetPrismWizardPage1Dto.NumberSets?.Value.ToInvariantString();
            // Set before UseJoystick and, with m_isRemoteSet on, it does not overwrite the
            // joystick flag, so the server's UseJoystick value is what remains. It still sets
            // IsWaitingData to its value, which the last check here may clear.
            AimManually = NewTunnelTargetPrismWizardPage1Dto.AimManually;
            UseJoystick = NewTunnelTargetPrismWizardPage1Dto.UseJoystick;
            // Finds the AvailablePrismTypes entry whose key equals the DTO selection's key. When
            // none matches, the setter ignores the default pair.
            SelectedPrismType = NewTunnelTargetPrismWizardPage1Dto.AvailablePrismTypes
                .FirstOrDefault(apt => apt.Key == NewTunnelTargetPrismWizardPage1Dto.SelectedPrismType.Key);
            PosChainage = NewTunnelTargetPrismWizardPage1Dto.PosChainage?.Value.ToInvariantString();
            PosHor = NewTunnelTargetPrismWizardPage1Dto.PosHor?.Value.ToInvariantString();
            PosVert = NewTunnelTargetPrismWizardPage1Dto.PosVert?.Value.ToInvariantString();

            // Raised even when the setter skipped the value or saw no change, so the view re-reads
            // the selection.
            OnPropertyChanged(nameof(SelectedPrismType));

            m_isRemoteSet = false;

            // Next and Previous are re-evaluated against the new DTO flags; only RelayCommand
            // instances get notified.
            if (NextCommand is CommunityToolkit.Mvvm.Input.RelayCommand nextCommand)
            {
                nextCommand.NotifyCanExecuteChanged();
            }

            if (PreviousCommand is CommunityToolkit.Mvvm.Input.RelayCommand previousCommand)
            {
                previousCommand.NotifyCanExecuteChanged();
            }

            // Waiting ends only when Next is enabled or a measurement is starting or in progress;
            // otherwise it stays on until a later state message.
            if (NewTunnelTargetPrismWizardPage1Dto.NextCommandEnabled ||
                NewTunnelTargetPrismWizardPage1Dto.MeasurementState == global::Pririzo.TpsLib.MeasurementState.Start ||
                NewTunnelTargetPrismWizardPage1Dto.MeasurementState == global::Pririzo.TpsLib.MeasurementState.WorkInProgress)
            {
                IsWaitingData = false;
            }
        }
    }
}
