/*
 * Runs the relocation wizard from the tools menu against the scenario-driven guidance server,
 * checking the commands the app sends and how it moves between pages. Each test starts its own
 * MachineSession in OpenPage1Async, and xUnit disposes it through IAsyncLifetime. Pages are
 * reached with NextAsync, which keeps pressing Next until the wanted view key is shown. Sent waits
 * for a command at the server and converts its parameter to the expected type. Texts flattens the
 * visible labels and entries into one newline-joined string, so screen checks are substring
 * checks.
 */
using Microsoft.Maui.Controls;
using Newtonsoft.Json.Linq;
using CyveLia.ViewModels.Pririzo;
using CyveLia.ViewModels.Pririzo.RelocationWizard;
using GuidanceServer;

namespace CyveLia.Tests;

/// <summary>
/// xUnit creates one instance per test, so m_session belongs to a single test.
/// </summary>
public class RelocationTests : IAsyncLifetime
{
    /// <summary>
    /// Set only by OpenPage1Async, which each test must call before using Host or Server.
    /// </summary>
    private MachineSession m_session;

    private CyveLia.Host.AppHost Host => m_session.Host;

    private GuidanceServerHost Server => m_session.Server;

    /// <summary>
    /// Nothing to start here: the session needs the test running before OpenPage1Async creates it.
    /// </summary>
    public Task InitializeAsync() => Task.CompletedTask;

    public async Task DisposeAsync() => await m_session.DisposeAsync();

