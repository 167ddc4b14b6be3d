/*
 * Runs the wizard's joystick pages. On initialise it asks the remote for the page state. It copies
 * the GetState broadcast into bindable properties, and it sends turn, stop and turning-speed
 * commands over the web socket. Broadcasts are ignored unless this instance is the binding context
 * of the current view. While a received state is applied, m_hasRemoteBeenSet stops the
 * TurningSpeed setter from sending the value back. NextPage picks the next wizard page from the
 * current view key.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;
using Pririzo.Web.WebSockets;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard;

public class FreeStationingWizardJoystickPageVM : FreeStationingWizardPageBase
{
	private int m_turningSpeed;
	private IJoystickPageDto m_joystickDto;
	/// <summary>
	/// True only while Handle copies a received state into the properties, so that remote values
	/// are not sent back as SetTurningSpeed commands.
	/// </summary>
	private bool m_hasRemoteBeenSet;
	private bool m_isJoystickEnabled;

	public ICommand TurnToDirectionCommand { get; }

	public ICommand TurnToDirectionStopCommand { get; }

	public FreeStationingWizardJoystickPageVM(
		IWebSocketService webSocketService,
		IViewProvider viewProvider)
		: base(webSocketService, viewProvider)
	{
		// The command parameter is converted to a string and sent as the direction; a null
		// parameter sends null.
		TurnToDirectionCommand = new RelayCommand<object>(
			async sender => await TurnToDirection(sender),
			_ => true);
		TurnToDirectionStopCommand = new RelayCommand(async () => await TurnToDirectionStop(), () => true);
	}

	public bool IsJoystickEnabled
	{
		get => m_isJoystickEnabled;
		set => SetProperty(ref m_isJoystickEnabled, value, dependentProperties: "IsJoystickEnabled");
	}

	public int TurningSpeed
	{
		get => m_turningSpeed;
		set
		{
			// Sends only when the value actually changed and the change did not come from a
			// received state.
			if (SetProperty(ref m_turningSpeed, value, dependentProperties: "TurningSpeed") && !m_hasRemoteBeenSet)
				m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.JoystickPage.SetTurningSpeed, TurningSpeed);
		}
	}
	
	private async Task TurnToDirection(object direction)
	{
		await m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.JoystickPage.TurnToDirection, direction?.ToString());
	}

	private async Task TurnToDirectionStop()
	{
		await m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.JoystickPage.TurnToDirectionStop);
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

	public override async void InitializeViewModel(object param)
	{
		base.InitializeViewModel(param);
		// The joystick stays disabled until the GetState reply sets IsJoystickEnabled from the
		// remote.
		IsJoystickEnabled = false;
		await GetPageState();
	}

	private async Task GetPageState()
	{
		await m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.JoystickPage.GetState);
	}

	public override void NextPage()
	{
		base.NextPage();
		// Joystick page 1 leads to page 2, joystick page 2 leads to page 3, and any other current
		// key leads to page 5.
		if (ViewProvider.CurrentViewKey == VersionManager.FreeStationingWizardJoystickPage1Key)
		{
			ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.FreeStationingWizardPage2Key]);
			return;
		}
		if (ViewProvider.CurrentViewKey == VersionManager.FreeStationingWizardJoystickPage2Key)
		{
			ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.FreeStationingWizardPage3Key]);
			return;
		}
		ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.FreeStationingWizardPage5Key]);
	}

	public override void HandleBroadcastStream(ServerBroadcast message)
	{
		if (!ReferenceEquals(ViewProvider.CurrentView?.BindingContext, this))
			return;

		if (message.Context.Equals(RemoteCommandPaths.FreeStationing.JoystickPage.GetState, StringComparison.OrdinalIgnoreCase) &&
			message.MessageType == MessageType.Object)
			Handle(message.Payload);

		base.HandleBroadcastStream(message);
	}

	private void Handle(dynamic messagePayload)
	{
		try
		{
			var jsonDto = (JObject)messagePayload;
			// The field is assigned directly, so no JoystickDto change notice is raised until the
			// state has passed the null and cancel checks below.
			m_joystickDto = jsonDto.ToObject<JoystickPageDto>();
		}
		catch (Exception ex)
		{
			Console.WriteLine(ex);
			// A payload that fails to convert is written to the console and rethrown, so none of
			// the state below is applied.
			throw;
		}

		if (JoystickDto == null)
			return;

		if (CanBeCancel(JoystickDto))
			return;

		m_hasRemoteBeenSet = true;
		// Set while m_hasRemoteBeenSet is true, so the received speed is not sent back to the
		// remote.
		TurningSpeed = JoystickDto.TurningSpeed;
		OnPropertyChanged(nameof(JoystickDto));

		ViewProvider.CurrentViewDto = JoystickDto;
		IsJoystickEnabled = JoystickDto.IsJoystickEnabled;
		m_hasRemoteBeenSet = false;
	}
}
