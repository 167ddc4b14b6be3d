/*
 * Shared base for the free stationing wizard pages. It wires the Next, Previous, Cancel and info
 * commands to virtual methods that send remote commands over the web socket and navigate through
 * the view provider. Wizard mode is kept in static fields, so every page instance sees it once any
 * page has received it. Cancelling is a handshake: CancelWizard asks the server and waits, and
 * CanBeCancel, called by pages on each incoming page DTO, leaves to the menu once the server stops
 * reporting IsCancelling. A 15 second or disconnected fallback leaves at once.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard;

public class FreeStationingWizardPageBase : ConnectedObservableObject, IWizardPage
{
    private static readonly string DialogFailureKey = "Common.Dialogs.Failure";
    private static readonly string DialogOkButtonKey = "Common.Dialogs.Buttons.Ok";

    /// <summary>
    /// These static fields are shared by all page instances and keep their values for the life of
    /// the process unless other code resets them.
    /// </summary>
    protected static FreeStationingWizardMode m_wizardMode;
    protected static bool m_wizardUseJoystick;
    protected static bool m_isWizardModeSet;
    protected static MeasurementMode m_wizardMeasurementMode;
    private IViewProvider m_viewProvider;
    /// <summary>
    /// Started on the first cancel request; it measures how long the user has been waiting for the
    /// server to confirm.
    /// </summary>
    private Stopwatch? m_connectionTimeOut;
    private bool m_isWaitingData;

    public bool IsWaitingData
    {
        get => m_isWaitingData;
        set => SetProperty(ref m_isWaitingData, value);
    }

    public virtual bool IsLastPage => false;
    public virtual bool IsFirstPage => false;

    public bool IsAutomaticFreeStationing => m_wizardMode == FreeStationingWizardMode.AutomaticFreeStationing;

    public ICommand NextCommand { get; }
    public ICommand PreviousCommand { get; }
    public ICommand CancelCommand { get; }
    public ICommand ShowInfoCommand { get; }

    public virtual IViewProvider ViewProvider
    {
        get => m_viewProvider;
        set => SetProperty(ref m_viewProvider, value);
    }

    public FreeStationingWizardPageBase(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService)
    {
        m_viewProvider = viewProvider;
        // The can-execute checks are the virtual Is*Enabled methods. Subclasses that change their
        // answers must call NotifyCanExecuteChanged, as page 5 does.
        NextCommand = new RelayCommand(NextPage, IsNextCommandEnabled);
        PreviousCommand = new RelayCommand(PreviousPage, IsPreviousCommandEnabled);
        CancelCommand = new RelayCommand(CancelWizard);
        ShowInfoCommand = new RelayCommand<object>(ShowErrorInfo);
    }

    public virtual void NextPage()
    {
        if (IsLastPage)
        {
            // Navigation to the menu runs as a continuation once the Finish send completes,
            // whatever its outcome.
            m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Finish).ContinueWith(_ => { ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]); });

            return;
        }

        // On other pages only Next is sent and no local navigation happens here.
        m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Next);
    }

    public virtual void PreviousPage()
    {
        // On the first page, Previous acts as cancel.
        if (IsFirstPage)
        {
            CancelWizard();
            return;
        }

        m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Previous);
        ViewProvider.GoBack();
    }

    public virtual bool IsNextCommandEnabled()
    {
        return true;
    }


    public virtual bool IsPreviousCommandEnabled()
    {
        return true;
    }

    public virtual void CancelWizard()
    {
        TbmManagementMenuViewModel.JumpToPositionView = false;

        // The timer is started only when it is not already running, so repeated presses measure
        // from the first one.
        if (m_connectionTimeOut is null || !m_connectionTimeOut.IsRunning)
        {
            m_connectionTimeOut = Stopwatch.StartNew();
        }

        // Example: a press at 0 s while connected only sends Cancel and waits; a press 20 s later
        // sends Cancel again, resets the timer and leaves to the menu. Any press while
        // disconnected leaves at once.
        if (m_connectionTimeOut.Elapsed.TotalSeconds > 15 || State != ConnectionState.Connected)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Cancel);
            m_connectionTimeOut.Stop();
            m_connectionTimeOut.Reset();
            IsTryingToCancel = false;
            ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]);
        }
        else
        {
            IsTryingToCancel = true;
            ViewProvider.IsCancelling = true;
            m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Cancel);
        }
    }

    /// <summary>
    /// Pages call this with each DTO and must stop processing when it returns true. A DTO with
    /// IsCancelling set marks the cancel as pending; the first later DTO without it navigates to
    /// the menu and returns true.
    /// </summary>
    public virtual bool CanBeCancel(IWizardPageDto pageDto)
    {
        if (pageDto.IsCancelling)
        {
            IsTryingToCancel = true;
        }

        if (IsTryingToCancel && !pageDto.IsCancelling)
        {
            // Reset also stops the timer, so the next CancelWizard starts a fresh 15 second
            // window.
            m_connectionTimeOut?.Reset();
            ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey]);
            IsTryingToCancel = false;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets the field like the toolkit's SetProperty and, when the value changed, also raises
    /// PropertyChanged for each of the given dependent properties.
    /// </summary>
    protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null, params string[] dependentProperties)
    {
        var changed = base.SetProperty(ref field, newValue, propertyName);
        if (changed)
        {
            // Dependent notifications follow the main property's own and are skipped when the
            // value did not change.
            foreach (var dependentProperty in dependentProperties)
            {
                OnPropertyChanged(dependentProperty);
            }
        }

        return changed;
    }

    private void ShowErrorInfo(object param)
    {
        // Only string parameters open the dialog; anything else is ignored. The dialog service is
        // resolved at call time and the message task is not awaited.
        if (param is string errorText)
        {
            var dialogService = DependencyRegistry.Services.GetService<IDialogService>();
            dialogService.ShowMessageAsync(DialogFailureKey.GetStringFromKey(), errorText, DialogOkButtonKey.GetStringFromKey());
        }
    }

    public override void InitializeViewModel(object param)
    {
        // The mode check is async void, so base initialization continues without waiting for the
        // server's reply.
        CheckWizardModeHasBeenSet();
        base.InitializeViewModel(param);
    }

    private async void CheckWizardModeHasBeenSet()
    {
        // Once any page has stored the mode, no page requests it again.
        if (!m_isWizardModeSet)
        {
            await GetWizardMode();
        }
    }

    private async Task GetWizardMode()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.GetWizardMode);
    }

    //For handling broadcast message 
    public override void HandleBroadcastStream(ServerBroadcast message)
    {
        // Only wizard-mode replies of BasicString type are handled here. Subclasses pass other
        // messages through after their own handling.
        if (message.Context.Equals(RemoteCommandPaths.FreeStationing.GetWizardMode, StringComparison.OrdinalIgnoreCase)
            && message.MessageType == MessageType.BasicString)
        {
            SetWizardMode(message.Payload);
        }
    }

    private void SetWizardMode(object messagePayload)
    {
        if (messagePayload is string modeText)
        {
            // Convert.ToInt32 throws on non-numeric text, and nothing here catches it. A numeric
            // string that matches no enum member is still cast without error.
            m_wizardMode = (FreeStationingWizardMode)Convert.ToInt32(modeText);
            m_isWizardModeSet = true;
            // IsLastPage is raised as well as IsAutomaticFreeStationing, so bindings re-read both
            // once the mode is known.
            OnPropertyChanged(nameof(IsLastPage));
            OnPropertyChanged(nameof(IsAutomaticFreeStationing));
        }
    }
}
