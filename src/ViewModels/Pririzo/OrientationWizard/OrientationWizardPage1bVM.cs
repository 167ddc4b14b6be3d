/*
 * Drives the joystick step of the orientation wizard. InitializeViewModel disables the joystick
 * and requests the page state. Handle copies the reply's turning speed and joystick flag in while
 * m_isRemoteSet is on. User changes to TurningSpeed and the two turn commands each send one
 * command to the server, and Next sends Next and then moves the view to page 2.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.OrientationWizard
{
    /// <summary>
    /// Joystick page 1b of the orientation wizard, shown when page 1 chose to use the joystick.
    /// </summary>
    public class OrientationWizardPage1bVM : OrientationWizardPageBase
    {
        private int m_turningSpeed;
        /// <summary>
        /// Null until the first reply that converts.
        /// </summary>
        private IJoystickPageDto m_joystickDto;
        private bool m_isJoystickEnabled;

        public ICommand TurnToDirectionCommand { get; }

        public ICommand TurnToDirectionStopCommand { get; }

        public OrientationWizardPage1bVM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService, viewProvider)
        {
            // Both turn commands are always executable; whether the joystick may be used is left
            // to IsJoystickEnabled, which is set from the server reply.
            TurnToDirectionCommand = new RelayCommand<object>(async sender => await TurnToDirection(sender), _ => true);
            TurnToDirectionStopCommand = new RelayCommand(async () => await TurnToDirectionStop(), () => true);
        }

        public bool IsJoystickEnabled
        {
            get => m_isJoystickEnabled;
            set => SetProperty(ref m_isJoystickEnabled, value);
        }

        public int TurningSpeed
        {
            get => m_turningSpeed;
            set
            {
                // While Handle copies the server state in, the remote flag keeps this setter from
                // echoing the same speed back.
                if (SetProperty(ref m_turningSpeed, value) && !m_isRemoteSet)
                {
                    m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Page1b.SetTurningSpeed, TurningSpeed);
                }
            }
        }

        public IJoystickPageDto JoystickDto
        {
            get => m_joystickDto;
            set
            {
                m_joystickDto = value;
                // Raises the change for JoystickDto by caller name; Handle bypasses this setter
                // and notifies only after its checks.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The joystick stays disabled until the server's state reply enables it.
        /// </summary>
        public override async void InitializeViewModel(object param)
        {
            base.InitializeViewModel(param);
            IsJoystickEnabled = false;
            await GetPageState();
        }

        public override void NextPage()
        {
            base.NextPage();
            // The base sends Next because this page is neither first nor last; this page always
            // continues to page 2.
            ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.OrientationWizardPage2Key]);
        }

        public override void HandleBroadcastStream(ServerBroadcast message)
        {
            // A reply is acted on only while this model is bound to the view shown.
            if (!ReferenceEquals(ViewProvider.CurrentView?.BindingContext, this))
            {
                return;
            }

            if (message.Context.Equals(RemoteCommandPaths.Orientation.Page1b.GetState, StringComparison.OrdinalIgnoreCase)
                && message.MessageType == MessageType.Object)
            {
                Handle(message.Payload);
            }
        }

        private async Task GetPageState()
        {
            await m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Page1b.GetState);
        }

        private void Handle(object messagePayload)
        {
            try
            {
                // The field is written directly, so no change notification fires until the checks
                // below have passed.
                m_joystickDto = ((JObject)messagePayload).ToObject<JoystickPageDto>();
            }
            catch (Exception e)
            {
                ShowErrorMessage(e);
                return;
            }

            // A null result returns before any field or view is touched, and a confirmed cancel
            // returns after CanBeCancel has left for the management menu.
            if (JoystickDto == null)
            {
                return;
            }

            if (CanBeCancel(JoystickDto))
            {
                return;
            }

            m_isRemoteSet = true;
            TurningSpeed = JoystickDto.TurningSpeed;

            ViewProvider.CurrentViewDto = JoystickDto;
            OnPropertyChanged(nameof(JoystickDto));

            // IsJoystickEnabled is updated last, after the dto notification, and sends no command
            // of its own.
            IsJoystickEnabled = JoystickDto.IsJoystickEnabled;
            m_isRemoteSet = false;
        }

        private async Task TurnToDirection(object direction)
        {
            // The command parameter is sent as its text; a null parameter sends null.
            await m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Page1b.TurnToDirection, direction?.ToString());
        }

        private async Task TurnToDirectionStop()
        {
            await m_webSocketService.SendCommand(RemoteCommandPaths.Orientation.Page1b.TurnToDirectionStop);
        }
    }
}
