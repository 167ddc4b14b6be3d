/*
 * Runs the relocation wizard's joystick page, which shows the turning speed and the
 * joystick-enabled state from the remote side and sends speed changes and turn and stop commands.
 * InitializeViewModel disables the joystick and sends a GetState request. The reply comes back as
 * a broadcast that Handle turns into a JoystickPageDto, copying its values while m_isRemoteSetted
 * stops them being echoed. After that, user speed changes and turn commands go out over the web
 * socket service, and NextPage goes on to page 6.
 */
namespace CyveLia.ViewModels.Pririzo.RelocationWizard
{
    #region Using Directives

    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using CommunityToolkit.Mvvm.Input;

    using Newtonsoft.Json.Linq;

    using global::Pririzo.Web.WebSockets;

    using CyveLia.Models;
    using CyveLia.Service;
    using CyveLia.Views.Service;

    #endregion

    public class RelocationWizardPage5bVM : RelocationWizardPageBase
    {
        #region Members

        private int m_turningSpeed;
        private IJoystickPageDto m_joystickDto;
        /// <summary>
        /// True only during Handle, so TurningSpeed updates from the server are not sent back.
        /// </summary>
        private bool m_isRemoteSetted;
        private bool m_isJoystickEnabled;

        #endregion

        #region Commands

        public ICommand TurnToDirectionCommand
        {
            get;
        }

        public ICommand TurnToDirectionStopCommand
        {
            get;
        }

        #endregion

        #region Properties

        public bool IsJoystickEnabled
        {
            get => m_isJoystickEnabled;
            // Set only from local code and the received DTO; no command is sent when it changes.
            set => SetProperty(ref m_isJoystickEnabled, value);
        }

        public int TurningSpeed
        {
            get => m_turningSpeed;
            set
            {
                // SetProperty returns false for an equal value, so re-setting the same speed sends
                // nothing.
                if (!SetProperty(ref m_turningSpeed, value))
                {
                    return;
                }

                if (m_isRemoteSetted)
                {
                    return;
                }

                // The send is not awaited, so the setter returns before the command goes out.
                m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page5B.SetTurningSpeed, TurningSpeed);
            }
        }

        public IJoystickPageDto JoystickDto
        {
            get => m_joystickDto;
            set
            {
                m_joystickDto = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Constructor

        public RelocationWizardPage5bVM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService, viewProvider)
        {
            // Both commands are always executable; the direction parameter is sent as its
            // ToString() text, and null is sent as null.
            TurnToDirectionCommand = new RelayCommand<object>(async sender =>
            {
                await TurnToDirection(sender);
            }, _ => true);

            TurnToDirectionStopCommand = new RelayCommand(async () =>
            {
                await TurnToDirectionStop();
            }, () => true);
        }

        #endregion

        #region Methods

        public override async void InitializeViewModel(object param)
        {
            base.InitializeViewModel(param);
            // Keeps the joystick disabled until a state reply has been handled.
            IsJoystickEnabled = false;
            await GetPageState();
        }

        public override bool CleanUpOnGoBack()
        {
            // Going back sends no cancel command, unlike page 5.
            return true;
        }

        public override void HandleBroadcastStream(ServerBroadcast message)
        {
            if (!ReferenceEquals(ViewProvider.CurrentView?.BindingContext, this))
            {
                return;
            }

            // Only GetState replies for page 5B are handled, compared case-insensitively.
            if (!message.Context.Equals(RemoteCommandPaths.Relocation.Page5B.GetState, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (message.MessageType != MessageType.Object)
            {
                return;
            }

            Handle(message.Payload);
        }

        public override void NextPage()
        {
            base.NextPage();
            ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.RelocationWizardPage6Key]);
        }

        private async Task GetPageState()
        {
            await m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page5B.GetState);
        }

        private void Handle(object messagePayload)
        {
            try
            {
                var payloadObject = (JObject)messagePayload;
                // Writes the field directly; the change notification for JoystickDto is raised
                // further down, once the values have been checked.
                m_joystickDto = payloadObject.ToObject<JoystickPageDto>();
            }
            catch (Exception e)
            {
                ShowErrorMessage(e);
                return;
            }

            if (JoystickDto == null)
            {
                return;
            }

            if (CanBeCancel(JoystickDto))
            {
                return;
            }

            // Set before TurningSpeed is assigned, so the speed from the server updates the
            // binding without being sent back.
            m_isRemoteSetted = true;

            TurningSpeed = JoystickDto.TurningSpeed;

            ViewProvider.CurrentViewDto = JoystickDto;
            OnPropertyChanged(nameof(JoystickDto));

            // The joystick is enabled only from a DTO that passed the null and CanBeCancel checks.
            IsJoystickEnabled = JoystickDto.IsJoystickEnabled;

            m_isRemoteSetted = false;
        }

        private async Task TurnToDirection(object direction)
        {
            await m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page5B.TurnToDirection, direction?.ToString());
        }

        private async Task TurnToDirectionStop()
        {
            await m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page5B.TurnToDirectionStop);
        }
        #endregion
    }
}
