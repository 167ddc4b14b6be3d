// What the platform does with an alert on a device: here it is printed and answered (accept,
// unless the host is told to cancel). MAUI asks the window's services for its internal alert
// subscription interface, which this proxy implements.
using System.Reflection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace CyveLia.Host;

public class AlertAnswerer : DispatchProxy
{
    public static readonly Type SubscriptionType =
        typeof(Window).Assembly.GetType("Microsoft.Maui.Controls.Platform.IAlertManagerSubscription", true);

    /// <summary>
    /// Whether an alert with two buttons is answered with its accept button.
    /// </summary>
    public static bool Accept { get; set; } = true;

    /// <summary>
    /// The alerts shown so far, as "title: message".
    /// </summary>
    public static List<string> Shown { get; } = new();

    public static object Create() => DispatchProxy.Create(SubscriptionType, typeof(AlertAnswerer));

    protected override object Invoke(MethodInfo targetMethod, object[] args)
    {
        switch (args?.ElementAtOrDefault(1))
        {
            case AlertArguments alert:
                var answer = alert.Cancel == null || Accept;
                lock (Shown)
                {
                    Shown.Add($"{alert.Title}: {alert.Message}");
                }
                Console.WriteLine($"alert: {alert.Title}: {alert.Message} -> {(answer ? alert.Accept : alert.Cancel)}");
                alert.SetResult(answer);
                break;
            case ActionSheetArguments sheet:
                Console.WriteLine($"action sheet: {sheet.Title} -> {sheet.Cancel}");
                sheet.SetResult(sheet.Cancel);
                break;
            case PromptArguments prompt:
                Console.WriteLine($"prompt: {prompt.Title} -> {prompt.InitialValue}");
                prompt.SetResult(prompt.InitialValue);
                break;
        }
        return null;
    }
}
