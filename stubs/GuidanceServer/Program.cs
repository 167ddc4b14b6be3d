// A stand-in for the guidance server: it answers the app from a scenario and does no guidance.
using System.Runtime.InteropServices;

namespace GuidanceServer;

/// <summary>
/// Runs the stand-in from the command line:
/// <c>dotnet run --project stubs/GuidanceServer -- --urls http://127.0.0.1:8090 --scenario stubs/GuidanceServer/scenario.json</c>.
/// It stops on SIGTERM or Ctrl-C.
/// </summary>
internal static class Program
{
  private const string Usage =
    "GuidanceServer: a stand-in for the guidance server; it answers from a scenario and does no guidance.\n" +
    "Usage: GuidanceServer [--urls http://127.0.0.1:PORT] [--port PORT] [--scenario FILE] [--disconnect-timeout SECONDS] [--quiet]\n" +
    "  --urls      the URL to listen on (always bound to 127.0.0.1; default http://127.0.0.1:8090)\n" +
    "  --scenario  a JSON list of rules (default: the scenario.json beside the program)\n" +
    "  --disconnect-timeout  seconds a client keeps reconnecting to a lost link (default 30, at least 6)\n" +
    "  --quiet     do not print the calls received\n" +
    "The app's URL is then http://127.0.0.1:PORT/tunisservice; control endpoints are under /control/.";

  private static async Task<int> Main(string[] args)
  {
    string url = Environment.GetEnvironmentVariable("ASPNETCORE_URLS") ?? "http://127.0.0.1:8090";
    string? scenario = null;
    double? disconnectTimeout = null;
    var quiet = false;

    for (var i = 0; i < args.Length; i++)
    {
      var arg = args[i];
      string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException($"{arg} needs a value.");
      try
      {
        switch (arg)
        {
          case "--urls":
          case "--url":
            url = Next();
            break;
          case "--port":
            url = "http://127.0.0.1:" + int.Parse(Next());
            break;
          case "--scenario":
            scenario = Next();
            break;
          case "--disconnect-timeout":
            disconnectTimeout = double.Parse(Next(), System.Globalization.CultureInfo.InvariantCulture);
            if (disconnectTimeout < 6)
            {
              throw new ArgumentException("--disconnect-timeout must be at least 6 seconds (the client's heartbeat is 5 s).");
            }

            break;
          case "--quiet":
            quiet = true;
            break;
          case "-h":
          case "--help":
            Console.WriteLine(Usage);
            return 0;
          default:
            if (arg.StartsWith("--urls=", StringComparison.Ordinal))
            {
              url = arg.Substring("--urls=".Length);
              break;
            }

            if (arg.StartsWith("--scenario=", StringComparison.Ordinal))
            {
              scenario = arg.Substring("--scenario=".Length);
              break;
            }

            Console.Error.WriteLine($"Unknown argument {arg}.\n{Usage}");
            return 2;
        }
      }
      catch (Exception e) when (e is ArgumentException or FormatException)
      {
        Console.Error.WriteLine(e.Message + "\n" + Usage);
        return 2;
      }
    }

    scenario ??= File.Exists(GuidanceServerHost.DefaultScenarioPath) ? GuidanceServerHost.DefaultScenarioPath : null;

    await using var host = new GuidanceServerHost();
    if (disconnectTimeout.HasValue)
    {
      host.DisconnectTimeout = disconnectTimeout.Value;
    }

    if (scenario != null)
    {
      try
      {
        host.LoadRulesFromFile(scenario);
      }
      catch (Exception e) when (e is IOException or UnauthorizedAccessException or Newtonsoft.Json.JsonException)
      {
        Console.Error.WriteLine($"Cannot load the scenario {scenario}: {e.Message}");
        return 1;
      }
    }

    if (!quiet)
    {
      host.CallReceived += (_, call) => Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} [{call.ConnectionId[..8]}] {call}");
      host.LinksChanged += (_, count) => Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} links open: {count}");
    }

    var stop = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
    void OnSignal(PosixSignalContext context)
    {
      context.Cancel = true;
      stop.TrySetResult();
    }

    using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, OnSignal);
    using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, OnSignal);
    using var sigquit = PosixSignalRegistration.Create(PosixSignal.SIGQUIT, OnSignal);

    string baseAddress;
    try
    {
      baseAddress = await host.StartAsync(url);
    }
    catch (IOException e)
    {
      Console.Error.WriteLine($"Cannot listen on {url}: {e.Message}");
      return 1;
    }

    Console.WriteLine($"Guidance-server stand-in listening on {baseAddress} (app URL {host.ServiceUrl}), " +
                      $"{host.Rules.Count} rules from {scenario ?? "no scenario"}; control under {baseAddress}/control/. Stop with Ctrl-C or SIGTERM.");
    await stop.Task;
    Console.WriteLine("Stopping.");
    await host.StopAsync();
    return 0;
  }
}
