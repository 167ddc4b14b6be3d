using Microsoft.Extensions.DependencyInjection;
using CyveLia.Db;
using CyveLia.Host;
using CyveLia.Models;
using CyveLia.ViewModels.App;
using GuidanceServer;

namespace CyveLia.Tests;

/// <summary>
/// The guidance-server stand-in answering from the shipped scenario on 127.0.0.1, and the app on
/// the host with the sample machine stored and checked on its list.
/// </summary>
public sealed class MachineSession : IAsyncDisposable
{
    public const string TbmId = "TBM-42";

    public GuidanceServerHost Server { get; } = new();
    public AppHost Host { get; private set; }
    public LandingPageViewModel Landing => Host.MauiApp.Services.GetRequiredService<LandingPageViewModel>();
    public TbmConfig Machine => Landing.Configs.First(c => c.ConfigBase?.TbmId == TbmId);

    public static async Task<MachineSession> StartAsync()
    {
        var session = new MachineSession();
        session.Server.LoadRulesFromFile(GuidanceServerHost.DefaultScenarioPath);
        await session.Server.StartAsync(0);
        session.Host = await TestApp.StartAsync();
        var store = session.Host.MauiApp.Services.GetRequiredService<IDataAccess>();
        await await session.Host.Run(() => store.AddItemAsync(new TbmConfigBase
        {
            TbmId = TbmId, TbmName = "TBM 42", IpNumbers = "127.0.0.1", Port = session.Server.Port,
            Username = "operator", UserUuid = "5f0c2a5e-0000-4000-8000-000000000042", LanguageCode = "en-US"
        }));
        await await session.Host.Run(() => session.Landing.ListTbmConfigurations());
        await session.Host.Run(() => session.Landing.RefreshTbmList.Execute(null));
        await session.Host.WaitFor(() => !string.IsNullOrEmpty(session.Machine.CurrentVersion));
        return session;
    }

    /// <summary>
    /// Taps the machine's tile and waits until the tools menu is shown.
    /// </summary>
    public async Task OpenToolsMenuAsync()
    {
        await Host.Run(() => Landing.ManageSelectedTbmCommand.Execute(Machine));
        await Host.WaitFor(() => Host.ViewProvider.CurrentViewKey == "TbmManagementMenu");
    }

    public async ValueTask DisposeAsync()
    {
        Host?.Dispose();
        await Server.DisposeAsync();
    }
}
