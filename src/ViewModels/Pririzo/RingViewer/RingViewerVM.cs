/*
 * Drives the ring viewer page over the web socket. It requests the page state; when the matching
 * broadcast arrives, it stores the RingViewerDto and pushes its parts into the ring control, the
 * next-ring picker and the TSC and lead panels. It then asks the ring list and TSC reference ring
 * view models for their own state. The build-ring and slum-measurement commands send a request and
 * set IsWaitingData, which stays set until the next state response. The stored DTO is the only
 * input to both commands' enablement.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.ViewModels.Pririzo.RingViewer.Ring;

namespace CyveLia.ViewModels.Pririzo.RingViewer;

public class RingViewerVM : ConnectedObservableObject
{
    private readonly TscReferenceRingVM m_tscReferenceRing;
    private readonly RingListVM         m_ringList;
    /// <summary>
    /// This stays null until the first state response, so both commands start disabled.
    /// </summary>
    private          RingViewerDto?     m_ringViewerDto;
    private          string?            m_deviationUnit;
    private          bool               m_crossJointsLegendVisible;

    private          RingUCVM? m_ringUcVM;
    private ObservableCollection<string>? m_availableNextRings;
    private string?            m_selectedNextRing;
    private bool               m_isWaitingData;
    private bool               m_showRingList;

    public override string PageTitle => LanguageHelper.GetStringFromKey("CyveLia.Core.Views.TbmManagementMenu.RingViewer");

    public ICommand SlumMeasurementCommand { get; set; }

    public string? DeviationUnit
    {
        get => m_deviationUnit;
        set => SetProperty(ref m_deviationUnit, value);
    }

    public bool CrossJointsLegendVisible
    {
        get => m_crossJointsLegendVisible;
        set => SetProperty(ref m_crossJointsLegendVisible, value);
    }

    public ObservableCollection<string>? AvailableNextRings
    {
        get => m_availableNextRings;
        set => SetProperty(ref m_availableNextRings, value);
    }
    public string? SelectedNextRing
    {
        get => m_selectedNextRing;
        set
        {
            // RingPickerEnabled is re-notified only when SetRemoteValue returns true.
            if (SetRemoteValue(ref m_selectedNextRing, value, RemoteCommandPaths.RingViewer.SetSelectedNextRing))
            {
                OnPropertyChanged(nameof(RingPickerEnabled));
            }
        }
    }

    public RingUCVM? RingUcVM
    {
        get => m_ringUcVM;
        set => SetProperty(ref m_ringUcVM, value);
    }

    public ICommand BuildRingCommand { get; set; }

    public bool RingPickerEnabled => m_selectedNextRing != null;

    public bool IsWaitingData
    {
        get => m_isWaitingData;
        set => SetProperty(ref m_isWaitingData, value);
    }

    public bool ShowRingList
    {
        get => m_showRingList;
        set => SetProperty(ref m_showRingList, value);
    }

    public TscPrevNextVM TscPrevNextVM { get; } = new();
    public LeadPrevNextVM LeadPrevNextVM { get; } = new();

    public RingViewerVM(IWebSocketService webSocketService, TscReferenceRingVM tscReferenceRing, RingListVM ringList) : base(webSocketService)
    {
        m_tscReferenceRing                       = tscReferenceRing;
        // Gives the TSC reference ring view model a back-reference to this page view model.
        m_tscReferenceRing.RingViewerVM     = this;
        m_ringList                          = ringList;
        SlumMeasurementCommand              = new RelayCommand(async ()=>await OnSlumMeasurementCommand(), CanExecuteSlumMeasurement);
        BuildRingCommand                    = new RelayCommand(async ()=>await OnBuildRingCommand(), CanExecuteBuildRing);
        RingUcVM                            = new();
    }

    public override void HandleBroadcastStream(ServerBroadcast message)
    {
        if (message.Context.Equals(RemoteCommandPaths.RingViewer.GetRingViewerState, StringComparison.OrdinalIgnoreCase) &&
            message.MessageType == MessageType.Object)
        {
            HandleGetStateResponse(message.Payload!);
        }
        else if (message.Context.Equals(RemoteCommandPaths.Common.UserNotification.MessageBox))
        {
            HandleMessageBox(message.Payload!);
        }
    }

    private void HandleGetStateResponse(object messagePayload)
    {
        m_isRemoteSet = true;
        try
        {
            var ringViewerDto = ((JObject)messagePayload).ToObject<RingViewerDto>();
            m_ringViewerDto                  =   ringViewerDto!;
            DeviationUnit                    =   ringViewerDto!.DeviationUnit;
            CrossJointsLegendVisible         =   ringViewerDto.CrossJointsLegendVisible;
            ShowRingList                     =   ringViewerDto.ShowRingList;
            // RingUcVM must be updated before SetNextRings, because SetNextRings builds the picker
            // from RingUcVM.NextRingsVM.NextRings.
            RingUcVM!.ProcessDto(ringViewerDto.RingUcDto);
            SetNextRings();
            TscPrevNextVM.ProcessDto(ringViewerDto.TscPrevNextDto);
            TscPrevNextVM.IsLemMachine = ringViewerDto.IsLemMachine;
            LeadPrevNextVM.ProcessDto(ringViewerDto.LeadPrevNextDto);
            LeadPrevNextVM.IsLemMachine = ringViewerDto.IsLemMachine;
            // The child state requests run in the background, one after the other, and are not
            // awaited, so this handler finishes before their responses arrive. Both commands then
            // re-query CanExecute against the new m_ringViewerDto.
            Task.Run(async () =>
                     {
                         await m_ringList.GetState();
                         await m_tscReferenceRing.GetState();
                     });
            ((RelayCommand)SlumMeasurementCommand).NotifyCanExecuteChanged();
            ((RelayCommand)BuildRingCommand).NotifyCanExecuteChanged();
        }
        catch (Exception ex)
        {
            ShowErrorMessage(ex);
        }

        // This runs after success or after a caught error, so a pending build or slum request
        // always ends its waiting state here.
        IsWaitingData = false;
        m_isRemoteSet = false;
    }

    public override async void InitializeViewModel(object? param)
    {
        // The page's own state is requested before the child view models initialize and send their
        // requests; on go-back the order is reversed.
        await GetPageState();
        m_tscReferenceRing.InitializeViewModel(param);
        m_ringList.InitializeViewModel(param);
    }

    public override async void InitializeOnGoBackViewModel()
    {
        m_tscReferenceRing.InitializeOnGoBackViewModel();
        m_ringList.InitializeOnGoBackViewModel();
        await GetPageState();
    }

    private bool CanExecuteBuildRing()
    {
        return m_ringViewerDto?.CanBuildRing ?? false;
    }

    private async Task OnBuildRingCommand()
    {
        // This is cleared only in HandleGetStateResponse.
        IsWaitingData = true;
        await m_webSocketService.SendCommand(RemoteCommandPaths.RingViewer.BuildRing);
    }

    private bool CanExecuteSlumMeasurement()
    {
        return m_ringViewerDto?.CanExecuteSlumMeasurement ?? false;
    }

    private async Task OnSlumMeasurementCommand()
    {
        IsWaitingData = true;
        await m_webSocketService.SendCommand(RemoteCommandPaths.RingViewer.TriggerSlumMeasurement);
    }

    private async Task GetPageState()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.RingViewer.GetRingViewerState);
    }

    private void SetNextRings()
    {
        // A fresh collection replaces the old one on each response. Each entry adds Name1, plus
        // Name2 when Visible2 is set: entries (A, B visible) and (C, D hidden) give A, B, C.
        AvailableNextRings = new();
        foreach (var nextRingVM in RingUcVM.NextRingsVM.NextRings)
        {
            AvailableNextRings.Add(nextRingVM.Name1);
            if (nextRingVM.Visible2)
            {
                AvailableNextRings.Add(nextRingVM.Name2);
            }
        }

        // Name1 of the entry with Selected1 wins. If there is none, or its name is empty, Name2 of
        // the entry with Selected2 is used. SingleOrDefault throws when more than one entry
        // matches, and HandleGetStateResponse's catch shows that error.
        var newSelectedNextRing = RingUcVM.NextRingsVM.NextRings.SingleOrDefault(x => x.Selected1)?.Name1;
        if (string.IsNullOrEmpty(newSelectedNextRing))
        {
            newSelectedNextRing = RingUcVM.NextRingsVM.NextRings.SingleOrDefault(x => x.Selected2)?.Name2;
        }

        // This is assigned while m_isRemoteSet is still true from HandleGetStateResponse.
        SelectedNextRing = newSelectedNextRing;
    }
}
