/*
 * Drives the tools menu of a remote machine session: it connects a WebSocket session, logs in,
 * opens the navigation module and then asks the server for the menu state. The state never comes
 * back as a return value; it arrives as a broadcast, which HandleBroadcastObject turns into
 * permission flags, server button flags, PrerequisitesError, IsAnyWizardActive and
 * NavigationState. ButtonStateHandler then derives every Is...Enabled property from those fields,
 * so it must run after any of them change. Most launch commands send a launch request and then
 * either switch to the tool's view or, when PrerequisitesError is set, show it in a dialog whose
 * OK sends an acknowledgement and asks for a fresh state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Db;
using CyveLia.Extensions;
using CyveLia.Interactions.App;
using CyveLia.Interactions.TbmManagement;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Service.ServiceContracts;
using CyveLia.ViewModels.App;
using CyveLia.ViewModels.Service;
using CyveLia.ViewModels.Pririzo.FreeStationingWizard;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo;

/// <summary>
/// Wizard page for the tools menu; going to the previous page ends the remote session rather than
/// only changing the view.
/// </summary>
public class TbmManagementMenuViewModel : ConnectedObservableObject, IWizardPage
{
    /// <summary>
    /// Module identifiers passed to OpenModule: GetNavigationModuleId picks one of the first two
    /// from IsRoadheaderSystem during Connect, and LaunchModule uses the last two.
    /// </summary>
    private static readonly string LdtNavigationModuleId = "Pririzo.NavigationLDT.Views.NavigationUI";
    private static readonly string RhNavigationModuleId = "Pririzo.Roadheader.Views.NavigationUI";
    private static readonly string CoordinateManagerModuleId = "Pririzo.CoordinatePersistenceService.Manager.PersistentCoordinatesManager";
    private static readonly string RingViewerModuleId = "Pririzo.RingBuild.Views.RingViewer";

    public ICommand NavigationStartStopCommand { get; }

    public ICommand LaunchOrientationWizardCommand { get; }

    public ICommand LaunchJoystickCommand { get; }

    public ICommand LaunchRelocationCommand { get; }

    public ICommand LaunchDirectionControlCommand { get; }

    public ICommand LaunchPositionViewCommand { get; }

    public ICommand LaunchNewSegmentReferencePrismCommand { get; }

    public ICommand LaunchSegmentReferencePrismMeasurementCommand { get; }

    public ICommand LaunchNewTunnelTargetPrismCommand { get; }

    public ICommand LaunchTunnelTargetPrismMeasurementCommand { get; }

    public ICommand LaunchFreeStationCommand { get; }

    public ICommand LaunchNewBacksightPrismCommand { get; }

    public ICommand LaunchPositionDeterminationCommand { get; }

    public ICommand LaunchCoordinateManagerCommand { get; }

    public ICommand LaunchRingViewerCommand { get; }

    /// <summary>
    /// Resolved from the localization key on each read, so a language change shows up the next time
    /// the title is read; InitializeOnGoBackViewModel pushes the same key into the view provider.
    /// </summary>
    public override string PageTitle => LanguageHelper.GetStringFromKey("CyveLia.Core.Views.Tools");

    public ICommand ShowSystemStatusCommand { get; set; }

    private IViewProvider m_viewProvider;

    public IViewProvider ViewProvider
    {
        get => m_viewProvider;
        set => SetProperty(ref m_viewProvider, value);
    }

    private TbmConfig m_selectedTbm;

    public TbmConfig SelectedTbm
    {
        get => m_selectedTbm;
        set => SetProperty(ref m_selectedTbm, value);
    }

    private NavigationState m_navigationState;

    public NavigationState NavigationState
    {
        get => m_navigationState;
        set => SetProperty(ref m_navigationState, value);
    }

    private string m_userWarning;

    public string UserWarning
    {
        get => m_userWarning;
        set => SetProperty(ref m_userWarning, value);
    }

    /// <summary>
    /// Set only in HandleBroadcastObject, which clears it first and then copies the server's value;
    /// the launch methods read whatever value the latest state broadcast left here to decide
    /// between opening a page and showing the error.
    /// </summary>
    private string m_prerequisitesError;

    public string PrerequisitesError
    {
        get => m_prerequisitesError;
        set => SetProperty(ref m_prerequisitesError, value);
    }

    /// <summary>
    /// True when the latest state reports at least one of the eight wizard or dialog activities as
    /// started; while true, canStartTool in ButtonStateHandler is false, so no new tool can be
    /// launched.
    /// </summary>
    private bool m_isAnyWizardActive;

    public bool IsAnyWizardActive
    {
        get => m_isAnyWizardActive;
        set => SetProperty(ref m_isAnyWizardActive, value);
    }

    private bool m_isJoystickEnabled;

    public bool IsJoystickEnabled
    {
        get => m_isJoystickEnabled;
        set => SetProperty(ref m_isJoystickEnabled, value);
    }

    /// <summary>
    /// On the roadheader path ButtonStateHandler reads this property's own backing field and writes
    /// it back masked by IsAnyWizardActive, so a false value stays false until a broadcast sets the
    /// field again.
    /// </summary>
    private bool m_isOrientationEnabled;

    public bool IsOrientationEnabled
    {
        get => m_isOrientationEnabled;
        set => SetProperty(ref m_isOrientationEnabled, value);
    }

    private bool m_isRingViewerEnabled;

    public bool IsRingViewerEnabled
    {
        get => m_isRingViewerEnabled;
        set => SetProperty(ref m_isRingViewerEnabled, value);
    }

    private bool m_isRelocationEnabled;

    public bool IsRelocationEnabled
    {
        get => m_isRelocationEnabled;
        set => SetProperty(ref m_isRelocationEnabled, value);
    }

    /// <summary>
    /// Server flag from the state broadcast with no public property; it takes effect only through
    /// ButtonStateHandler, where it is combined with permission and wizard state into
    /// IsRelocationEnabled.
    /// </summary>
    private bool m_isRelocationButtonEnabled;

    private bool m_isDirectionControlEnabled;

    public bool IsDirectionControlEnabled
    {
        get => m_isDirectionControlEnabled;
        set => SetProperty(ref m_isDirectionControlEnabled, value);
    }

    private bool m_isNewSegmentReferencePrismEnabled;

    public bool IsNewSegmentReferencePrismEnabled
    {
        get => m_isNewSegmentReferencePrismEnabled;
        set => SetProperty(ref m_isNewSegmentReferencePrismEnabled, value);
    }

    private bool m_isSegmentReferencePrismMeasurementEnabled;

    public bool IsSegmentReferencePrismMeasurementEnabled
    {
        get => m_isSegmentReferencePrismMeasurementEnabled;
        set => SetProperty(ref m_isSegmentReferencePrismMeasurementEnabled, value);
    }

    private bool m_isFreeStationingEnabled;
    public bool IsFreeStationingEnabled
    {
        get => m_isFreeStationingEnabled;
        set => SetProperty(ref m_isFreeStationingEnabled, value);
    }

    private bool m_isMovingStation;
    public bool IsMovingStation
    {
        get => m_isMovingStation;
        set => SetProperty(ref m_isMovingStation, value);
    }

    private bool m_isCoordinateManagerEnabled;

    public bool IsCoordinateManagerEnabled
    {
        get => m_isCoordinateManagerEnabled;
        set => SetProperty(ref m_isCoordinateManagerEnabled, value);
    }

    private bool m_isNewBacksightPrismEnabled;
    public bool IsNewBacksightPrismEnabled
    {
        get => m_isNewBacksightPrismEnabled;
        set => SetProperty(ref m_isNewBacksightPrismEnabled, value);
    }


    /// <summary>
    /// Every HasPermissionFor... value starts false on each initialize and is later set to the
    /// inverse of the matching server "disabled" flag, so buttons stay off until the first state
    /// broadcast arrives.
    /// </summary>
    private bool m_hasPermissionForFreeStationing;

    public bool HasPermissionForFreeStationing
    {
        get => m_hasPermissionForFreeStationing;
        set => SetProperty(ref m_hasPermissionForFreeStationing, value);
    }

    private bool m_hasPermissionForNewBacksightPrism;

    public bool HasPermissionForNewBacksightPrism
    {
        get => m_hasPermissionForNewBacksightPrism;
        set => SetProperty(ref m_hasPermissionForNewBacksightPrism, value);
    }

    private bool m_isLoadingTbmContent;

    public bool IsLoadingTbmContent
    {
        get => m_isLoadingTbmContent;
        set => SetProperty(ref m_isLoadingTbmContent, value);
    }

    private bool m_hasPermissionForRingViewer;
    public bool HasPermissionForRingViewer
    {
        get => m_hasPermissionForRingViewer;
        set => SetProperty(ref m_hasPermissionForRingViewer, value);
    }

    private bool m_hasPermissionForOrientation;

    public bool HasPermissionForOrientation
    {
        get => m_hasPermissionForOrientation;
        set => SetProperty(ref m_hasPermissionForOrientation, value);
    }

    private bool m_hasPermissionForRelocation;

    public bool HasPermissionForRelocation
    {
        get => m_hasPermissionForRelocation;
        set => SetProperty(ref m_hasPermissionForRelocation, value);
    }

    private bool m_hasPermissionForJoystick;

    public bool HasPermissionForJoystick
    {
        get => m_hasPermissionForJoystick;
        set => SetProperty(ref m_hasPermissionForJoystick, value);
    }

    private bool m_hasPermissionForNewSegmentReferencePrism;

    public bool HasPermissionForNewSegmentReferencePrism
    {
        get => m_hasPermissionForNewSegmentReferencePrism;
        set => SetProperty(ref m_hasPermissionForNewSegmentReferencePrism, value);
    }

    private bool m_hasPermissionForSegmentReferencePrismMeasurement;

    public bool HasPermissionForSegmentReferencePrismMeasurement
    {
        get => m_hasPermissionForSegmentReferencePrismMeasurement;
        set => SetProperty(ref m_hasPermissionForSegmentReferencePrismMeasurement, value);
    }

    private bool m_hasPermissionForCoordinateManager;

    public bool HasPermissionForCoordinateManager
    {
        get => m_hasPermissionForCoordinateManager;
        set => SetProperty(ref m_hasPermissionForCoordinateManager, value);
    }

    private bool m_isNavigationEnabled;

    public bool IsNavigationEnabled
    {
        get => m_isNavigationEnabled;
        set => SetProperty(ref m_isNavigationEnabled, value);
    }

    private bool m_isNavigationStarted;

    public bool IsNavigationStarted
    {
        get => m_isNavigationStarted;
        set => SetProperty(ref m_isNavigationStarted, value);
    }

    private bool m_isPositionViewEnabled;

    public bool IsPositionViewEnabled
    {
        get => m_isPositionViewEnabled;
        set => SetProperty(ref m_isPositionViewEnabled, value);
    }

    private bool m_isNewSegmentReferencePrismButtonVisible;
    public bool IsNewSegmentReferencePrismButtonVisible
    {
        get => m_isNewSegmentReferencePrismButtonVisible;
        set => SetProperty(ref m_isNewSegmentReferencePrismButtonVisible, value);
    }

    /// <summary>
    /// Static, so it outlives this instance: LaunchPositionDetermination sets it before opening
    /// automatic free stationing, and InitializeOnGoBackViewModel consumes it once to open the
    /// position view when the user comes back.
    /// </summary>
    public static bool JumpToPositionView { get; set; }

    private bool m_isRoadheaderSystem;
    public bool IsRoadheaderSystem
    {
        get => m_isRoadheaderSystem;
        set => SetProperty(ref m_isRoadheaderSystem, value);
    }

    /// <summary>
    /// Server-side button flag; ButtonStateHandler combines it with HasPermissionForFreeStationing
    /// and canStartTool, so both the permission and this flag must be true.
    /// </summary>
    private bool m_isFreeStationingButtonEnabled;
    public bool IsFreeStationingButtonEnabled
    {
        get => m_isFreeStationingButtonEnabled;
        set => SetProperty(ref m_isFreeStationingButtonEnabled, value);
    }

    private bool m_isNewBacksightPrismButtonEnabled;
    public bool IsNewBacksightPrismButtonEnabled
    {
        get => m_isNewBacksightPrismButtonEnabled;
        set => SetProperty(ref m_isNewBacksightPrismButtonEnabled, value);
    }

    /// <summary>
    /// Context captured at construction and reinstalled in the network engine callback, so Connect
    /// resumes and raises property changes on this same context.
    /// </summary>
    private readonly SynchronizationContext m_currentSynchronizationContext;
    private readonly IDataAccess m_dataAccess;
    private readonly IDialogService m_dialogService;
    /// <summary>
    /// Wait after OpenModule before asking for state or changing the view; 1000 ms each time a
    /// module is opened.
    /// </summary>
    private const int DelayOnOpenModuleInMilliseconds = 1000;

    /// <summary>
    /// Wires every refresh trigger into ButtonStateHandler: connection stream events, observed on
    /// the current context, and ConnectionStateChanged messages. Language changes re-raise
    /// NavigationState instead. The dialog service comes from the global registry, not from the
    /// constructor parameters.
    /// </summary>
    public TbmManagementMenuViewModel(IWebSocketService webSocketService, IViewProvider viewProvider, IDataAccess dataAccess) : base(webSocketService)
    {
        m_viewProvider = viewProvider;
        m_dataAccess = dataAccess;
        m_dialogService = DependencyRegistry.Services.GetService<IDialogService>();
        m_webSocketService.ConnectionStream.ObserveOnCurrentSyncContext().Subscribe(m => { ButtonStateHandler(); });
        LaunchPositionViewCommand = new RelayCommand(ShowPositionView);
        ShowSystemStatusCommand = new RelayCommand(ShowSystemStatus);
        NavigationStartStopCommand = new RelayCommand(NavigationStartStop);
        LaunchOrientationWizardCommand = new RelayCommand(LaunchOrientationWizard);
        LaunchJoystickCommand = new RelayCommand(LaunchJoystickExecute);
        LaunchRelocationCommand = new RelayCommand(LaunchRelocationWizard);
        LaunchDirectionControlCommand = new RelayCommand(LaunchDirectionControlWizard);
        LaunchNewSegmentReferencePrismCommand = new RelayCommand(LaunchNewSegmentReferencePrism);
        LaunchSegmentReferencePrismMeasurementCommand = new RelayCommand(LaunchSegmentReferencePrismMeasurement);
        LaunchNewTunnelTargetPrismCommand = new RelayCommand(LaunchNewTunnelTargetPrism);
        LaunchTunnelTargetPrismMeasurementCommand = new RelayCommand(LaunchTunnelTargetPrismMeasurement);
        LaunchFreeStationCommand = new RelayCommand(LaunchFreeStation);
        LaunchNewBacksightPrismCommand = new RelayCommand(LaunchNewBacksightPrismWizard);
        LaunchPositionDeterminationCommand = new RelayCommand(LaunchPositionDetermination);
        LaunchCoordinateManagerCommand = new RelayCommand(LaunchCoordinateManager);
        LaunchRingViewerCommand = new RelayCommand(LaunchRingViewer);
        // If the constructor runs without a synchronization context this is null, and the network
        // callback then clears the context instead of restoring one.
        m_currentSynchronizationContext = SynchronizationContext.Current;
        MessagingCenter.Subscribe<ChangeLanguageViewViewModel, string>(
            this,
            Events.ChangeLanguage,
            OnLanguageChanged);
        MessagingCenter.Subscribe<ConnectedObservableObject, ConnectionState>(
            this,
            Events.ConnectionStateChanged,
            (sender, state) => ButtonStateHandler());
    }

    /// <summary>
    /// Resets all tool permissions to false before connecting, so the buttons stay disabled until a
    /// state broadcast arrives. Then, for a TbmConfig parameter, it drops a connection that belongs
    /// to another machine or user and connects directly or through endpoint discovery.
    /// </summary>
    public override async void InitializeViewModel(object param)
    {
        base.InitializeViewModel(param);
        IsLoadingTbmContent = true;
        HasPermissionForJoystick = false;
        HasPermissionForOrientation = false;
        HasPermissionForRelocation = false;
        HasPermissionForFreeStationing = false;
        HasPermissionForNewBacksightPrism = false;
        IsDirectionControlEnabled = false;
        HasPermissionForNewSegmentReferencePrism = false;
        HasPermissionForSegmentReferencePrismMeasurement = false;
        HasPermissionForCoordinateManager = false;
        HasPermissionForRingViewer = false;
        JumpToPositionView = false;

        if (param is TbmConfig tbmConfig)
        {
            IsRoadheaderSystem = tbmConfig.ConfigBase.MobileAppType == (int)MobileAppType.Roadheader;
            // On the first call SelectedTbm is null, so both sides of the comparison read null
            // against the config's values; e.g. TbmId 7 gives null != 7, and the call counts as a
            // different machine.
            bool isDifferentMachine = SelectedTbm?.ConfigBase.TbmId != tbmConfig.ConfigBase.TbmId ||
                                      SelectedTbm?.ConfigBase.UserUuid != tbmConfig.ConfigBase.UserUuid;
            UserWarning = "";
            SelectedTbm = tbmConfig;

            // Disconnecting here leaves the service not Connected, so the Connect call below opens
            // a new connection for the new machine instead of reusing the old one.
            if (isDifferentMachine && m_webSocketService.ConnectionState == ConnectionState.Connected)
            {
                m_webSocketService.Disconnect();
                IsLoggedIn = false;
                OnPropertyChanged(nameof(State));
            }

            // Without a default endpoint the connect is deferred: NetworkEngine searches for
            // endpoints and Connect runs only when it raises OnConnectionAvailable.
            if (tbmConfig.EndPoints.FirstOrDefault(ep => ep.IsDefault) == null)
            {
                NetworkEngine networkEngine = new();
                networkEngine.OnConnectionAvailable += async (sender, args) =>
                {
                    // The event may fire on another thread; reinstalling the captured context
                    // makes the awaits inside Connect resume on the UI context.
                    SynchronizationContext.SetSynchronizationContext(m_currentSynchronizationContext);                 
                    await Connect(tbmConfig);
                };
                networkEngine.FindAvailableEndpoints(tbmConfig, m_dataAccess);
            }
            else
            {
                await Connect(tbmConfig);
            }
        }
        // Runs right after the connect path returns; on the discovery path this can happen before
        // the deferred Connect, with all permissions still false.
        ButtonStateHandler();
    }

    /// <summary>
    /// Called when the user returns to this page. A pending JumpToPositionView is cleared before
    /// the view change so the next return does not jump again, then permissions are reset and a
    /// fresh state is requested.
    /// </summary>
    public override async void InitializeOnGoBackViewModel()
    {
        if (JumpToPositionView)
        {
            JumpToPositionView = false;
            ShowPositionView();
        }
            
        // Returning from a wizard leaves that wizard's title in the view provider, so the menu
        // title is put back here.
        ViewProvider.CurrentViewDto = new WizardPageDto { CurrentPageTitle = LanguageHelper.GetStringFromKey("CyveLia.Core.Views.Tools") };
        IsLoadingTbmContent = true;
        HasPermissionForJoystick = false;
        HasPermissionForOrientation = false;
        HasPermissionForRelocation = false;
        HasPermissionForNewSegmentReferencePrism = false;
        HasPermissionForSegmentReferencePrismMeasurement = false;
        HasPermissionForNewBacksightPrism = false;
        HasPermissionForFreeStationing = false;
        HasPermissionForCoordinateManager = false;
        HasPermissionForRingViewer = false;
        IsDirectionControlEnabled = false;
        IsTryingToCancel = false;
        base.InitializeOnGoBackViewModel();
        await GetPageState();
    }

    /// <summary>
    /// Derives button states from the login and connection state, NavigationState,
    /// IsAnyWizardActive and the server flags. canStartTool needs navigation stopped, login,
    /// connection and no active wizard. With navigation started, canStartTool is false, but
    /// IsNavigationEnabled stays true so the user can still stop it.
    /// </summary>
    public virtual void ButtonStateHandler()
    {
        bool canStartTool = NavigationState == NavigationState.NavigationStopped && IsLoggedIn && !IsAnyWizardActive && State == ConnectionState.Connected;
        // The roadheader branch ignores the HasPermissionFor... flags and masks the server-driven
        // fields only with IsAnyWizardActive; the position view, ring viewer and
        // navigation-started flags are left untouched here.
        if (IsRoadheaderSystem)
        {
            IsNavigationEnabled = canStartTool || NavigationState == NavigationState.NavigationStarted;
            IsOrientationEnabled = m_isOrientationEnabled && !IsAnyWizardActive;
            IsDirectionControlEnabled = m_isDirectionControlEnabled && !IsAnyWizardActive;
            IsRelocationEnabled = m_isRelocationButtonEnabled && !IsAnyWizardActive;
            IsNewSegmentReferencePrismEnabled = m_isRelocationEnabled && !IsAnyWizardActive;
            IsSegmentReferencePrismMeasurementEnabled = m_isRelocationEnabled && !IsAnyWizardActive;
            IsCoordinateManagerEnabled = !IsAnyWizardActive;
        }
        else
        {
            IsPositionViewEnabled = IsLoggedIn && !IsAnyWizardActive && State == ConnectionState.Connected;
            IsJoystickEnabled = HasPermissionForJoystick && canStartTool;
            IsOrientationEnabled = HasPermissionForOrientation && canStartTool;
            IsFreeStationingEnabled = HasPermissionForFreeStationing && m_isFreeStationingButtonEnabled && canStartTool;
            IsNewBacksightPrismEnabled = HasPermissionForNewBacksightPrism && m_isNewBacksightPrismButtonEnabled && canStartTool;
            IsNavigationEnabled = canStartTool || NavigationState == NavigationState.NavigationStarted;
            // Reads IsNavigationEnabled, which is assigned just above, so these two assignments
            // must keep this order.
            IsRelocationEnabled = HasPermissionForRelocation && IsNavigationEnabled && m_isRelocationButtonEnabled;
            // canStartTool implies IsNavigationEnabled, so this follows IsNavigationEnabled:
            // stopped with no wizard, or started.
            IsDirectionControlEnabled = canStartTool || IsNavigationEnabled;
            IsNewSegmentReferencePrismEnabled = HasPermissionForNewSegmentReferencePrism && canStartTool;
            IsSegmentReferencePrismMeasurementEnabled = HasPermissionForSegmentReferencePrismMeasurement && canStartTool;
            IsCoordinateManagerEnabled = HasPermissionForCoordinateManager;
            IsRingViewerEnabled = HasPermissionForRingViewer;
            // The prism button is shown only when measurement is permitted and the machine is not
            // a moving-station system, as reported by the latest state.
            IsNewSegmentReferencePrismButtonVisible = HasPermissionForSegmentReferencePrismMeasurement && !IsMovingStation;
            IsNavigationStarted = NavigationState == NavigationState.NavigationStarted;
        }
    }

    public void NextPage()
    {
    }

    /// <summary>
    /// Tears the session down in this order: close the remote overlay, mark logged out, clear the
    /// loading flag, disconnect, then navigate back.
    /// </summary>
    public void PreviousPage()
    {
        m_webSocketService.SendCommand(RemoteCommandPaths.Common.CloseOverlayWindow);
        m_webSocketService.IsLoggedIn = false;
        IsLoadingTbmContent = false;
        m_webSocketService.Disconnect();
        ViewProvider.GoBack();
    }

    public void CancelWizard()
    {
    }

    /// <summary>
    /// The reply is not read here; the server answers with an Object broadcast on the GetState
    /// context, which HandleBroadcastStream routes to HandleBroadcastObject.
    /// </summary>
    private async Task GetPageState()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.TbmManagementMenu.GetState);
    }

    /// <summary>
    /// Re-raises NavigationState so bindings that display it refresh in the new language.
    /// </summary>
    private void OnLanguageChanged(ChangeLanguageViewViewModel changeLanguageViewViewModel, string language)
    {
        OnPropertyChanged(nameof(NavigationState));
    }

    /// <summary>
    /// Connects only when the service is neither connected nor connecting. It then logs in, raises
    /// the active user count and sends the language, and if all succeed opens the navigation
    /// module, waits and requests state. Failures set UserWarning, exceptions go to
    /// ShowErrorMessage, and IsLoggedIn and the buttons are refreshed on every path.
    /// </summary>
    private async Task Connect(TbmConfig config)
    {
        if (m_webSocketService.ConnectionState != ConnectionState.Connected && m_webSocketService.ConnectionState != ConnectionState.Connecting)
        {
            var defaultEndPoint = config.EndPoints.FirstOrDefault(ep => ep.IsDefault);
            if (defaultEndPoint != null)
            {
                await m_webSocketService.ConnectAsync(defaultEndPoint.url);
                // Takes the first endpoint of SelectedTbm, which need not be the default endpoint
                // connected to above, and stores the resulting connection state on it.
                var configEndpoint = SelectedTbm?.EndPoints.FirstOrDefault();
                if (configEndpoint != null)
                {
                    configEndpoint.ConnectionState = State;
                }
                OnPropertyChanged(nameof(State));
            }
        }
        try
        {
            ServerRequestResult loginResult = await m_webSocketService.Login(config.ConfigBase);
            if (!loginResult.IsFailed)
            {
                var increaseConnectionResult = await m_webSocketService.IncreaseActiveUserConnection();
                var changeLanguageResult = await m_webSocketService.SendCommand(RemoteCommandPaths.Common.ChangeLanguage,
                    Preferences.Get("ActivatedCulture", "en-US"));
                if (!increaseConnectionResult.IsFailed && !changeLanguageResult.IsFailed)
                {
                    await m_webSocketService.OpenModule(GetNavigationModuleId());
                    await Task.Delay(DelayOnOpenModuleInMilliseconds);
                    await GetPageState();
                }
                else
                {
                    IsLoggedIn = false;
                    // Shows the first failure: the connection-count error if that call failed,
                    // otherwise the language error.
                    UserWarning = LanguageHelper.GetStringFromKey((increaseConnectionResult.IsFailed ? increaseConnectionResult : changeLanguageResult).ErrorMessageUserFriendly);
                }
            }
            else
            {
                // A login failure produces a warning only while the socket is connected, so a
                // failed connect does not also show a login message.
                if (State == ConnectionState.Connected)
                {
                    UserWarning = LanguageHelper.GetStringFromKey(loginResult.ErrorMessageUserFriendly);
                }
            }
        }
        catch (Exception e)
        {
            ShowErrorMessage(e);
        }
        OnPropertyChanged(nameof(IsLoggedIn));
        ButtonStateHandler();
    }

    private string GetNavigationModuleId()
    {
        return IsRoadheaderSystem ? RhNavigationModuleId : LdtNavigationModuleId;
    }

    /// <summary>
    /// Switches to the view only when the key is non-blank and a View is registered under it;
    /// otherwise it goes to the landing page and logs out. Either way the side menu is closed.
    /// </summary>
    private void NavigateToView(string viewKey)
    {
        bool hasView = DependencyRegistry.Services.GetKeyedService<View>(viewKey) != null;

        if (!string.IsNullOrWhiteSpace(viewKey) && hasView)
        {
            ViewProvider.ChangeView(viewKey);
        }
        else
        {
            ViewProvider.ChangeView(ViewModelLocator.LandingPageKey);
            m_webSocketService.SendCommand(RemoteCommandPaths.Common.CloseOverlayWindow);
            m_webSocketService.IsLoggedIn = false;
        }

        CyveLia.App.MenuIsPresented = false;
    }

    /// <summary>
    /// Handles two string contexts, termination and current page, and one object context, menu
    /// state; other types and contexts are ignored.
    /// </summary>
    public override void HandleBroadcastStream(ServerBroadcast message)
    {
        if (ViewProvider.CurrentViewKey == ViewModelLocator.LandingPageKey)  // Don't handle any message from server if window is closing
        {
            return;
        }
        switch (message.MessageType)
        {
            case MessageType.BasicString:
                if (message.Context == RemoteCommandPaths.Common.TerminateRemoteConnection)
                {
                    if (message.Payload is string info)
                    {
                        // A null payload fails the string pattern and is ignored, while an empty
                        // string is replaced by the localized connection-terminated text.
                        info = string.IsNullOrEmpty(info) ? LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.ConnectionTerminated") : info;
                        ExitManagementIfNotSupportedActivityOpen(info);
                    }
                }
                else if (message.Context == RemoteCommandPaths.Common.GetCurrentPage)
                {
                    GoToCurrentView(message.Payload);
                }

                break;
            case MessageType.Object:
                // Matched case-insensitively, unlike the string contexts above, which use exact
                // equality.
                if (message.Context.Equals(RemoteCommandPaths.TbmManagementMenu.GetState, StringComparison.OrdinalIgnoreCase))
                {
                    HandleBroadcastObject(message.Payload);
                }

                break;
        }
    }

    /// <summary>
    /// Ends the remote session: closes the overlay, shows the reason without awaiting the dialog,
    /// marks logged out, disconnects and returns to the landing page.
    /// </summary>
    private void ExitManagementIfNotSupportedActivityOpen(string info)
    {
        m_webSocketService.SendCommand(RemoteCommandPaths.Common.CloseOverlayWindow);
        m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Connection"), info,
            LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), null);
        m_webSocketService.IsLoggedIn = false;
        m_webSocketService.Disconnect();
        NavigateToView(ViewModelLocator.LandingPageKey);
    }

    /// <summary>
    /// Applies one state snapshot, then does a number of checks in order: unsupported activity,
    /// navigation state, closing wizard pages whose start failed, then restoring the server's
    /// current page. The early returns skip the later steps.
    /// </summary>
    private void HandleBroadcastObject(object messagePayload)
    {
        // Cleared before parsing, so a payload that fails to convert or yields null leaves no
        // stale error behind for the launch methods.
        PrerequisitesError = "";
        NavigationToolbarState state;

        try
        {
            // A payload that is not a JObject throws InvalidCastException here, which is caught
            // like a conversion error and shown to the user.
            state = ((JObject)messagePayload).ToObject<NavigationToolbarState>();
        }
        catch (Exception e)
        {
            ShowErrorMessage(e);
            return;
        }

        if (state == null)
        {
            return;
        }

        IsMovingStation = state.IsMovingStationSystem;
        HasPermissionForOrientation = !state.IsOrientationDisabled;
        HasPermissionForJoystick = !state.IsJoystickDisabled;
        HasPermissionForRelocation = !state.IsRelocationDisabled;
        HasPermissionForFreeStationing = !state.IsFreeStationingDisabled;
        HasPermissionForNewBacksightPrism = !state.IsNewBacksightPrismDisabled;
        m_isRelocationButtonEnabled = state.IsRelocationButtonEnabled;
        IsOrientationEnabled = state.IsOrientationButtonEnabled;
        IsDirectionControlEnabled = state.IsDirectionControlButtonEnabled;
        HasPermissionForNewSegmentReferencePrism = !state.IsNewSegmentReferencePrismWizardDisabled;
        HasPermissionForSegmentReferencePrismMeasurement = !state.IsSegmentReferenceMeasurementWizardDisabled;
        HasPermissionForCoordinateManager = !state.IsCoordinateManagerDisabled;
        HasPermissionForRingViewer = !state.IsRingViewerDisabled;
        m_isFreeStationingButtonEnabled = state.IsFreeStationingButtonEnabled;
        m_isNewBacksightPrismButtonEnabled = state.IsNewBacksightPrismButtonEnabled;
        IsLoadingTbmContent = false;
        PrerequisitesError = state.PrerequisitesError;
        // Only the eight activities this menu can show count here; the server's own
        // IsAnyWizardActive is compared with it just below.
        IsAnyWizardActive = state.IsDirectionControlStarted
                            || state.IsOrientationStarted
                            || state.IsRelocationStarted
                            || state.IsJoystickStarted
                            || state.IsNewSegmentReferencePrismWizardStarted
                            || state.IsSegmentReferenceMeasurementWizardStarted
                            || state.IsFreeStationingStarted
                            || state.IsNewBacksightPrismStarted;

        // If another user logged in and started an activity that is not yet supported in mobile app, block the entry into management
        if (!IsAnyWizardActive && state.IsAnyWizardActive)
        {
            ExitManagementIfNotSupportedActivityOpen(LanguageHelper.GetStringFromKey("Common.Dialogs.UnsupportedDialog"));
            return;
        }

        // Example: button enabled and started gives NavigationStarted, button disabled and started
        // gives NavigationRunning, disabled and not started with a wizard active gives
        // NavigationStopped, and with no wizard it gives NavigationNotStarted. NavigationStartStop
        // acts only on Stopped and Started.
        if (state.IsNavigationButtonEnabled) // LDT
        {
            NavigationState = state.IsNavigationStarted ? NavigationState.NavigationStarted : NavigationState.NavigationStopped;
        }
        else // RH and LIM
        {
            NavigationState = state.IsNavigationStarted ? NavigationState.NavigationRunning :
                IsAnyWizardActive ? NavigationState.NavigationStopped : NavigationState.NavigationNotStarted;
        }

        // In every state but NavigationStopped only the buttons are refreshed; the wizard-page
        // checks and the current-page request below run only when stopped.
        if (NavigationState != NavigationState.NavigationStopped)
        {
            ButtonStateHandler();
            return;
        }

        // The user is on the first orientation page, but the server reports the wizard not started
        // and gives an error, so the start failed: leave the page and show the error, with OK
        // acknowledged to the server.
        if (!state.IsOrientationStarted && ViewProvider.CurrentViewKey == VersionManager.PagesMapper[VersionManager.OrientationWizardPage1Key] && !string.IsNullOrWhiteSpace(PrerequisitesError))
        {
            ViewProvider.GoBack();
            m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }

        // Same check for the relocation wizard's first page.
        if (!state.IsRelocationStarted && ViewProvider.CurrentViewKey == VersionManager.PagesMapper[VersionManager.RelocationWizardPage1Key] && !string.IsNullOrWhiteSpace(PrerequisitesError))
        {
            ViewProvider.GoBack();
            m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }

        // Same check for the joystick page.
        if (!state.IsJoystickStarted && ViewProvider.CurrentViewKey == VersionManager.PagesMapper[VersionManager.JoystickPageKey] && !string.IsNullOrWhiteSpace(PrerequisitesError))
        {
            ViewProvider.GoBack();
            m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }

        // Same check for the direction control wizard's first page.
        if (!state.IsDirectionControlStarted && ViewProvider.CurrentViewKey == VersionManager.PagesMapper[VersionManager.DirectionControlWizardPage1Key] && !string.IsNullOrWhiteSpace(PrerequisitesError))
        {
            ViewProvider.GoBack();
            m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }

        // Same check for the new segment reference prism wizard's first page.
        if (!state.IsNewSegmentReferencePrismWizardStarted && ViewProvider.CurrentViewKey == VersionManager.PagesMapper[VersionManager.NewSegmentReferencePrismWizardPage1Key] && !string.IsNullOrWhiteSpace(PrerequisitesError))
        {
            ViewProvider.GoBack();
            m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }

        // Same check for the segment reference measurement wizard's first page.
        if (!state.IsSegmentReferenceMeasurementWizardStarted && ViewProvider.CurrentViewKey == VersionManager.PagesMapper[VersionManager.SegmentReferencePrismMeasurementWizardPage1Key] && !string.IsNullOrWhiteSpace(PrerequisitesError))
        {
            ViewProvider.GoBack();
            m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }

        // Free stationing and new backsight prism share one first page, so the page is left only
        // when neither of the two is reported as started.
        if (!state.IsFreeStationingStarted && !state.IsNewBacksightPrismStarted && ViewProvider.CurrentViewKey == ViewModelLocator.FreeStationingWizardPage1Key && !string.IsNullOrWhiteSpace(PrerequisitesError))
        {
            ViewProvider.GoBack();
            m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }

        // Asks the server for its page stack; the reply comes back as a GetCurrentPage broadcast
        // and GoToCurrentView moves the app to match it.
        if (IsAnyWizardActive)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.Common.GetCurrentPage);
        }
        ButtonStateHandler();
    }

    /// <summary>
    /// Expects the payload's text to be a JSON array of view keys. A null payload throws inside the
    /// try and is shown as an error, a JSON null or empty array changes nothing, and a non-empty
    /// list is passed to ChangeViewWithSteps in order.
    /// </summary>
    private void GoToCurrentView(object views)
    {
        List<string> currentViews;
        try
        {
            currentViews = JsonConvert.DeserializeObject<List<string>>(views.ToString());
        }
        catch (Exception e)
        {
            ShowErrorMessage(e);
            return;
        }

        if (currentViews is { Count: > 0 })
        {
            ViewProvider.ChangeViewWithSteps(currentViews);
        }
    }

    /// <summary>
    /// Sends start when stopped and stop when started; Running and NotStarted send nothing. The
    /// buttons are refreshed with the old NavigationState, because the new one arrives only with a
    /// later state broadcast.
    /// </summary>
    private async void NavigationStartStop()
    {
        switch (NavigationState)
        {
            case NavigationState.NavigationStopped:
                await m_webSocketService.SendCommand(RemoteCommandPaths.TbmManagementMenu.NavigationStart);
                break;
            case NavigationState.NavigationStarted:
                await m_webSocketService.SendCommand(RemoteCommandPaths.TbmManagementMenu.NavigationStop);
                break;
        }

        ButtonStateHandler();
    }

    /// <summary>
    /// Launch pattern shared by the wizard commands below: send the launch request, then check
    /// PrerequisitesError. If it is empty, open the wizard's first page; otherwise show it, and OK
    /// sends the acknowledgement and requests a new state.
    /// </summary>
    private async void LaunchOrientationWizard()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.TbmManagementMenu.LaunchOrientationWizard);
        if (string.IsNullOrWhiteSpace(PrerequisitesError))
        {
            ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.OrientationWizardPage1Key]);
        }
        else
        {
            await m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }
    }

    /// <summary>
    /// Uses the page key from the version mapping rather than a fixed key.
    /// </summary>
    private void ShowPositionView()
    {
        ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.PositionViewKey]);
    }

    private void ShowSystemStatus()
    {
        // System status needs Pririzo 1.1 or later. On older versions this does nothing.
        if (ViewProvider.PririzoVersion < new Version(1, 1)) return;
        ViewProvider.ChangeView(ViewModelLocator.SystemStatusKey, SelectedTbm);
    }

    /// <summary>
    /// Relocation follows the shared launch pattern, using the mapped relocation page.
    /// </summary>
    private async void LaunchRelocationWizard()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.TbmManagementMenu.LaunchRelocationWizard);
        if (string.IsNullOrWhiteSpace(PrerequisitesError))
        {
            ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.RelocationWizardPage1Key]);
        }
        else
        {
            await m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }
    }

    /// <summary>
    /// Direction control follows the same pattern; its first page is also watched by
    /// HandleBroadcastObject.
    /// </summary>
    private async void LaunchDirectionControlWizard()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.TbmManagementMenu.LaunchDirectionControlWizard);
        if (string.IsNullOrWhiteSpace(PrerequisitesError))
        {
            ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.DirectionControlWizardPage1Key]);
        }
        else
        {
            await m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }
    }

    /// <summary>
    /// Opens the mapped first page of the new segment reference prism wizard, or shows the
    /// prerequisites error.
    /// </summary>
    private async void LaunchNewSegmentReferencePrism()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.TbmManagementMenu.LaunchNewSegmentReferencePrismWizard);
        if (string.IsNullOrWhiteSpace(PrerequisitesError))
        {
            ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.NewSegmentReferencePrismWizardPage1Key]);
        }
        else
        {
            await m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }
    }

    /// <summary>
    /// Opens the mapped first page of the segment reference measurement wizard, or shows the
    /// prerequisites error.
    /// </summary>
    private async void LaunchSegmentReferencePrismMeasurement()
    {
        await m_webSocketService
            .SendCommand(RemoteCommandPaths.TbmManagementMenu.LaunchSegmentReferenceMeasurementWizard);
        if (string.IsNullOrWhiteSpace(PrerequisitesError))
        {
            ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.SegmentReferencePrismMeasurementWizardPage1Key]);
        }
        else
        {
            await m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }
    }

    /// <summary>
    /// Same pattern for the new tunnel target prism wizard; HandleBroadcastObject has no
    /// page-closing check for this page.
    /// </summary>
    private async void LaunchNewTunnelTargetPrism()
    {
        await m_webSocketService
            .SendCommand(RemoteCommandPaths.TbmManagementMenu.LaunchNewTunnelTargetPrismWizard);
        if (string.IsNullOrWhiteSpace(PrerequisitesError))
        {
            ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.NewTunnelTargetPrismWizardPage1Key]);
        }
        else
        {
            await m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }
    }

    /// <summary>
    /// Same pattern for tunnel target measurement; this activity is also not part of
    /// IsAnyWizardActive.
    /// </summary>
    private async void LaunchTunnelTargetPrismMeasurement()
    {
        await m_webSocketService
            .SendCommand(RemoteCommandPaths.TbmManagementMenu.LaunchTunnelTargetMeasurementWizard);
        if (string.IsNullOrWhiteSpace(PrerequisitesError))
        {
            ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.TunnelTargetPrismMeasurementWizardPage1Key]);
        }
        else
        {
            await m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }
    }

    /// <summary>
    /// Opens the shared free stationing page in the mode for free stationing alone.
    /// </summary>
    private async void LaunchFreeStation()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.TbmManagementMenu.LaunchFreeStationWizard);
        if (string.IsNullOrWhiteSpace(PrerequisitesError))
        {
            ViewProvider.ChangeView(ViewModelLocator.FreeStationingWizardPage1Key, FreeStationingWizardMode.FreeStationingOnly);
        }
        else
        {
            await m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }
    }

    /// <summary>
    /// Opens the same free stationing page, but in the mode that adds a new backsight prism.
    /// </summary>
    private async void LaunchNewBacksightPrismWizard()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.TbmManagementMenu.LaunchNewBacksightPrismWizard);
        if (string.IsNullOrWhiteSpace(PrerequisitesError))
        {
            ViewProvider.ChangeView(ViewModelLocator.FreeStationingWizardPage1Key, FreeStationingWizardMode.FreeStationingAndNewBacksightPrism);
        }
        else
        {
            await m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }
    }

    /// <summary>
    /// When stopped, starts navigation, marks the position view as the page to open on return, and
    /// opens free stationing in automatic mode. When started, only stops navigation; the other
    /// states do nothing.
    /// </summary>
    private async void LaunchPositionDetermination()
    {
        switch (NavigationState)
        {
            case NavigationState.NavigationStopped:
                await m_webSocketService.SendCommand(RemoteCommandPaths.TbmManagementMenu.NavigationStart);
                JumpToPositionView = true;
                ViewProvider.ChangeView(ViewModelLocator.FreeStationingWizardPage1Key, FreeStationingWizardMode.AutomaticFreeStationing);
                break;
            case NavigationState.NavigationStarted:
                await m_webSocketService.SendCommand(RemoteCommandPaths.TbmManagementMenu.NavigationStop);
                break;
        }

        ButtonStateHandler();
    }

    /// <summary>
    /// Passes true for ignorePrerequisitesError, so the coordinate manager opens even while a
    /// prerequisites error is pending.
    /// </summary>
    private async void LaunchCoordinateManager()
    {
        await LaunchModule(CoordinateManagerModuleId, VersionManager.CoordinateManagerPageKey, true);
    }

    /// <summary>
    /// Passes false, so a pending prerequisites error blocks the ring viewer and is shown instead.
    /// </summary>
    private async void LaunchRingViewer()
    {
        await LaunchModule(RingViewerModuleId, VersionManager.RingViewerPageKey, false);
    }

    /// <summary>
    /// Opens the module and, after the fixed delay, shows its view. If OpenModule returns false
    /// nothing happens and no message is shown; a blocking prerequisites error is shown in the same
    /// dialog as the wizard launches.
    /// </summary>
    private async Task LaunchModule(string moduleId, string view, bool ignorePrerequisitesError = false)
    {
        if (string.IsNullOrWhiteSpace(PrerequisitesError) || ignorePrerequisitesError) 
        {
            if (await m_webSocketService.OpenModule(moduleId))
            {
                await Task.Delay(DelayOnOpenModuleInMilliseconds);
                ViewProvider.ChangeView(view);
            }
        }
        else
        {
            await m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }
    }

    /// <summary>
    /// Callback for every failure dialog in this class: acknowledge the dialog to the server, then
    /// request the state again so the buttons match the server.
    /// </summary>
    private async void SendOkForDialog(bool dialogResult)
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.TbmManagementMenu.OkResponseForDialog);
        await GetPageState();
    }

    /// <summary>
    /// Joystick follows the shared launch pattern with the mapped joystick page.
    /// </summary>
    private async void LaunchJoystickExecute()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.TbmManagementMenu.LaunchJoystickDialog);
        if (string.IsNullOrWhiteSpace(PrerequisitesError))
        {
            ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.JoystickPageKey]);
        }
        else
        {
            await m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                PrerequisitesError, LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"), SendOkForDialog);
        }
    }

    public override bool CleanUpOnGoBack()
    {
        return true;
    }
}