    [Fact]
    public async Task Relocation_RunsFromTheToolsMenuThroughEveryPageToFinish()
    {
        var page1 = await OpenPage1Async();
        var host = Host;
        await host.Run(() =>
        {
            Assert.Equal("Relocation", host.ViewProvider.CurrentViewDto.DialogTitle);
            var screen = Texts(host.ViewProvider.CurrentView);
            Assert.Contains("ST-07", screen);
            // screen is one joined string, so Contains here checks for a substring, not an
            // element.
            Assert.Contains("TP1 (2024-05-01 10:00)", screen);
            Assert.Equal(new[] { "BS1", "BS2" }, page1.BacksightPrisms.Select(p => p.PointID));
            page1.IsTwoFaces = false;
            page1.NumberSets = "3";
            page1.BacksightPrisms[1].IsToBeMeasured = false;
        });
        // Each setter reaches the server as its own command. The parameter is converted to the
        // expected type: false for two faces, 3 for sets, and the key of the point left
        // unmeasured.
        Assert.False(await Sent<bool>("RelocationWizardPage1SetTwoFaces"));
        Assert.Equal(3, await Sent<int>("RelocationWizardPage1SetNumberSets"));
        Assert.Equal("BS2", (await Sent<KeyValuePair<string, bool>>("RelocationWizardPage1SetPointWhetherMeasured")).Key);

        var page2 = await NextAsync<RelocationWizardPage2VM>(page1, "RelocationWizardPage2");
        await host.WaitFor(() => !page2.IsWaitingData && page2.PrismList.Count == 2);
        await host.Run(() => Assert.Contains("[mm]", page2.QCorrectionHeader));

        var page3 = await NextAsync<RelocationWizardPage3VM>(page2, "RelocationWizardPage3");
        await host.WaitFor(() => page3.PointId == "ST-08" && !page3.IsWaitingData);
        // The first SetPointId parameter is empty, even though the page then shows ST-08 from the
        // server.
        Assert.Equal("", await Sent<string>("RelocationWizardPage3SetPointId"));
        await host.Run(() =>
        {
            Assert.Equal("Circular prism", page3.SelectedPrismType.Value);
            Assert.Equal("1240", page3.PosChainage);
            page3.PosHor = "2.5";
            // A comma decimal is sent as 0, while "2.5" goes out as 2.5, as the asserts below
            // show.
            page3.PosVert = "1,5";
            page3.AimManually = true;
        });
        Assert.Equal(2.5, await Sent<double>("RelocationWizardPage3SetPosHor"));
        Assert.Equal(0, await Sent<double>("RelocationWizardPage3SetPosVert"));
        Assert.True(await Sent<bool>("RelocationWizardPage3SetAimManually"));
        // Choosing manual aiming must make the server switch on the joystick and enable Next
        // before page 3b can be reached.
        await host.WaitFor(() => page3.UseJoystick && page3.NextCommand.CanExecute(null));

        var page3b = await NextAsync<RelocationWizardPage3bVM>(page3, "RelocationWizardPage3b");
        // Page 3b starts with the joystick enabled at turning speed 1.
        await host.WaitFor(() => page3b.IsJoystickEnabled && page3b.TurningSpeed == 1);
        await host.Run(() =>
        {
            page3b.TurnToDirectionCommand.Execute("Left");
            page3b.TurnToDirectionStopCommand.Execute(null);
            page3b.TurningSpeed = 2;
        });
        Assert.Equal("Left", await Sent<string>("RelocationWizardPage3bTurnToDirection"));
        // The stop command carries no parameter checked here, so only its arrival is awaited.
        await Server.WaitForCommandAsync("RelocationWizardPage3bTurnToDirectionStop");
        Assert.Equal(2, await Sent<int>("RelocationWizardPage3bSetTurningSpeed"));

        var page4 = await NextAsync<RelocationWizardPage4VM>(page3b, "RelocationWizardPage4");
        await host.WaitFor(() => !page4.IsWaitingData);
        // In tree order, the point, the axis name and its value come out as consecutive lines.
        await host.Run(() => Assert.Contains("ST-08\nEasting\n5432.101", Texts(host.ViewProvider.CurrentView)));

        var page5 = await NextAsync<RelocationWizardPage5VM>(page4, "RelocationWizardPage5");
        await host.WaitFor(() => !page5.IsWaitingData && page5.BacksightPrisms.Count == 2);
        // The view's own Previous button is checked for being enabled, not just the command's
        // CanExecute.
        await host.WaitFor(() => host.ViewProvider.CurrentView.GetVisualTreeDescendants().OfType<Button>()
            .Single(b => b.Command == page5.PreviousCommand).IsEnabled);
        await host.Run(() => page5.UseJoystick = true);
        Assert.True(await Sent<bool>("RelocationWizardPage5SetJoystickUsage"));

        var page5b = await NextAsync<RelocationWizardPage5bVM>(page5, "RelocationWizardPage5b");
        await host.WaitFor(() => page5b.IsJoystickEnabled);

        // Repeat before the page's first state still sends the repeat.
        Server.OnInvoke = call => call.Command == "RelocationWizardPage6GetState" ? new() : null;
        // NextAsync waits for page 6 to be bound but not for its state, so Repeat runs before any
        // state has arrived.
        var page6 = await NextAsync<RelocationWizardPage6VM>(page5b, "RelocationWizardPage6");
        await host.Run(() => page6.RepeatCommand.Execute(null));
        await Server.WaitForCommandAsync("RelocationWizardPage6Repeat");
        // With the hook cleared, calls are answered from the scenario again. The test then expects
        // page 6 to fill with two prisms.
        Server.OnInvoke = null;
        await host.WaitFor(() => !page6.IsWaitingData && page6.PrismList.Count == 2);
        await host.Run(() => page6.PrismList[0].IsToBeSaved = false);
        Assert.Equal("BS1", (await Sent<KeyValuePair<string, bool>>("RelocationWizardPage6SetPointWhetherSaved")).Key);

        var page7 = await NextAsync<RelocationWizardPage7VM>(page6, "RelocationWizardPage7");
        await host.WaitFor(() => !page7.IsWaitingData);
        // Header, two values and their difference appear as consecutive lines of page 7.
        await host.Run(() => Assert.Contains("Deviation [m]\n5432.101\n5432.103\n0.002", Texts(host.ViewProvider.CurrentView)));
        await host.Run(() => page7.RepeatCommand.Execute(null));
        await Server.WaitForCommandAsync("RelocationWizardPage7Repeat");

        await host.Run(() => page7.NextCommand.Execute(null));
        // Next on the last page sends the wizard's Finish command and returns the app to the tools
        // menu.
        await Server.WaitForCommandAsync("RelocationWizardFinish");
        await host.WaitFor(() => host.ViewProvider.CurrentViewKey == "TbmManagementMenu");
    }

    [Fact]
    public async Task AddPrism_OnPages1And5_IsUsableOncePickedAndSendsThePrism()
    {
        RelocationWizardPageBase page = await OpenPage1Async();
        var host = Host;
        // page starts on page 1, so the first NextAsync returns at once. The second one walks
        // forward to page 5.
        foreach (var key in new[] { "RelocationWizardPage1", "RelocationWizardPage5" })
        {
            // The base type is enough here. AddPrismCommand is read dynamically because it is not
            // on RelocationWizardPageBase.
            page = await NextAsync<RelocationWizardPageBase>(page, key);
            var add = await host.Run(() => host.ViewProvider.CurrentView.GetVisualTreeDescendants().OfType<Button>()
                .Single(b => b.Command == ((dynamic)page).AddPrismCommand));
            Picker picker = null;
            // The prism picker is the single picker whose items have arrived. The wait assigns it
            // for later use.
            await host.WaitFor(() => (picker = host.ViewProvider.CurrentView.GetVisualTreeDescendants().OfType<Picker>().SingleOrDefault(p => p.ItemsSource?.Count > 0)) != null);
            // Before a prism is picked, the add button must stay disabled.
            await host.Run(() => Assert.False(add.IsEnabled));
            await host.Run(() => picker.SelectedItem = picker.ItemsSource[0]);
            await host.Run(() => Assert.True(add.IsEnabled));
            await host.Run(() => add.Command.Execute(null));
            // Both pages send the picked prism, P10, under their own prefix.
            Assert.Equal("P10", await Sent<string>(key + "AddBacksightPrism"));
        }
    }

