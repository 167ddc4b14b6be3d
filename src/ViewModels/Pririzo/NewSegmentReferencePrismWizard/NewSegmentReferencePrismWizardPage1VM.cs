/*
 * Drives the first page of a wizard whose values are held on a remote side reached through a
 * WebSocket service. Each user edit to a bound property is sent at once as its own command, with
 * numeric text parsed first. The current state comes back as a GetState broadcast. Handle
 * deserializes it into a DTO and copies it into the properties while m_isRemoteSet is true, so
 * those assignments are not sent back as commands. Initialization requests that state and sets
 * IsWaitingData, which only a later broadcast clears.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions.PririzoDesktop;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.NewSegmentReferencePrismWizard;

public class NewSegmentReferencePrismWizardPage1VM : NewSegmentReferencePrismWizardPageBase
{
    #region Private Fields

    /// <summary>
    /// Last state received from the remote side. It is null until the first GetState broadcast is
    /// handled, and while it is null both navigation checks return false.
    /// </summary>
    private INewSegmentReferencePrismWizardPage1Dto m_newSegmentReferencePrismWizardPage1Dto;

    /// <summary>
    /// Numeric values are kept here as the text shown in the view and are parsed only when a setter
    /// sends them.
    /// </summary>
    private string m_numberSets;
    private bool m_isTwoFaces;
    private bool m_useJoystick;
    private bool m_aimManually;
    private string m_pointId;
    private KeyValuePair<string, string> m_selectedPrismType;
    private string m_posChainage;
    private string m_posHor;
    private string m_posVert;
    private string m_ringNumber;

    #endregion Private Fields

    #region Public Constructors

    public NewSegmentReferencePrismWizardPage1VM(
        IWebSocketService webSocketService,
        IViewProvider viewProvider)
        : base(webSocketService, viewProvider) { }

    #endregion Public Constructors

    #region Public Properties

    public override bool IsFirstPage => true;

    /// <summary>
    /// The setter raises the change even when the same instance is assigned. Handle and the
    /// UseJoystick setter also raise it directly, so bindings into the DTO re-read it.
    /// </summary>
    public INewSegmentReferencePrismWizardPage1Dto NewSegmentReferencePrismWizardPage1Dto
    {
        get => m_newSegmentReferencePrismWizardPage1Dto;
        set
        {
            m_newSegmentReferencePrismWizardPage1Dto = value;
            OnPropertyChanged(nameof(NewSegmentReferencePrismWizardPage1Dto));
        }
    }

    public bool IsTwoFaces
    {
        get => m_isTwoFaces;
        set
        {
            // Every setter below follows this pattern: an unchanged value sends nothing, and so
            // does a value copied in by Handle while m_isRemoteSet is true, which keeps received
            // state from being echoed back.
            if (!SetProperty(ref m_isTwoFaces, value))
                return;
            if (m_isRemoteSet)
                return;
            SetTwoFace(m_isTwoFaces);
        }
    }

    public string NumberSets
    {
        get => m_numberSets;
        set
        {
            if (!SetProperty(ref m_numberSets, value))
                return;
            if (m_isRemoteSet)
                return;
            // Text that does not parse as an int is sent as 0. For example, "3" sends 3, while ""
            // or "abc" sends 0, and the field keeps the typed text.
            SetNumberSets(int.TryParse(m_numberSets, out int numberSets) ? numberSets : 0);
        }
    }

    public bool AimManually
    {
        get => m_aimManually;
        set
        {
            // To prevent the last interaction with buttons while waiting for points to be ready, set the value of this property before changing it.
            IsWaitingData = value;

            // IsWaitingData is updated above before these early returns, so it follows every
            // assignment, including unchanged ones and ones made by Handle.
            if (!SetProperty(ref m_aimManually, value))
                return;
            if (m_isRemoteSet)
                return;
            // The joystick flag is forced through its field rather than the UseJoystick setter, so
            // no SetJoystickUsage command is sent. Only the view is notified.
            m_useJoystick = m_aimManually;
            OnPropertyChanged(nameof(UseJoystick));
            SetAimManually(m_aimManually);
        }
    }

    public bool UseJoystick
    {
        get => m_useJoystick;
        set
        {
            if (!SetProperty(ref m_useJoystick, value))
                return;
            if (m_isRemoteSet)
                return;
            SetJoystickUsage(m_useJoystick);
            // Lets bindings into the DTO refresh after a local joystick change, although the DTO
            // object itself is unchanged until the next broadcast.
            OnPropertyChanged(nameof(NewSegmentReferencePrismWizardPage1Dto));
        }
    }

    public string PointId
    {
        get => m_pointId;
        set
        {
            if (!SetProperty(ref m_pointId, value))
                return;
            if (m_isRemoteSet)
                return;
            SetPointId(m_pointId);
        }
    }

    public string RingNumber
    {
        get => m_ringNumber;
        set
        {
            if (!SetProperty(ref m_ringNumber, value))
                return;
            if (m_isRemoteSet)
                return;
            SetRingNumber(m_ringNumber);
        }
    }

    public KeyValuePair<string, string> SelectedPrismType
    {
        get => m_selectedPrismType;
        set
        {
            // Pairs with an empty Value are ignored. This includes the default pair that Handle's
            // FirstOrDefault returns when no available type matches, so the previous selection
            // stays.
            if (string.IsNullOrEmpty(value.Value))
                return;
            if (!SetProperty(ref m_selectedPrismType, value))
                return;
            if (m_isRemoteSet)
                return;
            SetPrismType(m_selectedPrismType);
        }
    }

    public string PosChainage
    {
        get => m_posChainage;
        set
        {
            if (!SetProperty(ref m_posChainage, value))
                return;
            if (m_isRemoteSet)
                return;
            // Parsed with the invariant culture and NumberStyles.Number, so "1,234.5" sends 1234.5
            // and unparseable text sends 0. PosHor and PosVert below work the same way.
            SetPosChainage(double.TryParse(m_posChainage, NumberStyles.Number, CultureInfo.InvariantCulture, out double posChainage) ? posChainage : 0d);
        }
    }

    public string PosHor
    {
        get => m_posHor;
        set
        {
            if (!SetProperty(ref m_posHor, value))
                return;
            if (m_isRemoteSet)
                return;
            SetPosHor(double.TryParse(m_posHor, NumberStyles.Number, CultureInfo.InvariantCulture, out double posHor) ? posHor : 0d);
        }
    }

    public string PosVert
    {
        get => m_posVert;
        set
        {
            if (!SetProperty(ref m_posVert, value))
                return;
            if (m_isRemoteSet)
                return;
            SetPosVert(double.TryParse(m_posVert, NumberStyles.Number, CultureInfo.InvariantCulture, out double posVert) ? posVert : 0d);
        }
    }

    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// Callers cannot await this async void method, so IsWaitingData stays true until Handle
    /// processes the state broadcast. Coming from null, clearing PointId counts as a change, so
    /// unless m_isRemoteSet is set it also sends an empty SetPointId.
    /// </summary>
    public override async void InitializeViewModel(
        object param)
    {
        PointId = string.Empty;
        IsWaitingData = true;

        base.InitializeViewModel(param);
        await GetPageState();
    }

    /// <summary>
    /// On returning to this page, the state request is awaited before the base call. Initialization
    /// does the reverse and runs base first.
    /// </summary>
    public override async void InitializeOnGoBackViewModel()
    {
        IsWaitingData = true;

        await GetPageState();

        base.InitializeOnGoBackViewModel();
    }

    /// <summary>
    /// Clean-up on going back is allowed exactly when the remote side enables Previous.
    /// </summary>
    public override bool CleanUpOnGoBack()
        => IsPreviousCommandEnabled();

    public override bool IsNextCommandEnabled()
        => m_newSegmentReferencePrismWizardPage1Dto is not null && m_newSegmentReferencePrismWizardPage1Dto.NextCommandEnabled;

    /// <summary>
    /// Base navigation runs first. The target view then depends on the joystick flag: the joystick
    /// page when UseJoystick is true, otherwise page 2.
    /// </summary>
    public override void NextPage()
    {
        base.NextPage();
        ViewProvider.ChangeView(UseJoystick ? VersionManager.PagesMapper[VersionManager.NewSegmentReferencePrismWizardJoystickPageKey] : VersionManager.PagesMapper[VersionManager.NewSegmentReferencePrismWizardPage2Key]);
    }

    public override bool IsPreviousCommandEnabled()
        => m_newSegmentReferencePrismWizardPage1Dto is not null && m_newSegmentReferencePrismWizardPage1Dto.PreviousCommandEnabled;

    /// <summary>
    /// Ignored unless this instance is the binding context of the current view, so a page that is
    /// not shown keeps its state. After that, only this page's GetState context (compared
    /// case-insensitively) with an object payload is handled.
    /// </summary>
    public override void HandleBroadcastStream(ServerBroadcast message)
    {
        if (!ReferenceEquals(ViewProvider.CurrentView?.BindingContext, this))
            return;

        if (message.Context.Equals(RemoteCommandPaths.NewSegmentReferencePrism.Page1.GetState, StringComparison.OrdinalIgnoreCase)
            && message.MessageType is MessageType.Object)
            Handle(message.Payload);
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Only sends the request. The answer is applied when its broadcast reaches Handle, not when
    /// this task completes.
    /// </summary>
    private async Task GetPageState()
        => await m_webSocketService
            .SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Page1.GetState);

    /// <summary>
    /// Each sender below passes one value under its own command path. The returned task is not
    /// awaited, so the calling setter returns before the send finishes.
    /// </summary>
    private void SetTwoFace(
        bool isTwoFaces)
        => m_webSocketService
            .SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Page1.SetTwoFaces, isTwoFaces);

    private void SetNumberSets(
        int numberSets)
        => m_webSocketService
            .SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Page1.SetNumberSets, numberSets);

    private void SetJoystickUsage(
        bool useJoystick)
        => m_webSocketService
            .SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Page1.SetJoystickUsage, useJoystick);

    private void SetAimManually(
        bool aimManually)
        => m_webSocketService
            .SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Page1.SetAimManually, aimManually);

    private void SetPointId(
        string pointId)
        => m_webSocketService
            .SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Page1.SetPointId, pointId);

    private void SetRingNumber(
        string ringNumber)
        => m_webSocketService
            .SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Page1.SetRingNumber, ringNumber);

    /// <summary>
    /// Only the key is sent, and Handle also matches the selection in the reply by key.
    /// </summary>
    private void SetPrismType(
        KeyValuePair<string, string> prismType)
        => m_webSocketService
            .SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Page1.SetPrismType, prismType.Key);

    private void SetPosChainage(
        double posChainage)
        => m_webSocketService
            .SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Page1.SetPosChainage, posChainage);

    private void SetPosHor(
        double posHor)
        => m_webSocketService
            .SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Page1.SetPosHor, posHor);

    private void SetPosVert(
        double posVert)
        => m_webSocketService
            .SendCommand(RemoteCommandPaths.NewSegmentReferencePrism.Page1.SetPosVert, posVert);

    /// <summary>
    /// A payload that is not an object is ignored. If deserialization fails, the error is shown and
    /// the previous DTO stays, because the assignment never runs.
    /// </summary>
    private void Handle(
        object messagePayload)
    {
        try
        {
            if (messagePayload is not JObject payload)
                return;
            NewSegmentReferencePrismWizardPage1Dto = payload.ToObject<NewSegmentReferencePrismWizardPage1Dto>();
        }
        catch (Exception ex)
        {
            ShowErrorMessage(ex);
            return;
        }

        if (NewSegmentReferencePrismWizardPage1Dto is null)
            return;

        // When CanBeCancel returns true, the new DTO is kept but no property is copied and
        // m_isRemoteSet is never raised.
        if (CanBeCancel(NewSegmentReferencePrismWizardPage1Dto))
            return;

        // From here on, each property assignment updates the view without sending a command.
        // IsWaitingData still follows the AimManually value.
        m_isRemoteSet = true;
        ViewProvider.CurrentViewDto = NewSegmentReferencePrismWizardPage1Dto;
        OnPropertyChanged(nameof(NewSegmentReferencePrismWizardPage1Dto));

        // Numbers become invariant text, so the setters' invariant parsing would read them back
        // unchanged.
        PointId = NewSegmentReferencePrismWizardPage1Dto.PointId.Value;
        RingNumber = NewSegmentReferencePrismWizardPage1Dto.RingNumber.Value.ToInvariantString();
        IsTwoFaces = NewSegmentReferencePrismWizardPage1Dto.IsTwoFaces;
        NumberSets = NewSegmentReferencePrismWizardPage1Dto.NumberSets.Value.ToInvariantString();
        AimManually = NewSegmentReferencePrismWizardPage1Dto.AimManually;
        UseJoystick = NewSegmentReferencePrismWizardPage1Dto.UseJoystick;
        // Picks the entry from AvailablePrismTypes that has the selected key, so the selection is
        // one of the offered items. With no match the default pair results, and the setter ignores
        // it.
        SelectedPrismType = NewSegmentReferencePrismWizardPage1Dto.AvailablePrismTypes.FirstOrDefault(apt => apt.Key == NewSegmentReferencePrismWizardPage1Dto.SelectedPrismType.Key);
        PosChainage = NewSegmentReferencePrismWizardPage1Dto.PosChainage.Value.ToInvariantString();
        PosHor = NewSegmentReferencePrismWizardPage1Dto.PosHor.Value.ToInvariantString();
        PosVert = NewSegmentReferencePrismWizardPage1Dto.PosVert.Value.ToInvariantString();

        // Raised unconditionally so that the view re-reads the selection even when the setter
        // returned early.
        OnPropertyChanged(nameof(SelectedPrismType));

        // Cleared before the commands requery, so user edits after this point are sent again.
        m_isRemoteSet = false;

        (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
        (PreviousCommand as RelayCommand)?.NotifyCanExecuteChanged();

        // This must follow the AimManually assignment above, which overwrote IsWaitingData.
        // Waiting ends only when Next is enabled or a measurement has started or is in progress.
        // Otherwise a later broadcast has to end it.
        if (NewSegmentReferencePrismWizardPage1Dto.NextCommandEnabled
            || NewSegmentReferencePrismWizardPage1Dto.MeasurementState is global::Pririzo.TpsLib.MeasurementState.Start or global::Pririzo.TpsLib.MeasurementState.WorkInProgress)
            IsWaitingData = false;
    }

    #endregion Private Methods
}
