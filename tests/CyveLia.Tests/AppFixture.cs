using Newtonsoft.Json.Linq;
using CyveLia.Host;
using GuidanceServer;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CyveLia.Tests;

/// <summary>
/// Starts the app on the host example, with its documents folder in a fresh temporary folder.
/// </summary>
public static class TestApp
{
    static TestApp()
    {
        var home = Directory.CreateTempSubdirectory("cyvelia-").FullName;
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", home);
    }

    public static Task<AppHost> StartAsync() => AppHost.StartAsync();

    /// <summary>
    /// Waits until the condition, read on the main thread, holds.
    /// </summary>
    public static async Task WaitFor(this AppHost host, Func<bool> condition, int seconds = 10)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!await host.Run(condition))
        {
            if (DateTime.UtcNow > end)
            {
                throw new TimeoutException("The condition did not hold in time.");
            }
            await Task.Delay(50);
        }
    }

    /// <summary>
    /// A copy of the state that the shipped scenario broadcasts for the command.
    /// </summary>
    public static JObject ShippedState(this GuidanceServerHost server, string command) =>
        (JObject)server.Rules.First(r => r.Command == command).Broadcasts[0]["Payload"].DeepClone();
}
