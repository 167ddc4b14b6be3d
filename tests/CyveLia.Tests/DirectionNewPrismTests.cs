/*
 * Drives three total-station wizards from the tools menu through the app against a machine
 * session's guidance server: direction control, new segment reference prism and new tunnel target
 * prism. Each test launches a wizard from the menu view model and edits page view models on the
 * main thread. It then checks the compact JSON parameter of each command the server receives and
 * finishes or cancels back to the menu. The static helpers share the pattern: wait for a view key
 * with a view model of the expected type, execute a command through the host, and read server
 * calls. The cancel tests add rules and push broadcasts to control when the server confirms.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;
using CyveLia.ViewModels.Pririzo;
using CyveLia.ViewModels.Pririzo.DirectionControlWizard;
using CyveLia.ViewModels.Pririzo.NewSegmentReferencePrismWizard;
using CyveLia.ViewModels.Pririzo.NewTunnelTargetPrismWizard;
using GuidanceServer;

namespace CyveLia.Tests;

public class DirectionNewPrismTests
{
    /// <summary>
    /// Prefixes of both the view keys and the server commands; each page key or command is one of
    /// these plus a suffix.
    /// </summary>
    const string DC = "DirectionControlWizard", SR = "NewSegmentReferencePrismWizard", TT = "NewTunnelTargetPrismWizard";

    [Fact]
    public async Task DirectionControl_AddsAPrismMeasuresAndFinishesBackToTheMenu()
    {
        await using var s = await StartAsync();
        var page1 = await Launch<DirectionControlWizardPage1VM>(s, m => m.LaunchDirectionControlCommand, DC + "Page1");
        // Waits for the server's state: the station ID and OtherPrismsExist. The add-prism step
        // below reads OtherPrisms[0] from that state.
        await s.Host.WaitFor(() => page1.DirectionControlWizardPage1Dto?.StationID == "ST-07" && page1.OtherPrismsExist);
        Assert.Contains("ST-07", await Texts(s));
        Assert.Equal(new[] { "BS1", "BS2" }, await s.Host.Run(() => page1.BacksightPrisms.Select(p => p.PointID).ToArray()));

        await s.Host.Run(() => page1.BacksightPrisms[1].IsToBeMeasured = false);
        // Unchecking the second backsight sends its point ID and the new flag as one key/value
        // object.
        Assert.Equal("{\"Key\":\"BS2\",\"Value\":false}", await Sent(s, DC + "Page1SetPointWhetherMeasured"));
        await s.Host.Run(() => page1.OtherSelectedPrism = page1.DirectionControlWizardPage1Dto.OtherPrisms[0]);
        // The Add button is found in the visual tree by its bound command, so this checks the view
        // itself, not just the view model, once a prism is chosen.
        Assert.True(await s.Host.Run(() => Descendants<Button>(s).Single(b => b.Command == page1.AddPrismCommand).IsEnabled));
        await Tap(s, page1.AddPrismCommand);
        Assert.Equal("\"P10\"", await Sent(s, DC + "Page1AddBacksightPrism"));
        // The non-numeric set count "x" goes to the server as 0.
        await s.Host.Run(() => { page1.IsTwoFaces = false; page1.NumberSets = "x"; });
        Assert.Equal("false", await Sent(s, DC + "Page1SetTwoFaces"));
        Assert.Equal("0", await Sent(s, DC + "Page1SetNumberSets"));

        // Tapping before CanExecute holds would do nothing, so the test waits for Next to be
        // enabled.
        await s.Host.WaitFor(() => page1.NextCommand.CanExecute(null));
        await Tap(s, page1.NextCommand);
        await s.Server.WaitForCommandAsync(DC + "Next");
        var page2 = await Shown<DirectionControlWizardPage2VM>(s, DC + "Page2");
        await s.Host.WaitFor(() => !page2.IsWaitingData && page2.PrismList.Count == 2);
        Assert.Contains("Direction checked", await Texts(s));
        // The header text ends with the unit; only that suffix is checked.
        Assert.EndsWith(" [mm]", await s.Host.Run(() => page2.HCorrectionHeader));
        // The first prism's correction comes from the shipped scenario's page-2 state.
        Assert.Equal("-0.5", await s.Host.Run(() => page2.PrismList[0].HCorrection));

        await FinishAsync(s, page2.NextCommand, DC);
    }

    [Fact]
    public async Task NewSegmentReferencePrism_AimedByJoystick_ShowsTheMeasuredPositionAndFinishes()
    {
        await using var s = await StartAsync();
        var page1 = await Launch<NewSegmentReferencePrismWizardPage1VM>(s, m => m.LaunchNewSegmentReferencePrismCommand, SR + "Page1");
        // Opening page 1 sends an empty point ID before any edit. The later edit at 353 is
        // therefore matched by a call whose parameter is not empty.
        Assert.Equal("\"\"", await Sent(s, SR + "Page3SetPointId"));
        await s.Host.WaitFor(() => page1.RingNumber == "1042" && !page1.IsWaitingData);
        Assert.Contains("SR1", await Texts(s));

        await s.Host.Run(() =>
        {
            page1.PointId = "SR7";
            page1.RingNumber = "1043";
            // Index 1 of the offered prism types; its key reaches the server as the string "1" at
            // 355.
            page1.SelectedPrismType = page1.NewSegmentReferencePrismWizardPage1Dto.AvailablePrismTypes[1];
            page1.PosChainage = "1250.5";
            page1.AimManually = true;
        });
        Assert.Equal("\"SR7\"", Json(await s.Server.WaitForCallAsync(c => c.Command == SR + "Page3SetPointId" && c.Parameter.ToString() != "")));
        Assert.Equal("\"1043\"", await Sent(s, SR + "Page3SetRingNumber"));
        Assert.Equal("\"1\"", await Sent(s, SR + "Page3SetPrismType"));
        // The chainage text "1250.5" is sent as the number 1250.5, not as a string.
        Assert.Equal("1250.5", await Sent(s, SR + "Page3SetPosChainage"));
        Assert.Equal("true", await Sent(s, SR + "Page3SetAimManually"));
        // Waits until the server's state confirms manual aim with the joystick, so the Next at 360
        // leads to the joystick page.
        await s.Host.WaitFor(() => page1.NewSegmentReferencePrismWizardPage1Dto.AimManually && page1.UseJoystick && !page1.IsWaitingData);

        await Tap(s, page1.NextCommand);
        var joystick = await Shown<NewSegmentReferencePrismWizardJoystickPageVM>(s, SR + "JoystickPage");
        await s.Host.WaitFor(() => joystick.IsJoystickEnabled);
        // Speed 2, one turn up, then stop. Each is sent as its own Page5b command and checked in
        // that order below.
        await s.Host.Run(() => { joystick.TurningSpeed = 2; joystick.TurnToDirectionCommand.Execute("Up"); joystick.TurnToDirectionStopCommand.Execute(null); });
        Assert.Equal("2", await Sent(s, SR + "Page5bSetTurningSpeed"));
        Assert.Equal("\"Up\"", await Sent(s, SR + "Page5bTurnToDirection"));
        await s.Server.WaitForCommandAsync(SR + "Page5bTurnToDirectionStop");

        await Tap(s, joystick.NextCommand);
        var page2 = await Shown<NewSegmentReferencePrismWizardPage2VM>(s, SR + "Page2");
        await s.Host.WaitFor(() => page2.NewSegmentReferencePrismWizardPage2Dto?.PointId == "SR7" && !page2.IsWaitingData);
        Assert.Contains("Measurement finished", await Texts(s));
        // The measured Y comes from the scenario's page-2 state, which also carries the point ID
        // SR7 awaited at 370.
        Assert.Equal(5440.2, await s.Host.Run(() => page2.NewSegmentReferencePrismWizardPage2Dto.GlobY.Value));
        Assert.True(await s.Host.Run(() => page2.IsCreateSegmentReferencePrism));
        await s.Host.Run(() => page2.IsCreateBackSightPrism = true);
        Assert.Equal("true", await Sent(s, SR + "Page2SetCreateBackSightPrism"));

        await FinishAsync(s, page2.NextCommand, SR);
    }

    [Fact]
    public async Task NewTunnelTargetPrism_AimedAtAPosition_GoesBackOnceAndFinishes()
    {
        await using var s = await StartAsync();
        var page1 = await Launch<NewTunnelTargetPrismWizardPage1VM>(s, m => m.LaunchNewTunnelTargetPrismCommand, TT + "Page1");
        await s.Host.WaitFor(() => page1.Description == "Tunnel target" && !page1.IsWaitingData);
        // "-2.5" is sent as -2.5, while "1,5" with a comma is sent as 0.0 at 389.
        await s.Host.Run(() => { page1.Description = "TT north"; page1.PosHor = "-2.5"; page1.PosVert = "1,5"; });
        Assert.Equal("\"TT north\"", Json(await s.Server.WaitForCallAsync(c => c.Command == TT + "Page3SetDescription" && c.Parameter.ToString() != "")));
        Assert.Equal("-2.5", await Sent(s, TT + "Page3SetPosHor"));
        Assert.Equal("0.0", await Sent(s, TT + "Page3SetPosVert"));
        await s.Host.WaitFor(() => page1.NewTunnelTargetPrismWizardPage1Dto.Description.Value == "TT north");
        // A state without its extended values leaves later edits still sent.
        await Task.Delay(300);
        // A pushed state with no point ID and no extended values. The wait below sees it applied
        // before the next edit.
        await s.Server.PushBroadcast(TT + "Page3GetState", new { NextCommandEnabled = true, AvailablePrismTypes = Array.Empty<object>() });
        await s.Host.WaitFor(() => page1.NewTunnelTargetPrismWizardPage1Dto.PointId == null);
        await s.Host.Run(() => page1.PosChainage = "1250");
        // The whole number 1250 is sent as 1250.0.
        Assert.Equal("1250.0", await Sent(s, TT + "Page3SetPosChainage"));

        await Tap(s, page1.NextCommand);
        var page2 = await Shown<NewTunnelTargetPrismWizardPage2VM>(s, TT + "Page2");
        await s.Host.WaitFor(() => page2.IsCreateTunnelTargetPrism && !page2.IsWaitingData);
        // The server's state for page 1 comes before the answer to the page's own request.
        s.Server.AddRule(new ScenarioRule { Command = TT + "Previous", SameAs = [TT + "Page3GetState"] }, first: true);
        // The hook yields an empty object for page 1's GetState and null for any other call. It is
        // cleared at 410.
        s.Server.OnInvoke = c => c.Command == TT + "Page3GetState" ? new() : null;
        await Tap(s, page2.PreviousCommand);
        var previous = await s.Server.WaitForCommandAsync(TT + "Previous");
        await Shown<NewTunnelTargetPrismWizardPage1VM>(s, TT + "Page1");
        // Only page 1's own request made after the Previous, by sequence number, counts. The delay
        // then lets its answer land, and the page must not be left waiting for data.
        await s.Server.WaitForCallAsync(c => c.Command == TT + "Page3GetState" && c.Sequence > previous.Sequence);
        await Task.Delay(300);
        Assert.False(await s.Host.Run(() => page1.IsWaitingData));
        s.Server.OnInvoke = null;

        await Tap(s, page1.NextCommand);
        await Shown<NewTunnelTargetPrismWizardPage2VM>(s, TT + "Page2");
        await s.Host.WaitFor(() => !page2.IsWaitingData);
        await s.Host.Run(() => page2.IsCreateTunnelTargetPrism = false);
        Assert.Equal("false", await Sent(s, TT + "Page2SetCreateTunnelTargetPrism"));
        await FinishAsync(s, page2.NextCommand, TT);
    }

    [Fact]
    public async Task DirectionControl_PreviousThenCancel_LeavesOnlyOnTheServersConfirmation()
    {
        await using var s = await StartAsync();
        var page1 = await Launch<DirectionControlWizardPage1VM>(s, m => m.LaunchDirectionControlCommand, DC + "Page1");
        await s.Host.WaitFor(() => page1.NextCommand.CanExecute(null));
        await Tap(s, page1.NextCommand);
        var page2 = await Shown<DirectionControlWizardPage2VM>(s, DC + "Page2");
        await s.Host.WaitFor(() => page2.PreviousCommand.CanExecute(null));
        await Tap(s, page2.PreviousCommand);
        await s.Server.WaitForCommandAsync(DC + "Previous");
        await Shown<DirectionControlWizardPage1VM>(s, DC + "Page1");

        // A rule for this wizard's Cancel, put ahead of the shipped ones. The wizard then stays on
        // page 1 until the state with IsCancelling false is pushed at 438.
        s.Server.AddRule(ScenarioRule.For("Command", DC + "Cancel"), first: true);
        await Tap(s, page1.CancelCommand);
        await s.Server.WaitForCommandAsync(DC + "Cancel");
        // 300 ms with no change shows the view did not leave on its own.
        await Task.Delay(300);
        Assert.Equal(DC + "Page1", await Key(s));
        await s.Server.PushBroadcast(DC + "Page1GetState", new { IsCancelling = false });
        await AtMenu(s);
    }

    [Fact]
    public async Task NewTunnelTargetPrism_Cancel_WaitsFifteenSecondsPerAttemptThenLeavesWithItsOwnCancel()
    {
        await using var s = await StartAsync();
        var page1 = await Launch<NewTunnelTargetPrismWizardPage1VM>(s, m => m.LaunchNewTunnelTargetPrismCommand, TT + "Page1");
        await s.Host.WaitFor(() => !page1.IsWaitingData);
        await Tap(s, page1.CancelCommand);
        await AtMenu(s);
        // The first Cancel, answered by the shipped rules, returned to the menu. Its time starts
        // the 15-second window for the next attempt.
        var confirmed = DateTime.UtcNow;

        s.Server.AddRule(ScenarioRule.For("Command", TT + "Cancel"), first: true);
        await Launch<NewTunnelTargetPrismWizardPage1VM>(s, m => m.LaunchNewTunnelTargetPrismCommand, TT + "Page1");
        // The second Cancel comes 15.5 s after the first confirmation and meets the rule from 452,
        // so the wizard stays on page 1.
        await Task.Delay(confirmed.AddSeconds(15.5) - DateTime.UtcNow);
        await Tap(s, page1.CancelCommand);
        await Task.Delay(300);
        Assert.Equal(TT + "Page1", await Key(s));

        // Another 15.5 s later, the third Cancel leaves for the menu. The server has then received
        // three of this wizard's Cancels and none from direction control.
        await Task.Delay(15500);
        await Tap(s, page1.CancelCommand);
        await AtMenu(s);
        await s.Host.WaitFor(() => s.Server.Received.Count(c => c.Command == TT + "Cancel") == 3);
        Assert.DoesNotContain(s.Server.Received, c => c.Command == DC + "Cancel");
    }

    /// <summary>
    /// A fresh machine session with the tools menu open; each test disposes it through await using.
    /// </summary>
    static async Task<MachineSession> StartAsync()
    {
        var session = await MachineSession.StartAsync();
        await session.OpenToolsMenuAsync();
        return session;
    }

    /// <summary>
    /// Waits for the menu's GetState call and for IsNewSegmentReferencePrismEnabled, whichever
    /// wizard is launched, before tapping the wizard's command.
    /// </summary>
    static async Task<T> Launch<T>(MachineSession s, Func<TbmManagementMenuViewModel, ICommand> command, string key)
    {
        var menu = await s.Host.Run(() => (TbmManagementMenuViewModel)s.Host.ViewProvider.CurrentView.BindingContext);
        await s.Server.WaitForCommandAsync("TbmManagementMenuGetState");
        await s.Host.WaitFor(() => menu.IsNewSegmentReferencePrismEnabled);
        await Tap(s, command(menu));
        return await Shown<T>(s, key);
    }

    static async Task<T> Shown<T>(MachineSession s, string key)
    {
        // Both the key and the view model's type must match, so a view shown before its binding
        // context is set does not count.
        await s.Host.WaitFor(() => s.Host.ViewProvider.CurrentViewKey == key && s.Host.ViewProvider.CurrentView.BindingContext is T);
        return await s.Host.Run(() => (T)s.Host.ViewProvider.CurrentView.BindingContext);
    }

    static async Task FinishAsync(MachineSession s, ICommand finish, string wizard)
    {
        await Tap(s, finish);
        await s.Server.WaitForCommandAsync(wizard + "Finish");
        await AtMenu(s);
    }

    static Task AtMenu(MachineSession s) => s.Host.WaitFor(() => s.Host.ViewProvider.CurrentViewKey == "TbmManagementMenu");

    static Task<string> Key(MachineSession s) => s.Host.Run(() => s.Host.ViewProvider.CurrentViewKey);

    /// <summary>
    /// Compact JSON keeps string quotes, so "P10" reads "\"P10\"", while numbers and flags read
    /// bare, such as 0 or false.
    /// </summary>
    static async Task<string> Sent(MachineSession s, string command) => Json(await s.Server.WaitForCommandAsync(command));

    static Task Tap(MachineSession s, ICommand command) => s.Host.Run(() => command.Execute(null));

    static IEnumerable<T> Descendants<T>(MachineSession s) => s.Host.ViewProvider.CurrentView.GetVisualTreeDescendants().OfType<T>();

    /// <summary>
    /// Labels and input views give their text; other views give null.
    /// </summary>
    static Task<string[]> Texts(MachineSession s) => s.Host.Run(() =>
        Descendants<View>(s).Select(v => (v as Label)?.Text ?? (v as InputView)?.Text).ToArray());

    static string Json(ReceivedCall call) => call.Parameter.ToString(Newtonsoft.Json.Formatting.None);
}