    [Fact]
    public async Task Previous_RefillsTheEarlierPage_AndCancelLeavesOnlyWhenTheServerConfirms()
    {
        var page1 = await OpenPage1Async();
        var host = Host;
        // NextAsync walks from page 1 to page 4, passing each page between.
        var page4 = await NextAsync<RelocationWizardPage4VM>(page1, "RelocationWizardPage4");
        await host.WaitFor(() => page4.PreviousCommand.CanExecute(null));
        // Back while the server disables Previous is refused, and page 4 keeps its page data.
        var state = Server.ShippedState("RelocationWizardPage4GetState");
        // The copy of the shipped state disables Previous. The original stays unchanged and is
        // pushed again afterwards.
        await Server.PushBroadcast("RelocationWizardPage4GetState", new JObject(state) { ["PreviousCommandEnabled"] = false });
        await host.WaitFor(() => !page4.PreviousCommand.CanExecute(null));
        // GoBack is refused while Previous is disabled: the view data must be the very same object
        // afterwards.
        await host.Run(() => { var data = host.ViewProvider.CurrentViewDto; host.ViewProvider.GoBack(); Assert.Same(data, host.ViewProvider.CurrentViewDto); });
        await Server.PushBroadcast("RelocationWizardPage4GetState", state);
        await host.WaitFor(() => page4.PreviousCommand.CanExecute(null));
        Server.ClearReceived();
        await host.Run(() => page4.PreviousCommand.Execute(null));
        await Server.WaitForCommandAsync("RelocationWizardPrevious");
        // Going back sends Previous, and then page 3 asks for its state again, so it is refilled
        // rather than restored.
        await Server.WaitForCommandAsync("RelocationWizardPage3GetState");
        var page3 = await Current<RelocationWizardPage3VM>();
        await host.WaitFor(() => !page3.IsWaitingData);
        // A state with both commands disabled and no manual aiming keeps the page waiting.
        var page3State = Server.ShippedState("RelocationWizardPage3GetState");
        // Without manual aiming or joystick, and with both commands disabled, page 3 must count as
        // waiting.
        foreach (var key in new[] { "AimManually", "UseJoystick", "NextCommandEnabled", "PreviousCommandEnabled" })
            page3State[key] = false;
        await Server.PushBroadcast("RelocationWizardPage3GetState", page3State);
        await host.WaitFor(() => !page3.PreviousCommand.CanExecute(null));
        await host.Run(() => Assert.True(page3.IsWaitingData));

        // Placed first, this rule answers the cancel instead of the scenario. While that answer is
        // pending, the host reports cancelling and stays on page 3.
        Server.AddRules("""[{"command":"RelocationWizardCancel","sameAs":["RelocationWizardPage3GetState"],"delayMs":1000}]""", first: true);
        await host.Run(() => page3.CancelCommand.Execute(null));
        await Server.WaitForCommandAsync("RelocationWizardCancel");
        await host.Run(() => Assert.Equal((true, "RelocationWizardPage3"), (host.ViewProvider.IsCancelling, host.ViewProvider.CurrentViewKey)));
        await host.WaitFor(() => host.ViewProvider.CurrentViewKey == "TbmManagementMenu");
    }

