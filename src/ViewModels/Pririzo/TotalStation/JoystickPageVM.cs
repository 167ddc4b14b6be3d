using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;
using Pririzo.Web.WebSockets;
namespace CyveLia.ViewModels.Pririzo.TotalStation;
/// <summary>
/// View model for the total station joystick page; it keeps no turning state of its own and mirrors
/// whatever the server reports for the Joystick GetState context.
/// </summary>
public class JoystickPageVM : ConnectedObservableObject
{
    #region Fields
    private IViewProvider m_viewProvider;
    private int m_turningSpeed;
    private ServerRequestResult m_serverRequestResult;
    private IJoystickPageDto m_joystickDto;
    private bool m_isJoystickEnabled;
    private bool m_isWaitingData;
    private string m_totalStationStateText;
    #endregion
    public override string PageTitle => LanguageHelper.GetStringFromKey("CyveLia.Core.Views.TbmManagementMenu.TotalStationJoystick");
    #region Commands
    public ICommand TurnToDirectionCommand { get; }
    public ICommand TurnToDirectionStopCommand { get; }
    public ICommand TurnLaserOnCommand { get; }
    public ICommand CloseJoystickDialogCommand { get; }
    #endregion
    #region Properties
    public string TotalStationStateText
    {
        get => m_totalStationStateText;
        set
        {
            SetProperty(ref m_totalStationStateText, value);
            OnPropertyChanged(nameof(TotalStationStateText));
        }
    }
    public bool IsWaitingData
    {
        get => m_isWaitingData;
        set
        {
            SetProperty(ref m_isWaitingData, value);
            OnPropertyChanged(nameof(IsWaitingData));
        }
    }
    public bool IsJoystickEnabled { get => m_isJoystickEnabled; set => SetProperty(ref m_isJoystickEnabled, value); }
    public ServerRequestResult RequestResult { get => m_serverRequestResult; set => SetProperty(ref m_serverRequestResult, value); }
    public IViewProvider ViewProvider { get => m_viewProvider; set => SetProperty(ref m_viewProvider, value); }
    public int TurningSpeed
    {
        get => m_turningSpeed;
        set
        {
            SetProperty(ref m_turningSpeed, value);
            // Every assignment is sent to the server, including the one made in Handle when a
            // state message arrives.
            m_webSocketService.SendCommand(RemoteCommandPaths.Joystick.SetTurningSpeed, TurningSpeed);
        }
    }
    public IJoystickPageDto JoystickDto
    {
        get => m_joystickDto; set
        {
            m_joystickDto = value;
            OnPropertyChanged(nameof(JoystickDto));
        }
    }
    #endregion
    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="webSocketService">websocket library (outside)</param>
    /// <param name="viewProvider">under context viewmodel switcher library (outside)</param>
    public JoystickPageVM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService)
    {
        m_viewProvider = viewProvider;
        TurnToDirectionCommand = new RelayCommand<object>(async (sender) => await TurnToDirection(sender), _ => true);
        TurnToDirectionStopCommand = new RelayCommand(async () => await TurnToDirectionStop(), () => true);
        TurnLaserOnCommand = new RelayCommand(async () => await TurnLaserOn(), () => true);
        CloseJoystickDialogCommand = new RelayCommand(async () => await CloseJoystickDialog(), () => true);
    }
    /// <summary>
    /// initialize method of viewmodel
    /// </summary>
    /// <param name="param">initializing param, default should be null for this page</param>
    public override async void InitializeViewModel(object param)
    {
        base.InitializeViewModel(param);
        // The joystick stays disabled until the server state says otherwise, so no turn command is
        // sent before the station is ready.
        IsJoystickEnabled = false;
        IsWaitingData = true;
        TotalStationStateText = LanguageHelper.GetStringFromKey("CyveLia.Core.Modules.Navigation.Assistants.Common.InitializingTotalStation");
        await GetPageState();
    }
    /// <summary>
    /// to do while current view is moved to other view because of back navigation
    /// </summary>
    public override bool CleanUpOnGoBack()
    {
        // Tells the server the dialog is closed when leaving by back navigation, the same notice
        // CloseJoystickDialog sends; returning true lets the navigation continue.
        m_webSocketService.SendCommand(RemoteCommandPaths.Joystick.JoystickDialogClose);
        return true;
    }
    /// <summary>
    /// method to process ws message
    /// </summary>
    /// <param name="message">the message</param>
    public override void HandleBroadcastStream(ServerBroadcast message)
    {
        // Broadcasts reach every live view model, so only the page currently shown reacts to them.
        if (ViewProvider.CurrentView?.BindingContext != this) return;

        // action jika pesan getState
        if (message.Context.Equals(RemoteCommandPaths.Joystick.GetState, StringComparison.OrdinalIgnoreCase) && message.MessageType == MessageType.Object)
        {
            Handle(message.Payload);
            return;
        }
    }
    /// <summary>
    /// get page state from server that operates the station
    /// </summary>
    /// <returns></returns>
    private async Task GetPageState()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.Joystick.GetState);
    }
    /// <summary>
    /// send command to turn to direction specified
    /// </summary>
    /// <param name="direction"></param>
    private async Task TurnToDirection(object? direction)
    {
        // The direction parameter is sent as its string form, or null when the command has no
        // parameter.
        RequestResult = await m_webSocketService.SendCommand(RemoteCommandPaths.Joystick.TurnToDirection, direction?.ToString());
    }
    /// <summary>
    /// send command to stop turning to direction
    /// </summary>
    private async Task TurnToDirectionStop()
    {
        RequestResult = await m_webSocketService.SendCommand(RemoteCommandPaths.Joystick.TurnToDirectionStop);
    }
    /// <summary>
    /// send command to turn laser on or off
    /// </summary>
    private async Task TurnLaserOn()
    {
        RequestResult = await m_webSocketService.SendCommand(RemoteCommandPaths.Joystick.TurnLaserOn);
    }
    /// <summary>
    /// send command to toggle to close dialog
    /// </summary>
    private async Task CloseJoystickDialog()
    {
        // The close notice is awaited before navigating away, so it is sent while this page is
        // still current.
        await m_webSocketService.SendCommand(RemoteCommandPaths.Joystick.JoystickDialogClose);
        ViewProvider.GoBack();
    }
    /// <summary>
    /// handler for response from ws, get the payload and set
    /// </summary>
    /// <param name="messagePayload"></param>
    private void Handle(object messagePayload)
    {
        try
        {
            // The cast throws when the payload is not a JObject; the catch shows the error and
            // leaves the page waiting.
            JObject result = (JObject)messagePayload;
            // Written to the field, not the property, so no change notification fires until the
            // payload has been checked for null below.
            m_joystickDto = result.ToObject<JoystickPageDto>();
        }
        catch (Exception ex)
        {
            ShowErrorMessage(ex);
            return;
        }
        // handler to get message from server.
        if (JoystickDto is null)
        {
            return;
        }
        // Assigning through the property also sends SetTurningSpeed back to the server, so every
        // state message echoes the received speed once.
        TurningSpeed = JoystickDto.TurningSpeed;
        // Raised here because the field was set directly above, bypassing the JoystickDto setter.
        OnPropertyChanged(nameof(JoystickDto));
        ViewProvider.CurrentViewDto = JoystickDto;
        IsJoystickEnabled = JoystickDto.IsJoystickEnabled;
        TotalStationStateText = JoystickDto.TotalStationStateText;
        // The waiting indicator only clears after a non-null state has been applied; a failed or
        // null payload leaves it set.
        IsWaitingData = false;
    }
}
