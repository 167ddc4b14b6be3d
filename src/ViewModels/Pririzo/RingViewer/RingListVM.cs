/*
 * Keeps the ring list in sync with the server. InitializeViewModel sends the state request, the
 * matching broadcast is deserialized into a RingListDto, and Rings is cleared and refilled with
 * one RingItem per entry. RingViewerVM also calls GetState after each of its own state responses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Pririzo.Web.WebSockets;
using CyveLia.Models;
using CyveLia.Service;

namespace CyveLia.ViewModels.Pririzo.RingViewer;

public class RingListVM : ConnectedObservableObject
{
    public ObservableCollection<RingItem> Rings { get; } = new();

    public RingListVM(IWebSocketService webSocketService) : base(webSocketService)
    {
    }

    public override async void InitializeViewModel(object? param)
    {
        base.InitializeViewModel(param);
        await GetState();
    }

    public async Task GetState()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.RingViewer.RingList.GetRingListState);
    }

    public override void HandleBroadcastStream(ServerBroadcast message)
    {
        if (message.Context.Equals(RemoteCommandPaths.RingViewer.RingList.GetRingListState, StringComparison.OrdinalIgnoreCase) &&
            message.MessageType == MessageType.Object)
        {
            HandleGetStateResponse(message.Payload!);
        }
    }

    private void HandleGetStateResponse(object messagePayload)
    {
        // The flag is raised for the whole update and lowered afterwards. This also happens when
        // deserialization throws and the error is shown instead.
        m_isRemoteSet = true;
        try
        {
            var ringListDto = ((JObject)messagePayload).ToObject<RingListDto>();
            SetRings(ringListDto!.RingItems!);
            // An empty property name tells bindings that every property may have changed.
            OnPropertyChanged(string.Empty);
        }
        catch (Exception ex)
        {
            ShowErrorMessage(ex);
        }

        m_isRemoteSet = false;
    }

    private void SetRings(IEnumerable<RingItemDto> ringItems)
    {
        // A payload without RingItems leaves the current list in place rather than emptying it.
        if (ringItems == null)
        {
            return;
        }

        Rings.Clear();
        foreach (var ringItem in ringItems)
        {
            Rings.Add(new(ringItem));
        }
    }
}
