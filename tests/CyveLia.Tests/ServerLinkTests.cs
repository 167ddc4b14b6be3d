/*
 * Tests the app's IWebSocketService and NetworkEngine, taken from the app's service container or
 * created directly, against an in-process GuidanceServerHost. The first two tests start their own
 * server and a TestApp: they connect, log in, send a command, receive a broadcast, and check
 * failures before connecting and on a refused login. The last test uses a full MachineSession to
 * check how endpoint discovery marks endpoints, stores the address and version, and announces a
 * machine. Calls report their outcome through result objects, whose IsFailed flag and
 * ErrorMessageUserFriendly key are checked.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using CyveLia.Db;
using CyveLia.Models;
using CyveLia.Service;
using GuidanceServer;

namespace CyveLia.Tests;

/// <summary>
/// The app's link to the guidance server (WebSocketService, NetworkEngine as MauiProgram
/// registers them) against the stand-in.
/// </summary>
public class ServerLinkTests
{
    /// <summary>
    /// User sent with Login; its Username and UserUuid must reach the server unchanged.
    /// </summary>
    static readonly TbmConfigBase s_user = new() { TbmId = MachineSession.TbmId, Username = "operator", UserUuid = "uuid-42" };

    [Fact]
    public async Task ConnectLoginCommandAndBroadcast()
    {
        await using var server = new GuidanceServerHost();
        // Port 0 asks for a free port, so tests running at the same time do not clash.
        await server.StartAsync(0);
        using var host = await TestApp.StartAsync();
        var link = host.MauiApp.Services.GetRequiredService<IWebSocketService>();

        Assert.False((await link.ConnectAsync(server.ServiceUrl)).IsFailed);
        Assert.False((await link.Login(s_user)).IsFailed);
        var login = await server.WaitForMethodAsync("Login");
        Assert.Equal(("operator", "uuid-42"), (login.Username, login.UserUuid));

        Assert.False((await link.SendCommand("CommonChangeLanguage", "de-DE")).IsFailed);
        Assert.Equal("de-DE", (string)(await server.WaitForCommandAsync("CommonChangeLanguage")).Parameter);

        // FirstAsync is subscribed before the push so the broadcast cannot be missed. WaitAsync
        // bounds the wait to 10 seconds.
        var received = link.BroadcastStream.FirstAsync().ToTask();
        await server.PushBroadcast("TbmManagementMenuGetState", new { IsNavigationStarted = true });
        var broadcast = await received.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal((MessageType.Object, "TbmManagementMenuGetState"), (broadcast.MessageType, broadcast.Context));
        link.Disconnect();

        // A new connection after Disconnect logs in again.
        Assert.False((await link.ConnectAsync(server.ServiceUrl)).IsFailed);
        Assert.False((await link.Login(s_user)).IsFailed);
        // The second login must arrive on a new connection id, not the first one.
        await server.WaitForCallAsync(c => c.Method == "Login" && c.ConnectionId != login.ConnectionId);
        link.Disconnect();
    }

    [Fact]
    public async Task RefusedLoginAndCommandWhileDisconnected_Fail()
    {
        // This server answers every Login with an error.
        await using var server = new GuidanceServerHost(new[] { new ScenarioRule { Method = "Login", Error = "refused" } });
        await server.StartAsync(0);
        using var host = await TestApp.StartAsync();
        var link = host.MauiApp.Services.GetRequiredService<IWebSocketService>();

        // A command sent before any connection fails with the not-connected key.
        Assert.Equal("Common.RequestFailure.NotConnectedToTheServer", (await link.SendCommand("TbmManagementMenuGetState")).ErrorMessageUserFriendly);

        await link.ConnectAsync(server.ServiceUrl);
        var login = await link.Login(s_user);
        // The refused login surfaces as this key, and the link must not count as logged in.
        Assert.Equal("CyveLia.Core.Connection.UserNotAuthorizedException", login.ErrorMessageUserFriendly);
        Assert.False(link.IsLoggedIn);
        link.Disconnect();
    }

    [Fact]
    public async Task FindAvailableEndpoints_MarksTheAnsweringEndpointAndStoresTheVersion()
    {
        await using var session = await MachineSession.StartAsync();
        var machine = await session.Host.Run(() => session.Machine);

        var endPoint = Assert.Single(machine.EndPoints);
        Assert.Equal((ConnectionState.Connected, true), (endPoint.ConnectionState, endPoint.IsDefault));
        Assert.Equal("1.1.0", machine.CurrentVersion);
        var store = session.Host.MauiApp.Services.GetRequiredService<IDataAccess>();
        // Run hands back the Task of GetItem, hence the double await; the stored default address
        // is the one that answered.
        Assert.Equal("127.0.0.1", (await await session.Host.Run(() => store.GetItem(MachineSession.TbmId))).DefaultIp);

        // When two endpoints of the machine answer, only one becomes the default and is announced.
        var twice = new TbmConfig(new TbmConfigBase { TbmId = MachineSession.TbmId, TbmName = "TBM 42", IpNumbers = "127.0.0.1|localhost", Port = session.Server.Port });
        var engine = new NetworkEngine();
        var announced = 0;
        engine.OnConnectionAvailable += (_, _) => Interlocked.Increment(ref announced);
        await session.Host.Run(() => engine.FindAvailableEndpoints(twice, store));
        await session.Host.WaitFor(() => announced > 0 && twice.EndPoints.All(ep => ep.ConnectionState == ConnectionState.Connected));
        // The extra half second lets a late second announcement arrive before the check of exactly
        // one default and one announcement.
        await Task.Delay(500);
        await session.Host.Run(() => Assert.Equal((1, 1), (twice.EndPoints.Count(ep => ep.IsDefault), announced)));
    }
}
