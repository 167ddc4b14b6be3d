/*
 * Drives the fifth and last page of the free stationing wizard over the web socket. On
 * initialization it asks the server for page state; the reply arrives as a broadcast that Handle
 * deserializes into FreeStationingWizardPage5Dto. Handle copies the DTO's flags and both prism
 * lists into the observable collections the view binds to, then re-evaluates Next and Previous,
 * which read the stored DTO. A change to a backsight prism's IsChecked is sent straight to the
 * server. Both Previous and measure-another-prism send their command and return to page 4.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.ViewModels.Pririzo.FreeStationingWizard.Dtos;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard;

public class FreeStationingWizardPage5VM : FreeStationingWizardPageBase
{
    /// <summary>
    /// Holds the last state received from the server. It is null until the first reply, and then
    /// both navigation commands report disabled.
    /// </summary>
    private IFreeStationingWizardPage5Dto m_freeStationingWizardPage5Dto;
    private ObservableCollectionExt<CheckablePointId> m_prismList;
    private ObservableCollectionExt<CheckablePointIdAndPrismUsageType> m_newPrismList;
    private bool m_showMeasurementView;
    private bool m_showBacksightPrismList;

    /// <summary>
    /// Being the last page makes the base NextPage send Finish and return to the management menu
    /// instead of sending Next.
    /// </summary>
    public override bool IsLastPage => true;

    public IFreeStationingWizardPage5Dto FreeStationingWizardPage5Dto
    {
        get => m_freeStationingWizardPage5Dto;
        set
        {
            m_freeStationingWizardPage5Dto = value;
            OnPropertyChanged(nameof(FreeStationingWizardPage5Dto));
        }
    }

    public ObservableCollectionExt<CheckablePointId> PrismList
    {
        get => m_prismList;
        set
        {
            m_prismList = value;
            OnPropertyChanged(nameof(PrismList));
        }
    }

    public ObservableCollectionExt<CheckablePointIdAndPrismUsageType> NewPrismList
    {
        get => m_newPrismList;
        set => SetProperty(ref m_newPrismList, value);
    }

    public bool ShowMeasurementView
    {
        get => m_showMeasurementView;
        set => SetProperty(ref m_showMeasurementView, value);
    }

    public bool ShowBacksightPrismList
    {
        get => m_showBacksightPrismList;
        set => SetProperty(ref m_showBacksightPrismList, value);
    }

    public ICommand MeasureAnotherPrismCommand { get; set; }

    public FreeStationingWizardPage5VM([NotNull] IWebSocketService webSocketService, [NotNull] IViewProvider viewProvider)
        : base(webSocketService, viewProvider)
    {
        IsWaitingData = true;
        ShowMeasurementView = true;
        // The collections are created here and never replaced, so Handle can clear and refill them
        // without null checks.
        PrismList = [];
        NewPrismList = [];
        ShowBacksightPrismList = true;

        MeasureAnotherPrismCommand = new RelayCommand(MeasureAnotherPrism);
    }

    /// <summary>
    /// The flags are reset before each showing, so stale results are not displayed while the new
    /// state is requested. The state comes back through HandleBroadcastStream, not as a return
    /// value.
    /// </summary>
    public override async void InitializeViewModel(object param)
    {
        IsWaitingData = true;
        ShowMeasurementView = true;
        ShowBacksightPrismList = true;

        base.InitializeViewModel(param);

        await GetPageState();
    }

    private async Task GetPageState()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page5.GetState);
    }

    public override bool IsNextCommandEnabled()
    {
        // The property pattern is false for a null DTO, so Next stays disabled until state
        // arrives. The same holds for Previous below.
        return m_freeStationingWizardPage5Dto is { NextCommandEnabled: true };
    }

    public override bool IsPreviousCommandEnabled()
    {
        return m_freeStationingWizardPage5Dto is { PreviousCommandEnabled: true };
    }

    public override void HandleBroadcastStream([NotNull] ServerBroadcast message)
    {
        // Broadcasts are ignored unless this instance is bound to the current view, so a page that
        // is not shown neither reacts nor passes the message to the base.
        if (!ReferenceEquals(ViewProvider.CurrentView?.BindingContext, this))
        {
            return;
        }
        // The context comparison ignores case. Only object payloads are deserialized; other types
        // fall through to the base handler.
        if (message.Context.Equals(RemoteCommandPaths.FreeStationing.Page5.GetState, StringComparison.OrdinalIgnoreCase)
            && message.MessageType is MessageType.Object)
        {
            Handle(message.Payload);
        }
        base.HandleBroadcastStream(message);
    }

    private void Handle(object messagePayload)
    {
        try
        {
            // A payload that is not a JObject makes this cast throw; the exception is caught below
            // and shown instead of reaching the broadcast loop.
            var payload = (JObject)messagePayload;
            FreeStationingWizardPage5Dto = payload.ToObject<FreeStationingWizardPage5Dto>();
        }
        catch (Exception exception)
        {
            ShowErrorMessage(exception);
            return;
        }

        if (FreeStationingWizardPage5Dto is null)
        {
            return;
        }

        // When a cancel the user requested has been confirmed by the server, CanBeCancel has
        // already navigated away, so the page is not updated.
        if (CanBeCancel(FreeStationingWizardPage5Dto))
        {
            return;
        }

        IsWaitingData = FreeStationingWizardPage5Dto.IsMeasurementRunning;

        // Example: not running with state MeasurementSucceeded hides the measurement view;
        // running, or any other state, shows it.
        ShowMeasurementView = FreeStationingWizardPage5Dto.IsMeasurementRunning
                              || FreeStationingWizardPage5Dto.MeasurementState
                              is not (int)MeasurementState.MeasurementSucceeded;

        // The handler is detached during the rebuild and reattached after it. Only changes made
        // once the list matches the server state reach BacksightPrismModified, and repeated
        // replies never stack subscriptions.
        PrismList.OnItemModified -= BacksightPrismModified;

        PrismList.Clear();
        NewPrismList.Clear();
        FreeStationingWizardPage5Dto.BacksightPrisms.ForEach(p => PrismList.Add(p));
        FreeStationingWizardPage5Dto.NewPrisms.ForEach(p => NewPrismList.Add(p));
        ShowBacksightPrismList = FreeStationingWizardPage5Dto.ShowBacksightPrismList;

        // These notifications are raised by hand because the collections were refilled in place,
        // not replaced.
        OnPropertyChanged(nameof(FreeStationingWizardPage5Dto));
        OnPropertyChanged(nameof(NewPrismList));
        OnPropertyChanged(nameof(PrismList));

        ViewProvider.CurrentViewDto = FreeStationingWizardPage5Dto;

        // After reattaching, the command notifications that follow make Next and Previous re-query
        // the flags of the DTO just stored.
        PrismList.OnItemModified += BacksightPrismModified;

        (NextCommand as RelayCommand)?.NotifyCanExecuteChanged();
        (PreviousCommand as RelayCommand)?.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Only IsChecked changes on CheckablePointId items are forwarded, as the point's ID paired
    /// with its new checked value. The send is not awaited.
    /// </summary>
    private void BacksightPrismModified(object sender, PropertyChangedEventArgs requestArgs)
    {
        if (sender is not CheckablePointId point || requestArgs.PropertyName != nameof(CheckablePointId.IsChecked))
        {
            return;
        }

        m_webSocketService.SendCommand(
            RemoteCommandPaths.FreeStationing.Page5.SetPointWhetherChecked, new KeyValuePair<string, bool>(point.PointId, point.IsChecked));
    }

    /// <summary>
    /// This overrides the base's plain GoBack: it always jumps to the page registered as page 4,
    /// whatever the navigation stack holds.
    /// </summary>
    public override void PreviousPage()
    {
        m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Previous);
        ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.FreeStationingWizardPage4Key]);
    }

    /// <summary>
    /// This also returns to page 4, but tells the server to measure another prism rather than to
    /// step back.
    /// </summary>
    private void MeasureAnotherPrism()
    {
        m_webSocketService.SendCommand(RemoteCommandPaths.FreeStationing.Page5.MeasureAnotherPrism);
        ViewProvider.GoBackTo(VersionManager.PagesMapper[VersionManager.FreeStationingWizardPage4Key]);
    }
}
