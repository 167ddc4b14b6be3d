/*
 * Keeps the third relocation wizard page in sync with a remote server over a web socket. It asks
 * the server for the page state on entry, and the server's GetState broadcast reaches Handle,
 * which copies the received DTO into the bindable properties. User edits go through the property
 * setters, which parse the text where needed and send one command per field. The shared
 * m_isRemoteSetted flag is raised only while Handle applies server values, so those assignments
 * update the UI without echoing commands back to the server.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using Pririzo.Web;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions.PririzoDesktop;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.RelocationWizard;

public class RelocationWizardPage3VM : RelocationWizardPageBase
{    
    private IRelocationWizardPage3Dto m_relocationWizardPage3Dto;
    private string m_numberSets;
    private bool m_isTwoFaces;
    private bool m_useJoystick;
    private bool m_aimManually;
    private string m_pointId;
    private KeyValuePair<string, string> m_selectedPrismType;
    private string m_posChainage;
    private string m_posHor;
    private string m_posVert;
    /// <summary>
    /// True only inside Handle while server values are being copied in; every setter checks it
    /// before sending a command.
    /// </summary>
    private bool m_isRemoteSetted;
    
    public IRelocationWizardPage3Dto RelocationWizardPage3Dto
    {
        get
        {
            return m_relocationWizardPage3Dto;
        }
        set
        {
            m_relocationWizardPage3Dto = value;
            OnPropertyChanged();
        }
    }

    public bool IsTwoFaces
    {
        get
        {
            return m_isTwoFaces;
        }
        set
        {
            // SetProperty returns false when the value is unchanged, so re-assigning the same
            // value sends nothing.
            if (SetProperty(ref m_isTwoFaces, value)
                && !m_isRemoteSetted)
            {
                SetTwoFace(m_isTwoFaces);
            }
        }
    }

    public string NumberSets
    {
        get
        {
            return m_numberSets;
        }
        set
        {
            if (SetProperty(ref m_numberSets, value)
                && !m_isRemoteSetted)
            {
                // Text is parsed with invariant culture, so "3" sends 3, while an empty or
                // non-numeric entry such as "abc" sends 0 instead of being rejected.
                bool isParsed = int.TryParse(m_numberSets, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out int nSets);
                SetNumberSets(isParsed ? nSets : 0);
            }
        }
    }

    public bool AimManually
    {
        get
        {
            return m_aimManually;
        }
        set
        {
            // Runs before the change check and whatever the remote flag is, so any assignment,
            // Handle's included, updates the waiting state. Handle then overwrites that state at
            // its end.
            IsWaitingData = value;
            if (SetProperty(ref m_aimManually, value)
                 && !m_isRemoteSetted)
            {
                // Writes the backing field directly, bypassing the UseJoystick setter, so manual
                // aiming turns joystick use on or off locally without sending SetJoystickUsage.
                // Only SetAimManually goes to the server.
                m_useJoystick = m_aimManually;
                OnPropertyChanged(nameof(UseJoystick));
                SetAimManually(m_aimManually);
            }
        }
    }

    public bool UseJoystick
    {
        get
        {
            return m_useJoystick;
        }
        set
        {
            if (SetProperty(ref m_useJoystick, value)
                 && !m_isRemoteSetted)
            {
                SetJoystickUsage(m_useJoystick);
                // Only notifies bindings that read from the DTO. The DTO itself is not changed
                // here.
                OnPropertyChanged(nameof(RelocationWizardPage3Dto));
            }
        }
    }

    public string PointId 
    {
        get
        {
            return m_pointId;
        }
        set
        {
            if (SetProperty(ref m_pointId, value)
                && !m_isRemoteSetted)
            {
                SetPointId(m_pointId);
            }
        }
    }

    public KeyValuePair<string, string> SelectedPrismType
    {
        get
        {
            return m_selectedPrismType;
        }
        set
        {
            // A pair with an empty Value is ignored, including the default pair that
            // FirstOrDefault returns in Handle when no available type matches, so the previous
            // selection stays.
            if (string.IsNullOrEmpty(value.Value))
            {
                return;
            }

            if (SetProperty(ref m_selectedPrismType, value)
                && !m_isRemoteSetted)
            {
                SetPrismType(m_selectedPrismType);
            }
        }
    }

    public string PosChainage
    {
        get
        {
            return m_posChainage;
        }
        set
        {
            if (SetProperty(ref m_posChainage, value)
                 && !m_isRemoteSetted)
            {
                // NumberStyles.Float accepts a decimal point and an exponent but not a group
                // separator, so "12.5" sends 12.5, while "12,5" fails to parse and sends 0.
                bool isParsed = double.TryParse(m_posChainage, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double posChainage);
                SetPosChainage(isParsed ? posChainage : 0);
            }
        }
    }

    public string PosHor
    {
        get
        {
            return m_posHor;
        }
        set
        {
            if (SetProperty(ref m_posHor, value)
                 && !m_isRemoteSetted)
            {
                bool isParsed = double.TryParse(m_posHor, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double posHor);
                SetPosHor(isParsed ? posHor : 0);
            }
        }
    }

    public string PosVert
    {
        get
        {
            return m_posVert;
        }
        set
        {
            if (SetProperty(ref m_posVert, value)
                && !m_isRemoteSetted)
            {
                bool isParsed = double.TryParse(m_posVert, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double posVert);
                SetPosVert(isParsed ? posVert : 0);
            }
        }
    }

    public RelocationWizardPage3VM(IWebSocketService webSocketService, IViewProvider viewProvider)
        : base(webSocketService, viewProvider)
    {
    }

    public override async void InitializeViewModel(object param)
    {
        // Runs while the remote flag is false, so a previously non-empty point id is cleared and
        // an empty id is sent to the server before the state is requested.
        PointId = string.Empty;
        IsWaitingData = true;
        base.InitializeViewModel(param);
        // The async void method returns to its caller at this await. The page state arrives later
        // as a broadcast handled by HandleBroadcastStream.
        await GetPageState();
    }
  
    public override async void InitializeOnGoBackViewModel()
    {
        IsWaitingData = true;
        // The state request is awaited here before the base go-back initialisation runs.
        await GetPageState();
        base.InitializeOnGoBackViewModel();
    }

    public override bool CleanUpOnGoBack()
    {
        return IsPreviousCommandEnabled();
    }

    public override bool IsNextCommandEnabled()
    {
        return m_relocationWizardPage3Dto is { NextCommandEnabled: true };
    }

    public override void NextPage()
    {
        base.NextPage();

        // The joystick choice picks the next page: page 3B when it is on, otherwise page 4.
        ViewProvider.ChangeView(UseJoystick
                                    ? VersionManager.PagesMapper[VersionManager.RelocationWizardPage3BKey]
                                    : VersionManager.PagesMapper[VersionManager.RelocationWizardPage4Key]);
    }

    public override bool IsPreviousCommandEnabled()
    {
        return m_relocationWizardPage3Dto is { PreviousCommandEnabled: true };
    }

    public override void HandleBroadcastStream(ServerBroadcast message)
    {
        // Broadcasts are ignored unless this view model is bound to the view currently shown, so
        // an inactive page keeps its last state.
        if (ViewProvider.CurrentView?.BindingContext != this)
        {
            return; 
        }

        if (message.Context.Equals(RemoteCommandPaths.Relocation.Page3.GetState, StringComparison.OrdinalIgnoreCase)
            && message.MessageType == MessageType.Object)
        {
            Handle(message.Payload);
        }
    }

    private async Task GetPageState()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page3.GetState);
    }

    private void SetTwoFace(bool isTwoFaces)
    {
        // SendCommand is not awaited here, so the setter that calls it returns without waiting for
        // the send.
        m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page3.SetTwoFaces,isTwoFaces);
    }

    private void SetNumberSets(int numberSets)
    {
        m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page3.SetNumberSets, numberSets);
    }

    private void SetJoystickUsage(bool useJoystick)
    {
        m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page3.SetJoystickUsage, useJoystick);
    }

    private void SetAimManually(bool aimManually)
    {
        m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page3.SetAimManually, aimManually);
    }

    private void SetPointId(string pointId)
    {
        m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page3.SetPointId, pointId);
    }

    private void SetPrismType(KeyValuePair<string, string> prismType)
    {
        // Only the pair's Key goes to the server; the Value is used solely by the empty-value
        // check in SelectedPrismType.
        m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page3.SetPrismType, prismType.Key);
    }

    private void SetPosChainage(double posChainage)
    {
        m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page3.SetPosChainage, posChainage);
    }

    private void SetPosHor(double posHor)
    {
        m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page3.SetPosHor, posHor);
    }

    private void SetPosVert(double posVert)
    {
        m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page3.SetPosVert, posVert);
    }

    private  void Handle(object messagePayload)
    {
        try
        {

            // A payload that is not a JObject throws an InvalidCastException here. It is shown as
            // an error, and the state stays untouched.
            JObject wizardDto = (JObject)messagePayload;
            // The backing field is assigned directly, so no change notification is raised until
            // the later explicit OnPropertyChanged.
            m_relocationWizardPage3Dto = wizardDto.ToObject<RelocationWizardPage3Dto>();
        }
        catch (Exception exception)
        {
            ShowErrorMessage(exception);
            return;
        }

        if (RelocationWizardPage3Dto == null)
        {
            return;
        }
        else if (CanBeCancel(RelocationWizardPage3Dto))
        {
            // When CanBeCancel reports true, nothing from this DTO is applied to the page.
            return;
        }
        // From here until the flag is cleared, the property assignments below only update local
        // state and raise change notifications.
        m_isRemoteSetted = true;
        ViewProvider.CurrentViewDto = RelocationWizardPage3Dto;

        OnPropertyChanged(nameof(RelocationWizardPage3Dto));
        
        PointId = RelocationWizardPage3Dto.PointId?.Value;
        IsTwoFaces = RelocationWizardPage3Dto.IsTwoFaces;
        // Numbers are turned back into invariant strings so the setters' invariant parsing would
        // read them the same way. A missing value yields null.
        NumberSets = RelocationWizardPage3Dto.NumberSets?.Value.ToInvariantString();
        AimManually = RelocationWizardPage3Dto.AimManually;
        // Assigned after AimManually so that the server's joystick value wins. The AimManually
        // mirror is skipped because the remote flag is set.
        UseJoystick = RelocationWizardPage3Dto.UseJoystick;

        SelectedPrismType = RelocationWizardPage3Dto.AvailablePrismTypes.FirstOrDefault(apt => { return apt.Key == RelocationWizardPage3Dto.SelectedPrismType.Key; });
        
        PosChainage = RelocationWizardPage3Dto.PosChainage?.Value.ToInvariantString();
        PosHor = RelocationWizardPage3Dto.PosHor?.Value.ToInvariantString();
        PosVert = RelocationWizardPage3Dto.PosVert?.Value.ToInvariantString();
        // Raised unconditionally because the setter skips both unchanged and empty-valued pairs,
        // which would otherwise leave the binding without a refresh.
        OnPropertyChanged(nameof(SelectedPrismType));

        m_isRemoteSetted = false;

        (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
        (PreviousCommand as RelayCommand)?.NotifyCanExecuteChanged();

        // The page keeps waiting as long as the server enables neither navigation direction.
        if (RelocationWizardPage3Dto.NextCommandEnabled || RelocationWizardPage3Dto.PreviousCommandEnabled)
        {
            IsWaitingData = false;
        }
        else
        {
            IsWaitingData = true;
        }
    }
}
