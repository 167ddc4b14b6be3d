/*
 * Probes each endpoint of a TbmConfig over a SignalR hub and adopts the first one whose reply
 * carries the configured TbmId. CreateConnections rebuilds the connection and proxy maps, keyed by
 * TbmId plus url. FindAvailableEndpoints then, for each endpoint, subscribes to "SendTbmId",
 * starts the connection if needed and calls "GetTbmId". A matching reply marks its endpoint
 * Connected, and only the first one also sets the default endpoint, DefaultIp and CurrentVersion,
 * saves ConfigBase and raises OnConnectionAvailable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using CyveLia.Models;
using CyveLia.Db;

namespace CyveLia.Service;

public class NetworkEngine
{
    public event EventHandler<TbmConfig> OnConnectionAvailable;

    /// <summary>
    /// Both maps are replaced on every FindAvailableEndpoints call, so a reference taken from an
    /// earlier call no longer reflects the connections in use.
    /// </summary>
    public Dictionary<KeyValuePair<string, string>, IHubProxy> HubProxies { get; set; }
    public Dictionary<KeyValuePair<string, string>, HubConnection> Connections { get; set; }

    public void FindAvailableEndpoints(TbmConfig tbmConfig, IDataAccess dataAccess)
    {
        CreateConnections(tbmConfig);
        // Set by the first matching reply; the loop has ended before any reply comes, so Break
        // cannot stop the later ones.
        var answered = 0;
        Parallel.ForEach(tbmConfig.EndPoints, async (endPoint, state) =>
        {
            try
            {
                var idEndPoint = new KeyValuePair<string, string>(tbmConfig.ConfigBase.TbmId, endPoint.url);
                // The handler is attached before Start and Invoke, so it is already listening when
                // the reply to GetTbmId arrives. A reply whose Text differs from the TbmId returns
                // early and leaves the endpoint's state untouched.
                HubProxies[idEndPoint].On<Message>("SendTbmId", async reply =>
                {
                    try
                    {
                        var tbmId = tbmConfig.ConfigBase.TbmId;
                        var tbmVersion = reply.Value;
                        if (tbmId != reply.Text)
                            return;
                        endPoint.ConnectionState = Models.ConnectionState.Connected;
                        // Only the first answering endpoint becomes the default.
                        if (Interlocked.Exchange(ref answered, 1) == 1)
                            return;
                        var uri = new Uri(idEndPoint.Value);
                        Models.EndPoint defaultEndPoint = null;
                        // With duplicate urls, IsDefault goes to the first listed endpoint with
                        // this url, which need not be the one that answered.
                        foreach (var ep in tbmConfig.EndPoints)
                        {
                            if (ep.url != endPoint.url) continue;
                            defaultEndPoint = ep;
                            break;
                        }

                        if (defaultEndPoint != null)
                            defaultEndPoint.IsDefault = true;
                        // Takes the first address DNS returns for the url's host; an empty result
                        // throws and lands in the catch below.
                        tbmConfig.ConfigBase.DefaultIp = Dns.GetHostAddresses(uri.Host)[0].ToString();
                        tbmConfig.CurrentVersion = tbmVersion;
                        await dataAccess.AddItemAsync(tbmConfig.ConfigBase);
                        OnOnConnectionAvailable(tbmConfig);
                        state.Break();
                    }
                    catch (Exception)
                    {
                        // A failed address lookup or save, as a failed start below, marks this
                        // endpoint Disconnected instead of escaping this async handler.
                        endPoint.ConnectionState = Models.ConnectionState.Disconnected;
                    }
                });
                // Endpoints with the same url share one connection, so an earlier iteration may
                // already have connected it and Start is then skipped.
                if (Connections[idEndPoint].State != Microsoft.AspNet.SignalR.Client.ConnectionState.Connected)
                    await Connections[idEndPoint].Start(new CustomHttpClient());
                await HubProxies[idEndPoint].Invoke("GetTbmId");
            }
            catch (HttpRequestException)
            {
                // The lookup is by url, so with duplicate urls the first matching entry is the one
                // marked Disconnected.
                var ep = tbmConfig.EndPoints.FirstOrDefault(ep => ep.url == endPoint.url);
                if (ep != null)
                    ep.ConnectionState = Models.ConnectionState.Disconnected;
            }
            catch (Exception)
            {
                var ep = tbmConfig.EndPoints.FirstOrDefault(ep => ep.url == endPoint.url);
                if (ep != null)
                    ep.ConnectionState = Models.ConnectionState.Disconnected;
            }
        });
    }

    /// <summary>
    /// Two endpoints with the same url under one TbmId give equal keys, so they share one
    /// HubConnection and one proxy, and the ContainsKey checks keep Add from throwing on such
    /// duplicates. Every proxy targets the hub named "MobileAccessHub".
    /// </summary>
    private void CreateConnections(TbmConfig tbmConfig)
    {
        Connections = new Dictionary<KeyValuePair<string, string>, HubConnection>();
        HubProxies = new Dictionary<KeyValuePair<string, string>, IHubProxy>();
        foreach (var endPoint in tbmConfig.EndPoints)
        {
            var idEndPoint = new KeyValuePair<string, string>(tbmConfig.ConfigBase.TbmId, endPoint.url);
            if (!Connections.ContainsKey(idEndPoint))
                Connections.Add(idEndPoint, new HubConnection(endPoint.url));
            if (!HubProxies.ContainsKey(idEndPoint))
                HubProxies.Add(idEndPoint, Connections[idEndPoint].CreateHubProxy("MobileAccessHub"));
        }
    }

    protected virtual void OnOnConnectionAvailable(TbmConfig e)
    {
        OnConnectionAvailable?.Invoke(this, e);
    }
}