    [Fact]
    public async Task Cancel_WaitsAgainAfterAConfirmedCancel_AndLeavesAtOnceAfterTheWaitRunsOutOrWhileDisconnected()
    {
        var page1 = await OpenPage1Async();
        var host = Host;
        await host.Run(() => page1.CancelCommand.Execute(null));
        await host.WaitFor(() => host.ViewProvider.CurrentViewKey == "TbmManagementMenu");
        // Pauses 15.5 s before launching again, then alters the server's answer to the cancel
        // command.
        await Task.Delay(15500);
        await LaunchAsync();
        Server.OnInvoke = call => call.Command == "RelocationWizardCancel" ? ScenarioRule.For("Command") : null;
        Server.ClearReceived();
        await host.Run(() => page1.CancelCommand.Execute(null));
        await Server.WaitForCommandAsync("RelocationWizardCancel");
        // After that answer, cancel keeps page 1 shown instead of leaving.
        await host.Run(() => Assert.Equal("RelocationWizardPage1", host.ViewProvider.CurrentViewKey));

        await Task.Delay(15500);
        Server.ClearReceived();
        await host.Run(() => page1.CancelCommand.Execute(null));
        // After a further 15.5 s pause, cancel leaves at once, before any answer. The command is
        // still sent.
        await host.Run(() => Assert.Equal("TbmManagementMenu", host.ViewProvider.CurrentViewKey));
        await Server.WaitForCommandAsync("RelocationWizardCancel");

        await LaunchAsync();
        // Stopping the server drops the connection. Once page 1 reports it is not connected,
        // cancel must leave at once.
        await Server.StopAsync();
        await host.WaitFor(() => page1.State != CyveLia.Models.ConnectionState.Connected);
        await host.Run(() => page1.CancelCommand.Execute(null));
        await host.Run(() => Assert.Equal("TbmManagementMenu", host.ViewProvider.CurrentViewKey));
    }

    /// <summary>
    /// Starts the stand-in and the app, opens the tools menu and starts the relocation wizard;
    /// returns page 1's view model.
    /// </summary>
    private async Task<RelocationWizardPage1VM> OpenPage1Async()
    {
        // Each test starts a fresh server and app here, which DisposeAsync later disposes.
        m_session = await MachineSession.StartAsync();
        await m_session.OpenToolsMenuAsync();
        await LaunchAsync();
        return await Current<RelocationWizardPage1VM>();
    }

    /// <summary>
    /// Taps Relocation in the tools menu once it is usable; returns once page 1 shows its state.
    /// </summary>
    private async Task LaunchAsync()
    {
        var host = Host;
        var menu = await host.Run(() => (TbmManagementMenuViewModel)host.ViewProvider.CurrentView.BindingContext);
        // The relocation entry needs both the server's enable flag and the user's permission
        // before it is pressed.
        await host.WaitFor(() => menu.IsRelocationEnabled && menu.HasPermissionForRelocation);
        await host.Run(() => menu.LaunchRelocationCommand.Execute(null));
        await Server.WaitForCommandAsync("TbmManagementMenuLaunchRelocationWizard");
        // Page 1 counts as shown only once its server data is bound, not merely when its view
        // model is current.
        await host.WaitFor(() => host.ViewProvider.CurrentView?.BindingContext is RelocationWizardPage1VM { RelocationWizardPage1Dto: not null });
    }

    /// <summary>
    /// Taps Next, page after page, until the page of the key is shown; returns its view model.
    /// </summary>
    private async Task<T> NextAsync<T>(RelocationWizardPageBase page, string key) where T : RelocationWizardPageBase
    {
        // If the key is already shown, no Next is pressed and the given page is returned cast to
        // T.
        while (await Host.Run(() => Host.ViewProvider.CurrentViewKey) != key)
        {
            // The loop variable is copied so each lambda sees the page that Next was pressed on.
            var from = page;
            await Host.WaitFor(() => from.NextCommand.CanExecute(null));
            await Host.Run(() => from.NextCommand.Execute(null));
            // Waits for a different view model rather than a key, since every step must move to a
            // new page.
            await Host.WaitFor(() => Host.ViewProvider.CurrentView.BindingContext != from);
            page = await Current<RelocationWizardPageBase>();
        }
        // The cast throws if the page of the key isn't a T.
        return (T)page;
    }

    /// <summary>
    /// Reads the current view model on the host's thread, cast to the caller's type.
    /// </summary>
    private Task<T> Current<T>() => Host.Run(() => (T)Host.ViewProvider.CurrentView.BindingContext);

    /// <summary>
    /// Waits for the command at the stand-in and returns its parameter.
    /// </summary>
    private async Task<T> Sent<T>(string command) =>
        (await Server.WaitForCommandAsync(command)).Parameter!.ToObject<T>();

    /// <summary>
    /// The texts of the shown labels and entries, in the order of the visual tree.
    /// </summary>
    private static string Texts(IVisualTreeElement element) => element is VisualElement { IsVisible: false } ? "" :
        string.Join("\n", new[] { (element as Label)?.Text ?? (element as InputView)?.Text }
            .Concat(element.GetVisualChildren().Select(Texts)).Where(t => !string.IsNullOrEmpty(t)));
}
