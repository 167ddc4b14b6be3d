// The host example: starts the app as Android would and prints the page title and the current
// view key each time they change, until its input closes or the app quits.
using CyveLia.Host;

using var host = await AppHost.StartAsync();
host.WatchScreen((title, viewKey) => Console.WriteLine($"screen: {title} [{viewKey}]"));
var input = Task.Run(() =>
{
    while (Console.ReadLine() != null)
    {
    }
});
await Task.WhenAny(input, host.Terminated);
