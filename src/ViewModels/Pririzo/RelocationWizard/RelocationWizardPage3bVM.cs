/*
 * Drives a joystick page of the relocation wizard that sends turn and stop commands for a
 * direction at a turning speed. On opening, the page disables the joystick and requests its state.
 * Handle applies each GetState reply, taking the turning speed and joystick flag from a
 * JoystickPageDto. Turn, stop and speed changes go out as WebSocket commands, while
 * m_isRemoteSetted keeps speeds that came from the server from being sent back.
 */
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;
using Pririzo.Web.WebSockets;

namespace CyveLia.ViewModels.Pririzo.RelocationWizard;

public class RelocationWizardPage3bVM : RelocationWizardPageBase
{
    private int m_turningSpeed;
    private IJoystickPageDto m_joystickDto;
    /// <summary>
    /// True only during Handle, so a server-supplied speed is not sent back through the
    /// TurningSpeed setter.
    /// </summary>
    private bool m_isRemoteSetted;
    private bool m_isJoystickEnabled;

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
            // Only a real change made outside Handle sends SetTurningSpeed with the new value.
            if (SetProperty(ref m_turningSpeed, value) && !m_isRemoteSetted)
            {
                m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page3B.SetTurningSpeed, TurningSpeed);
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

    public RelocationWizardPage3bVM(IWebSocketService webSocketService, IViewProvider viewProvider)
        : base(webSocketService, viewProvider)
    {
        // The command parameter is sent as text, and a null parameter sends null; both commands
        // can always execute.
        TurnToDirectionCommand = new RelayCommand<object>(async sender => await TurnToDirection(sender),
            _ => true);

        TurnToDirectionStopCommand = new RelayCommand(async () => await TurnToDirectionStop(), () => true);

    }
    public override async void InitializeViewModel(object param)
    {
        base.InitializeViewModel(param);
        // Stays disabled until a server reply sets IsJoystickEnabled in Handle.
        IsJoystickEnabled = false;
        //server is waiting for initial command
        await GetPageState();
    }

    public override bool CleanUpOnGoBack()
    {
        // Going back sends nothing to the server and is always allowed.
        return true;
    }
    
    public override void NextPage()
    {
        base.NextPage();
        ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.RelocationWizardPage4Key]);
    }

    public override void HandleBroadcastStream(ServerBroadcast message)
    {
        if (ViewProvider.CurrentView?.BindingContext != this)
            return;

        if (message.Context.Equals(RemoteCommandPaths.Relocation.Page3B.GetState,
                StringComparison.OrdinalIgnoreCase) &&
            message.MessageType == MessageType.Object)
        {
            Handle(message.Payload);
        }
    }

    private async Task GetPageState()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page3B.GetState);
    }

    private async Task TurnToDirection(object direction)
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page3B.TurnToDirection,
            direction?.ToString());
    }

    private async Task TurnToDirectionStop()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page3B.TurnToDirectionStop);
    }
    
    private void Handle(object messagePayload)
    {
        try
        {
            var jObjectMessages = (JObject)messagePayload;
            // The reply is read as a JoystickPageDto into the field, so the JoystickDto change
            // notice is raised later in this method.
            m_joystickDto = jObjectMessages.ToObject<JoystickPageDto>();
        }
        catch (Exception exception)
        {
            ShowErrorMessage(exception);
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

        m_isRemoteSetted = true;

        // Applied while m_isRemoteSetted is true, so the setter updates the view without sending
        // the speed back.
        TurningSpeed = JoystickDto.TurningSpeed;

        OnPropertyChanged(nameof(JoystickDto));
        ViewProvider.CurrentViewDto = JoystickDto;
        IsJoystickEnabled = JoystickDto.IsJoystickEnabled;

        // Reset after both properties are synced so later user changes are sent again.
        m_isRemoteSetted = false;
    }
}
