/*
 * Runs the second free stationing wizard page. On initialise it asks the remote for the page
 * state. When the matching GetState broadcast arrives while this instance is bound to the current
 * view, it stores the state, publishes it as the current view's data and refreshes the Next and
 * Previous commands. The waiting indicator stays on until the remote enables going back. NextPage
 * follows the joystick choice held in m_wizardUseJoystick.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.ViewModels.Pririzo.FreeStationingWizard.Dtos;
using CyveLia.Views.Service;
using Pririzo.Web.WebSockets;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard;

public class FreeStationingWizardPage2VM : FreeStationingWizardPageBase
{
	private IFreeStationingWizardPage2Dto m_freeStationingWizardPage2Dto;

	public FreeStationingWizardPage2VM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService, viewProvider)
	{
		IsWaitingData = true;
	}

	public override bool IsLastPage => false;

	public IFreeStationingWizardPage2Dto FreeStationingWizardPage2Dto
	{
		get => m_freeStationingWizardPage2Dto;
		set
		{
			m_freeStationingWizardPage2Dto = value;
			OnPropertyChanged(nameof(FreeStationingWizardPage2Dto));
		}
	}

	public override async void InitializeViewModel(object param)
	{
		IsWaitingData = true;
		base.InitializeViewModel(param);
		await GetPageState();
	}

	private async Task GetPageState()
	{
		await m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page2.GetState);
	}

	public override bool CleanUpOnGoBack()
	{
		// Gives the same answer as IsPreviousCommandEnabled, so it is false until a state with
		// PreviousCommandEnabled arrives.
		return IsPreviousCommandEnabled();
	}

	public override bool IsNextCommandEnabled()
	{
		return m_freeStationingWizardPage2Dto is {NextCommandEnabled: true};
	}

	public override void NextPage()
	{
		base.NextPage();
		// When m_wizardUseJoystick is set, the next page is joystick page 2; otherwise it is page
		// 3.
		if (m_wizardUseJoystick)
			ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.FreeStationingWizardJoystickPage2Key]);
		else
			ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.FreeStationingWizardPage3Key]);
	}

	public override bool IsPreviousCommandEnabled()
	{
		return m_freeStationingWizardPage2Dto is { PreviousCommandEnabled: true };
	}

	public override void HandleBroadcastStream(ServerBroadcast message)
	{
		if (!ReferenceEquals(ViewProvider.CurrentView?.BindingContext, this))
			return;

		if (message.Context.Equals(RemoteCommandPaths.FreeStationing.Page2.GetState, StringComparison.OrdinalIgnoreCase) &&
			message.MessageType == MessageType.Object)
		{
			Handle(message.Payload);
		}

		base.HandleBroadcastStream(message);
	}

	private void Handle(dynamic messagePayload)
	{
		try
		{
			var jsonDto = (JObject)messagePayload;
			// The field is assigned directly; the change notice follows only after the null and
			// cancel checks pass.
			m_freeStationingWizardPage2Dto = jsonDto.ToObject<FreeStationingWizardPage2Dto>();
		}
		catch (Exception ex)
		{
			// A payload that fails to convert shows an error and keeps the state already held.
			ShowErrorMessage(ex);
			return;
		}
			
		if (FreeStationingWizardPage2Dto == null)
			return;
		if (CanBeCancel(FreeStationingWizardPage2Dto))
			return;

		OnPropertyChanged(nameof(FreeStationingWizardPage2Dto));
		ViewProvider.CurrentViewDto = FreeStationingWizardPage2Dto;

		(NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
		(PreviousCommand as RelayCommand)?.NotifyCanExecuteChanged();
		// IsWaitingData, set in the constructor and on initialise, is cleared only when the remote
		// enables going back.
		if(FreeStationingWizardPage2Dto.PreviousCommandEnabled)
			IsWaitingData = false;
	}
}
