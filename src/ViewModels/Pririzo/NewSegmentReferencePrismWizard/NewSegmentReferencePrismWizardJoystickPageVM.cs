using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.NewSegmentReferencePrismWizard
{
    /// <summary>
    /// Joystick step of the wizard. Page state arrives only as server broadcasts on the GetState
    /// context, and user actions go back as commands.
    /// </summary>
    public class NewSegmentReferencePrismWizardJoystickPageVM : NewSegmentReferencePrismWizardPageBase
    {
        #region Fields
        private int m_turningSpeed;
        private IJoystickPageDto m_joystickDto;
        private bool m_isJoystickEnabled;
        #endregion

        #region Properties
        public ICommand TurnToDirectionCommand { get; }
        public ICommand TurnToDirectionStopCommand { get; }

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
                // SetProperty returns false for an unchanged value, so setting the same speed
                // twice sends nothing.
                if (SetProperty(ref m_turningSpeed, value))
                {
                    // Ne pas interragire avec le serveur si le changement est provoqué par une réception de message
                    if (!m_isRemoteSet)
                        m_webSocketService.SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.JoystickPage.SetTurningSpeed, TurningSpeed);
                }
            }
        }
        public IJoystickPageDto JoystickDto
        {
            get => m_joystickDto;
            set
            {
                m_joystickDto = value;
                OnPropertyChanged(nameof(JoystickDto));
            }
        }
        #endregion

        #region Constructors
        public NewSegmentReferencePrismWizardJoystickPageVM(IWebSocketService webSocketService, IViewProvider viewProvider)
            : base(webSocketService, viewProvider)
        {
            TurnToDirectionCommand = new RelayCommand<object>(async sender => { await TurnToDirection(sender); }, _ => true);
            TurnToDirectionStopCommand = new RelayCommand(async () => { await TurnToDirectionStop(); }, () => true);
        }
        #endregion

        #region Public methods
        public override async void InitializeViewModel(object param)
        {
            base.InitializeViewModel(param);

            // The joystick stays disabled until the server answers GetState and Handle applies its
            // IsJoystickEnabled.
            IsJoystickEnabled = false;
            await GetPageState();
        }

        public override bool CleanUpOnGoBack()
        {
            return true;
        }

        /// <summary>
        /// Appelé sur clic next button
        /// </summary>
        public override void NextPage()
        {
            base.NextPage();

            // On ne va pas sur Confirmation car le bug n'étant pas répétable, on peut partir du principe qu'il n'y a pas de risque d'enregistrer une station par inadvertance
            ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.NewSegmentReferencePrismWizardPage2Key]);
        }

        /// <summary>
        /// Méthode appelée pour chaque message envoyé par le serveur
        /// </summary>
        /// <param name="message"></param>
        public override void HandleBroadcastStream(ServerBroadcast message)
        {
            // Every page model gets every broadcast. Only the model bound to the visible view
            // reacts, so a page still in the back stack cannot apply state meant for another step.
            if (ViewProvider.CurrentView?.BindingContext != this)
                return;

            if (message.Context.Equals(RemoteCommandPaths.NewSegmentReferencePrism.JoystickPage.GetState, StringComparison.OrdinalIgnoreCase))
            {
                if (message.MessageType == MessageType.Object)
                    Handle(message.Payload);
            }
        }
        #endregion

        #region Private methods
        private async Task GetPageState()
        {
            await m_webSocketService.SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.JoystickPage.GetState);
        }

        private async Task TurnToDirection(object direction)
        {
            // A null parameter sends a null direction, not an empty string.
            await m_webSocketService.SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.JoystickPage.TurnToDirection, direction?.ToString());
        }
        private async Task TurnToDirectionStop()
        {
            await m_webSocketService.SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.JoystickPage.TurnToDirectionStop);
        }

        /// <summary>
        /// Méthode appelée quand le message du serveur est un object typé correspondant au modèle de la vue envoyé par le serveur
        /// </summary>
        /// <param name="messagePayload">Le modèle de page envoyé par le serveur</param>
        private void Handle(object messagePayload)
        {
            try
            {
                JObject joystickPayload = (JObject)messagePayload;
                // Written to the field, not the property, so no change notification fires before
                // the cancel check below. If the cast or conversion throws, the previous DTO is
                // kept.
                m_joystickDto = joystickPayload.ToObject<JoystickPageDto>();
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex);
                return;
            }

            if (JoystickDto == null)
                return;
            // A completed server-side cancel has already navigated away, so the DTO is not
            // applied.
            if (CanBeCancel(JoystickDto))
                return;

            // While this flag is set, the TurningSpeed setter does not echo the server's value
            // back as SetTurningSpeed. It must be cleared at the end of this method.
            m_isRemoteSet = true;
            TurningSpeed = JoystickDto.TurningSpeed;
            OnPropertyChanged(nameof(JoystickDto));

            ViewProvider.CurrentViewDto = JoystickDto;

            // NOTE : A la fin pour éviter modif indésirable par notification property changed
            IsJoystickEnabled = JoystickDto.IsJoystickEnabled;
            m_isRemoteSet = false;
        }

        #endregion
    }
}
