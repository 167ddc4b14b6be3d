/*
 * Drives a remote joystick for the new tunnel target prism wizard over the web socket service. The
 * two commands send turn and stop commands, and a local change to TurningSpeed sends the new
 * speed. On initialize the joystick is disabled and the page state is requested. The server's
 * answer comes back through HandleBroadcastStream, and Handle copies it into the bindable
 * properties. While Handle copies, m_isRemoteSet is raised so that the speed setter does not echo
 * the server's own value back.
 */
using System;
using System.Threading.Tasks;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;
using Pririzo.Web.WebSockets;
using Newtonsoft.Json.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;

namespace CyveLia.ViewModels.Pririzo.NewTunnelTargetPrismWizard;

public class NewTunnelTargetPrismWizardJoystickPageVM : NewTunnelTargetPrismWizardPageBase
{
    #region properties

    public ICommand TurnToDirectionCommand { get; }

    public ICommand TurnToDirectionStopCommand { get; }

    private int m_turningSpeed;
    private IJoystickPageDto? m_joystickDto;
    private bool m_isJoystickEnabled;

    public bool IsJoystickEnabled
    {
        get => m_isJoystickEnabled;
        set { SetProperty(ref m_isJoystickEnabled, value); }
    }

    public int TurningSpeed
    {
        get => m_turningSpeed;
        set
        {
            // SetProperty returns true only when the value really changed, so re-setting the same
            // speed sends nothing; m_isRemoteSet suppresses sending when the value came from the
            // server.
            if (SetProperty(ref m_turningSpeed, value) && !m_isRemoteSet)
            {
                // The send is not awaited; the setter returns before the command goes out.
                _ = m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.JoystickPage.SetTurningSpeed,
                    TurningSpeed);
            }
        }
    }

    public IJoystickPageDto? JoystickDto
    {
        get => m_joystickDto;
        set
        {
            m_joystickDto = value;
            OnPropertyChanged(nameof(JoystickDto));
        }
    }

    #endregion

    public NewTunnelTargetPrismWizardJoystickPageVM(IWebSocketService webSocketService, IViewProvider viewProvider)
        : base(webSocketService, viewProvider)
    {
        // The direction parameter is sent as its ToString text, and a null parameter is sent as
        // null.
        TurnToDirectionCommand = new RelayCommand<object?>(async direction => await TurnToDirection(direction),
                _ => true);

        TurnToDirectionStopCommand = new RelayCommand(async () => await TurnToDirectionStop(),
                () => true);
    }

    public override async void InitializeViewModel(object? param)
    {
        base.InitializeViewModel(param);
        // The joystick stays disabled until Handle applies the server's state.
        IsJoystickEnabled = false;
        await GetPageState();
    }

    public override bool CleanUpOnGoBack() => true;

    public override void NextPage()
    {
        base.NextPage();
        // base.NextPage sends Next first; only then does this page switch the view to page 2.
        ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.NewTunnelTargetPrismWizardPage2Key]);
    }

    public override void HandleBroadcastStream(ServerBroadcast message)
    {
        // Broadcasts reach every page instance; only the page bound to the visible view reacts.
        if (ViewProvider.CurrentView?.BindingContext != this)
        {
            return;
        }

        if (message.Context.Equals(RemoteCommandPaths.NewTunnelTargetPrism.JoystickPage.GetState, StringComparison.OrdinalIgnoreCase) && 
            message.MessageType == MessageType.Object)
        {
            Handle(message.Payload);
        }
    }

    private async Task GetPageState()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.JoystickPage.GetState);
    }

    private async Task TurnToDirection(object? direction)
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.JoystickPage.TurnToDirection, direction?.ToString());
    }

    private async Task TurnToDirectionStop()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.NewTunnelTargetPrism.JoystickPage.TurnToDirectionStop);
    }

    private void Handle(object? messagePayload)
    {
        try
        {
            // A payload that is not a JObject throws here; the catch shows the error and leaves
            // the page unchanged.
            JObject data = (JObject)messagePayload!;
            // The field is written directly, so no change notification is raised until after the
            // cancel check below.
            m_joystickDto = data.ToObject<JoystickPageDto>();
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

        // When a pending cancel has completed, CanBeCancel has already navigated to the menu, so
        // nothing is applied.
        if (CanBeCancel(JoystickDto))
        {
            return;
        }

        m_isRemoteSet = true;
        TurningSpeed = JoystickDto.TurningSpeed;
        OnPropertyChanged(nameof(JoystickDto));
        ViewProvider.CurrentViewDto = JoystickDto;
        IsJoystickEnabled = JoystickDto.IsJoystickEnabled;
        m_isRemoteSet = false;
    }
}
