/*
 * Runs the first free stationing wizard page. On initialise it asks the remote for the page state
 * and copies the GetState broadcast into bindable properties. Each user edit goes back to the
 * remote as a web socket command: measurement mode, two faces, number of sets, joystick use, and
 * added or toggled backsight prisms. While a received state is applied, m_isRemoteSet stops most
 * setters from sending values back. The chosen mode and joystick use are copied into
 * m_wizardMeasurementMode and m_wizardUseJoystick, which NextPage methods use to pick the next
 * page. A GoToPage broadcast switches the view directly.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CyveLia.Service;
using Newtonsoft.Json.Linq;
using CyveLia.Extensions;
using CyveLia.Extensions.PririzoDesktop;
using CyveLia.Models;
using CyveLia.ViewModels.Pririzo.FreeStationingWizard.Dtos;
using CyveLia.ViewModels.Pririzo.OrientationWizard;
using CyveLia.Views.Service;
using Pririzo.Web.WebSockets;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard;

public class FreeStationingWizardPage1VM : FreeStationingWizardPageBase
{
	private List<PrismMeasurementListItemDto> m_backsightPrismList;
	private IFreeStationingWizardPage1Dto m_freeStationingWizardPage1Dto;
	/// <summary>
	/// Bound list that Handle clears and refills from each received state; its OnItemModified event
	/// forwards IsToBeMeasured toggles to the remote.
	/// </summary>
	private ObservableCollectionExt<PrismMeasurementListItemDto> m_backsightPrisms;
	/// <summary>
	/// Holds the number of sets as text; the setter parses it and writes back the normalised
	/// number.
	/// </summary>
	private string m_numberSets;

	private bool m_isTwoFaces;
	private bool m_useJoystick;

	private bool m_otherPrismsExist;
	private PrismMeasurementListItemDto m_otherSelectedPrism;

	private MeasurementMode m_measurementMode;
	private bool m_isMeasurementModeVisible;

	private bool m_isBacksightPrismCountValid;
	private string m_backsightPrismCountInvalidText;

	public ICommand AddPrismCommand { get; }

	public FreeStationingWizardPage1VM(IWebSocketService webSocketService, IViewProvider viewProvider)
		: base(webSocketService, viewProvider)
	{
		// The command's can-execute state is re-evaluated whenever OtherSelectedPrism changes.
		AddPrismCommand = new RelayCommand(AddPrismMethod, () => OtherSelectedPrism != null);
		m_backsightPrisms = new ObservableCollectionExt<PrismMeasurementListItemDto>();

		// Holds one display string for each MeasurementMode value, in the enum's declaration
		// order.
		MeasurementModesList = GetMeasurementModesList();

		// default values
        MeasurementMode = MeasurementMode.UpdateCurrentStation;

        BacksightPrismList = new List<PrismMeasurementListItemDto>()
		{
			new PrismMeasurementListItemDto()
			{
				DeviationX = "devx",
				DeviationXValid = false,
				DeviationY = "devy",
				DeviationYValid = false,
				DeviationZ = "devz",
				DeviationZValid = false,
				HCorrection = "hcor",
				HCorrectionValid = false,
				IsChecked = true,
				IsMeasuredFirst = true,
				PointID = "pointid",
			}
		};
	}

	public override bool IsFirstPage => true;

	public IFreeStationingWizardPage1Dto FreeStationingWizardPage1Dto
	{
		get => m_freeStationingWizardPage1Dto;
		set
		{
			m_freeStationingWizardPage1Dto = value;
			OnPropertyChanged(nameof(FreeStationingWizardPage1Dto));
			OnPropertyChanged(nameof(BacksightPrisms));
		}
	}

	public MeasurementMode MeasurementMode
	{
		get => m_measurementMode;
		set
		{
			// Runs for user and remote changes alike. The mode is sent and copied to
			// m_wizardMeasurementMode. Choosing UpdateCurrentStation also turns joystick use off,
			// because the joystick option is only shown for NewStation.
			if (SetProperty(ref m_measurementMode, value, dependentProperties: nameof(MeasurementMode)))
			{
				SetMeasurementMode(m_measurementMode);
				m_wizardMeasurementMode = m_measurementMode;
				OnPropertyChanged(nameof(IsUseJoystickVisible));
				if(MeasurementMode == MeasurementMode.UpdateCurrentStation)
					UseJoystick = false;
			}
		}
	}

	public bool IsMeasurementModeVisible
	{
		get => m_isMeasurementModeVisible;
		set => SetProperty(ref m_isMeasurementModeVisible, value, dependentProperties: nameof(IsMeasurementModeVisible));
	}

	public List<string> MeasurementModesList { get; }

	public bool IsUseJoystickVisible => MeasurementMode == MeasurementMode.NewStation;

	public ObservableCollectionExt<PrismMeasurementListItemDto> BacksightPrisms
	{
		get => m_backsightPrisms;
		set
		{
			m_backsightPrisms = value;
			OnPropertyChanged(nameof(BacksightPrisms));
		}
	}

	public List<PrismMeasurementListItemDto> BacksightPrismList
	{
		get => m_backsightPrismList;
		set => SetProperty(ref m_backsightPrismList, value, dependentProperties: nameof(BacksightPrismList));
	}

	public bool IsTwoFaces
	{
		get => m_isTwoFaces;
		set
		{
			// Only a user change is sent; during Handle, m_isRemoteSet keeps the received value
			// local.
			if (SetProperty(ref m_isTwoFaces, value, dependentProperties: nameof(IsTwoFaces))
				&& !m_isRemoteSet)
				SetTwoFace(m_isTwoFaces);
		}
	}

	public string NumberSets
	{
		get => m_numberSets;
		set
		{
			if (SetProperty(ref m_numberSets, value, dependentProperties: nameof(NumberSets))
				&& !m_isRemoteSet)
			{
				int parsed;
				// Text that does not parse, for example "abc", is sent as 0. NumberStyles.Number
				// accepts group separators, so "1,000" is sent as 1000.
				SetNumberSets(int.TryParse(m_numberSets, NumberStyles.Number, CultureInfo.InvariantCulture, out parsed) ? parsed : 0);
			}
		}
	}

	public bool UseJoystick
	{
		get => m_useJoystick;
		set
		{
			if (SetProperty(ref m_useJoystick, value, dependentProperties: nameof(UseJoystick)))
			{
				// The wizard field is updated even for remote values, so NextPage navigation reads
				// the latest applied choice.
				m_wizardUseJoystick = m_useJoystick;
				if (m_isRemoteSet) 
					return;
				
				SetJoystickUsage(m_useJoystick);
				OnPropertyChanged(nameof(FreeStationingWizardPage1Dto));
			}
		}
	}

	public PrismMeasurementListItemDto OtherSelectedPrism
	{
		get => m_otherSelectedPrism;
		set
		{
			m_otherSelectedPrism = value;
			((RelayCommand)AddPrismCommand).NotifyCanExecuteChanged();
		}
	}

	public bool OtherPrismsExist
	{
		get => m_otherPrismsExist;
		set
		{
			SetProperty(ref m_otherPrismsExist, value, dependentProperties: nameof(OtherPrismsExist));
			OnPropertyChanged(nameof(OtherPrismsExist));
		}
	}
	
	public bool IsBacksightPrismCountValid
	{
		get => m_isBacksightPrismCountValid;
		set => SetProperty(ref m_isBacksightPrismCountValid, value, dependentProperties: nameof(IsBacksightPrismCountValid));
	}
	
	public string BacksightPrismCountInvalidText
	{
		get => m_backsightPrismCountInvalidText;
		set => SetProperty(ref m_backsightPrismCountInvalidText, value, dependentProperties: nameof(BacksightPrismCountInvalidText));
	}

	/// <summary>
	/// Moves the selected prism from OtherPrisms into BacksightPrisms, marked to be measured, and
	/// sends its point ID to the remote. Clearing the selection afterwards disables the command
	/// until another prism is chosen.
	/// </summary>
	protected void AddPrismMethod()
	{
		if (OtherSelectedPrism == null)
			return;

		OtherSelectedPrism.IsToBeMeasured = true;
		BacksightPrisms.Add(OtherSelectedPrism);
		m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page1.AddBacksightPrism, OtherSelectedPrism.PointID);
		// Needs a received state: while FreeStationingWizardPage1Dto is null, this line throws.
		FreeStationingWizardPage1Dto.OtherPrisms.Remove(OtherSelectedPrism);
		OtherSelectedPrism = null;
		OtherPrismsCheck();
		OnPropertyChanged(nameof(BacksightPrisms));
		OnPropertyChanged(nameof(FreeStationingWizardPage1Dto));
	}

	private List<string> GetMeasurementModesList()
	{
		var measurementModes = new List<string>();
		foreach (var item in Enum.GetValues(typeof(MeasurementMode)))
			measurementModes.Add(((MeasurementMode)item).ToFriendlyText());

		return measurementModes;
	}

	public override async void InitializeViewModel(object param)
	{
		IsWaitingData = true;
		// The wizard mode is taken only from a FreeStationingWizardMode parameter; any other
		// parameter leaves m_wizardMode as it was.
		if (param is FreeStationingWizardMode mode)
		{
			m_wizardMode = mode;
			m_isWizardModeSet = true;
		}

		OnPropertyChanged(nameof(IsAutomaticFreeStationing));

		base.InitializeViewModel(param);
		await GetPageState();
	}

	private async Task GetPageState()
	{
		await m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page1.GetState);
	}

	public override void InitializeOnGoBackViewModel()
	{
		OnPropertyChanged(nameof(IsAutomaticFreeStationing));
	}

	public override bool IsNextCommandEnabled()
	{
		// False until a state has arrived, because the property pattern does not match null.
		return m_freeStationingWizardPage1Dto is {NextCommandEnabled: true};
	}

	public override void NextPage()
	{
		base.NextPage();
		// UpdateCurrentStation goes straight to page 3. Any other mode goes to joystick page 1 or
		// to page 2, depending on UseJoystick.
		if (m_measurementMode == MeasurementMode.UpdateCurrentStation)
		{
			ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.FreeStationingWizardPage3Key]);
		}
		else
		{
			if (UseJoystick)
				ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.FreeStationingWizardJoystickPage1Key]);
			else
				ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.FreeStationingWizardPage2Key]);
		}
	}

	public override bool IsPreviousCommandEnabled()
	{
		return m_freeStationingWizardPage1Dto is { PreviousCommandEnabled: true };
	}

	public override void HandleBroadcastStream(ServerBroadcast message)
	{
		if (!ReferenceEquals(ViewProvider.CurrentView?.BindingContext, this))
			return;

		if (message.Context.Equals(RemoteCommandPaths.FreeStationing.Page1.GetState, StringComparison.OrdinalIgnoreCase) &&
			message.MessageType == MessageType.Object)
		{
			Handle(message.Payload);
		}
		else if (message.Context.Equals(RemoteCommandPaths.FreeStationing.GoToPage, StringComparison.OrdinalIgnoreCase) &&
			message.MessageType == MessageType.BasicString)
		{
			// The payload string is used directly as the view key.
			if (message.Payload is string key)
				ViewProvider.ChangeView(key);
		}

		base.HandleBroadcastStream(message);
	}

	private void Handle(dynamic messagePayload)
	{
		try
		{
			var jsonDto = (JObject)messagePayload;
			// Assigning through the property raises change notices for the DTO and for
			// BacksightPrisms.
			FreeStationingWizardPage1Dto = jsonDto.ToObject<FreeStationingWizardPage1Dto>();
		}
		catch (Exception ex)
		{
			// A payload that fails to convert shows an error, and the state already held stays in
			// place.
			ShowErrorMessage(ex);
			return;
		}
			
		// Runs before the null check, so a null state sets OtherPrismsExist to false.
		OtherPrismsCheck();

		if (FreeStationingWizardPage1Dto == null)
			return;

		if (CanBeCancel(FreeStationingWizardPage1Dto))
			return;

		// IsWaitingData is cleared only once the remote reports a MeasurementState above zero; it
		// is never set back to true here.
		if (FreeStationingWizardPage1Dto.MeasurementState > 0)
			IsWaitingData = false;

		// The handler is detached while the state is applied and attached again at the end, so
		// this code leaves exactly one subscription.
		BacksightPrisms.OnItemModified -= SightPrismsItemModified;

		// From here to the end, setters that check m_isRemoteSet keep the received values local
		// instead of sending them.
		m_isRemoteSet = true;
		m_backsightPrisms.Clear();

		FreeStationingWizardPage1Dto.BacksightPrisms.ToList().ForEach(y => BacksightPrisms.Add(y));
		// The mode choice is shown only when the remote names a station.
		IsMeasurementModeVisible = !string.IsNullOrEmpty(FreeStationingWizardPage1Dto.StationID);

		OnPropertyChanged(nameof(FreeStationingWizardPage1Dto));
		OnPropertyChanged(nameof(BacksightPrisms));

		MeasurementMode = (MeasurementMode)FreeStationingWizardPage1Dto.MeasurementMode;
		IsTwoFaces = FreeStationingWizardPage1Dto.IsTwoFaces;
		// Requires NumberSets in the state, because .Value throws when it is null.
		NumberSets = FreeStationingWizardPage1Dto.NumberSets.Value.ToInvariantString();
		UseJoystick = FreeStationingWizardPage1Dto.UseJoystick;
		IsBacksightPrismCountValid = FreeStationingWizardPage1Dto.IsBacksightPrismCountValid;
		BacksightPrismCountInvalidText = FreeStationingWizardPage1Dto.BacksightPrismCountInvalidText;

		BacksightPrisms.OnItemModified += SightPrismsItemModified;
		ViewProvider.CurrentViewDto = FreeStationingWizardPage1Dto;

		// NextCommand is asked to re-check whether it can run, now that the new state is in place.
		m_isRemoteSet = false;
		(NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
	}

	private void OtherPrismsCheck()
	{
		// False when the state is null, when its OtherPrisms list is null or when that list is
		// empty.
		OtherPrismsExist = FreeStationingWizardPage1Dto?.OtherPrisms != null && FreeStationingWizardPage1Dto.OtherPrisms.Any();
	}

	private void SightPrismsItemModified(object sender, PropertyChangedEventArgs requestArgs)
	{
		// Only IsToBeMeasured changes are forwarded, sent as a pair of the point ID and the new
		// flag.
		if (sender is PrismMeasurementListItemDto { PointID: var pointID } prism && requestArgs.PropertyName == nameof(prism.IsToBeMeasured))
			m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page1.SetPointWhetherMeasured, new KeyValuePair<string, bool>(pointID, prism.IsToBeMeasured));
	}

	private void SetTwoFace(bool isTwoFaces)
	{
		m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page1.SetTwoFaces, isTwoFaces);
	}

	private void SetNumberSets(int numberSets)
	{
		// The backing field is set directly so the normalised text, for example "0" for bad input,
		// does not trigger another send; the view is then told of it.
		m_numberSets = numberSets.ToInvariantString();
		OnPropertyChanged(nameof(NumberSets));
		m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page1.SetNumberSets, numberSets);
	}

	private void SetJoystickUsage(bool useJoystick)
	{
		m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page1.SetJoystickUsage, useJoystick);
	}

	private void SetMeasurementMode(MeasurementMode measurementMode)
	{
		// Sent as the enum's integer value; Handle casts the received integer back the same way.
		m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page1.SetMeasurementMode, (int)measurementMode);
	}
}
