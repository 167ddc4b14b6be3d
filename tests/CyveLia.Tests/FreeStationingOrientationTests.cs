/*
 * Walks two wizards through the app against a machine session's guidance server. The free
 * stationing wizard is launched as free station, new backsight prism or position determination;
 * the orientation wizard is launched on its own. Each test gets a fresh session whose tools menu
 * shows both wizards enabled, and drives pages through their view models or through controls found
 * in the visual tree. It then checks the order of commands the server received, with the wizard
 * prefix stripped. NextAsync executes the current view model's Next or Previous dynamically and
 * waits for the target key, a view model of the expected type and its readiness.
 */
using System.Windows.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Newtonsoft.Json.Linq;
using CyveLia.Extensions;
using CyveLia.Host;
using CyveLia.ViewModels.Pririzo;
using CyveLia.ViewModels.Pririzo.FreeStationingWizard;
using CyveLia.ViewModels.Pririzo.OrientationWizard;
using GuidanceServer;
using FsJoystick = CyveLia.ViewModels.Pririzo.FreeStationingWizard.FreeStationingWizardJoystickPageVM;
using Fs1 = CyveLia.ViewModels.Pririzo.FreeStationingWizard.FreeStationingWizardPage1VM;
using Fs3 = CyveLia.ViewModels.Pririzo.FreeStationingWizard.FreeStationingWizardPage3VM;
using Fs4 = CyveLia.ViewModels.Pririzo.FreeStationingWizard.FreeStationingWizardPage4VM;
using Fs5 = CyveLia.ViewModels.Pririzo.FreeStationingWizard.FreeStationingWizardPage5VM;
using Or1 = CyveLia.ViewModels.Pririzo.OrientationWizard.OrientationWizardPage1VM;
using Or1b = CyveLia.ViewModels.Pririzo.OrientationWizard.OrientationWizardPage1bVM;
using Or2 = CyveLia.ViewModels.Pririzo.OrientationWizard.OrientationWizardPage2VM;

namespace CyveLia.Tests;

public class FreeStationingOrientationTests : IAsyncLifetime
{
    const string Fs = "FreeStationingWizard", Or = "OrientationWizard", Menu = "TbmManagementMenu";
    /// <summary>
    /// xUnit makes a new class instance per test, so each test has its own session, made in
    /// InitializeAsync and disposed in DisposeAsync.
    /// </summary>
    MachineSession m_session;

    /// <summary>The stand-in and the app with the tools menu of the sample machine shown, its wizards enabled.</summary>
    public async Task InitializeAsync()
    {
        m_session = await MachineSession.StartAsync();
        await m_session.OpenToolsMenuAsync();
        await m_session.Host.WaitFor(() => m_session.Host.ViewProvider.CurrentView.BindingContext is TbmManagementMenuViewModel { IsFreeStationingEnabled: true, IsOrientationEnabled: true });
    }

    public async Task DisposeAsync() => await m_session.DisposeAsync();

    [Fact]
    public async Task FreeStationing_FromToolsMenu_PageByPageToFinish()
    {
        var (s, h) = (m_session, m_session.Host);
        var p1 = await LaunchAsync<Fs1>(h, m => m.LaunchFreeStationCommand);
        Assert.Contains("ST-07", await ShownAsync(h));
        await h.Run(() =>
        {
            Assert.Equal(new[] { "BS1", "BS2", "BS3" }, p1.BacksightPrisms.Select(p => p.PointID));
            // Pickers come in tree order. Setting the first to index 1 yields the measurement mode
            // 1 awaited at 561 and sent first at 573.
            var pickers = Below(h.ViewProvider.CurrentView).OfType<Picker>().ToList();
            (pickers[0].SelectedIndex, pickers[1].SelectedIndex) = (1, 0);
            (p1.IsTwoFaces, p1.NumberSets, p1.UseJoystick, p1.BacksightPrisms[1].IsToBeMeasured) = (false, "3", true, false);
            p1.AddPrismCommand.Execute(null);
        });
        await h.WaitFor(() => p1.FreeStationingWizardPage1Dto is { UseJoystick: true, MeasurementMode: 1 });
        var j = await NextAsync<FsJoystick>(h, Fs + "JoystickPage1");
        await h.Run(() => { j.TurnToDirectionCommand.Execute("Up"); j.TurnToDirectionStopCommand.Execute(null); j.TurningSpeed = 2; });
        // Waits for the last joystick command before Next, so the recorded order matches the list
        // at 573.
        await s.Server.WaitForCommandAsync(Fs + "JoystickPageSetTurningSpeed");
        // With object as the type, any view model counts as ready for this key.
        await NextAsync<object>(h, Fs + "Page2");
        Assert.Contains("Measurement finished", await ShownAsync(h));
        await NextAsync<FsJoystick>(h, Fs + "JoystickPage2");
        var p3 = await NextAsync<Fs3>(h, Fs + "Page3");
        Assert.Subset((await ShownAsync(h)).ToHashSet(), new HashSet<string> { "1234.567", "Free stationing calculated" });
        // Unchecking the third prism sends BS3 with false; ST-09 is sent as the new station name.
        await h.Run(() => { Assert.True(p3.CanChangeStationName); p3.NewStationName = "ST-09"; p3.PrismList[2].IsSelected = false; });
        await NextAsync<object>(h, Menu);

        // GetState calls are filtered out. Sent trims quotes only at the ends, so P10 loses its
        // quotes while the key/value object keeps its inner ones.
        Assert.Equal(new[] { "Page1SetMeasurementMode 1", "Page1SetTwoFaces false", "Page1SetNumberSets 3", "Page1SetJoystickUsage true",
            "Page1SetPointWhetherMeasured {\"Key\":\"BS2\",\"Value\":false}", "Page1AddBacksightPrism P10", "Next", "JoystickPageTurnToDirection Up",
            "JoystickPageTurnToDirectionStop", "JoystickPageSetTurningSpeed 2", "Next", "Next", "Next", "Page3SetNewStationName ST-09",
            "Page3SetPointWhetherCalculated {\"Key\":\"BS3\",\"Value\":false}", "Finish" }, Sent(s, Fs).Where(c => !c.EndsWith("GetState")));
    }

    [Fact]
    public async Task NewBacksightPrism_GoesOnToPages4And5_AndMeasuresAnotherPrism()
    {
        var (s, h) = (m_session, m_session.Host);
        await LaunchAsync<Fs1>(h, m => m.LaunchNewBacksightPrismCommand);
        // From a new backsight prism launch, the first Next goes straight to page 3, and page 3 is
        // not the last page here.
        Assert.False((await NextAsync<Fs3>(h, Fs + "Page3")).IsLastPage);
        var p4 = await NextAsync<Fs4>(h, Fs + "Page4");
        // One edit at a time, each until the server's state shows it: page 4 sends back what a state sets.
        async Task Set(Action edit, Func<dynamic, bool> shown) { await h.Run(edit); await h.WaitFor(() => shown(p4.FreeStationingWizardPage4Dto)); }
        await Set(() => p4.SelectedPrismType = p4.FreeStationingWizardPage4Dto.AvailablePrismTypes[1], d => d.SelectedPrismType.Key == "1");
        await Set(() => p4.SelectedPrismUsageType = p4.FreeStationingWizardPage4Dto.AvailablePrismUsageTypes[1], d => d.SelectedPrismUsageType.Key == "1");
        // Name and chainage are set in one edit; the state showing the chainage 1260.5 confirms
        // it.
        await Set(() => (p4.NewBacksightPrismNameValue, p4.ChainageValue) = ("BS5", "1260.5"), d => d.Chainage.Value == 1260.5);
        await Set(() => p4.AimManually = true, d => d.AimManually);
        await Set(() => p4.UseJoystick = true, d => d.UseJoystick);
        await NextAsync<FsJoystick>(h, Fs + "JoystickPage3");
        var p5 = await NextAsync<Fs5>(h, Fs + "Page5");
        Assert.Contains("BS4", await ShownAsync(h));
        // Unchecking BS1 and measuring another prism sends page 5 back to page 4.
        await h.Run(() => { Assert.False(p5.ShowMeasurementView); p5.PrismList[0].IsChecked = false; p5.MeasureAnotherPrismCommand.Execute(null); });
        await h.WaitFor(() => h.ViewProvider.CurrentViewKey == Fs + "Page4" && !p4.IsWaitingData);
        // Page 4 still shows the earlier entries: type key "1", name BS5, chainage "1260.5".
        await h.Run(() => Assert.Equal(("1", "BS5", "1260.5"), (p4.SelectedPrismType.Key, p4.NewBacksightPrismNameValue, p4.ChainageValue)));
        await NextAsync<FsJoystick>(h, Fs + "JoystickPage3");
        await NextAsync<Fs5>(h, Fs + "Page5");
        await NextAsync<object>(h, Menu);

        // Page 5 asks for its state each time it is shown, hence one GetState before and one after
        // the edits.
        Assert.Equal(new[] { "GetState", "SetPointWhetherChecked {\"Key\":\"BS1\",\"Value\":false}", "MeasureAnotherPrism", "GetState" }, Sent(s, Fs + "Page5"));
        // The last Next or Finish is the Finish from the second page 5 at 601.
        Assert.Equal("Finish", Sent(s, Fs).Last(c => c is "Next" or "Finish"));
    }

    [Fact]
    public async Task PositionDetermination_StartsNavigation_AndFinishOpensThePositionView()
    {
        var (s, h) = (m_session, m_session.Host);
        // Position determination runs automatic free stationing. The launch also sends the menu's
        // NavigationStart.
        Assert.True((await LaunchAsync<Fs1>(h, m => m.LaunchPositionDeterminationCommand)).IsAutomaticFreeStationing);
        await s.Server.WaitForCommandAsync("TbmManagementMenuNavigationStart");
        // Page 3 is the last page here, so its Next finishes and opens the position view.
        Assert.True((await NextAsync<Fs3>(h, Fs + "Page3")).IsLastPage);
        await NextAsync<object>(h, "PositionViewPage");
        await s.Server.WaitForCommandAsync(Fs + "Finish");
    }

    [Fact]
    public async Task FreeStationingCancel_ShowsCancellingUntilTheServerConfirms_AndDisconnectedLeavesAtOnce()
    {
        var (s, h) = (m_session, m_session.Host);
        // This rule, put ahead of the shipped ones, answers Cancel with no broadcasts.
        s.Server.AddRule(new ScenarioRule { Command = Fs + "Cancel" }, first: true);
        var p1 = await LaunchAsync<Fs1>(h, m => m.LaunchFreeStationCommand);
        var p3 = await NextAsync<Fs3>(h, Fs + "Page3");
        await h.Run(() => p3.CancelCommand.Execute(null));
        await s.Server.WaitForCommandAsync(Fs + "Cancel");
        // Right after the Cancel, the view provider is cancelling and still on page 3.
        Assert.Equal((true, Fs + "Page3"), await h.Run(() => (h.ViewProvider.IsCancelling, h.ViewProvider.CurrentViewKey)));
        // Pushing a copy of the shipped page-3 state after the Cancel lets the wizard leave for
        // the menu and clears the cancelling flag.
        await s.Server.PushBroadcast(Fs + "Page3GetState", s.Server.ShippedState(Fs + "Page3GetState"));
        await h.WaitFor(() => h.ViewProvider.CurrentViewKey == Menu && !h.ViewProvider.IsCancelling);

        await LaunchAsync<Fs1>(h, m => m.LaunchFreeStationCommand);
        // With the server stopped, the test waits up to 40 s for p1, the view model from the first
        // launch, to leave the connected state. Its Cancel then returns to the menu in the same
        // main-thread run.
        await s.Server.StopAsync();
        await h.WaitFor(() => p1.State != Models.ConnectionState.Connected, 40);
        Assert.Equal(Menu, await h.Run(() => { p1.CancelCommand.Execute(null); return h.ViewProvider.CurrentViewKey; }));
    }

    [Fact]
    public async Task FreeStationingFailure_IsShownAsInfoText_AndInTheErrorDialog()
    {
        var (s, h) = (m_session, m_session.Host);
        // The page-1 state is copied with NumberSets marked invalid and given an error text. The
        // rule's Parameter 0 is the value sent at 648.
        var invalid = Answer(s.Server, Fs + "Page1SetNumberSets", Fs + "Page1GetState", p => p["NumberSets"] = JObject.FromObject(new { Value = 0, IsValid = false, ValidationError = "Between 1 and 10 sets" }));
        invalid.Parameter = 0;
        var failed = Answer(s.Server, Fs + "Page3GetState", Fs + "Page3GetState", p => p.Merge(JObject.FromObject(new
            { OrientationState = 2, OrientationText = "Calculation failed", IsFreeStationingFailureInfoVisible = true, FreeStationingFailureInfoText = "Too few prisms measured" })));
        // The failure answer applies while "retried" is empty. The retry rule sets it to "1" and
        // answers with the page-3 state, after which the failure text is no longer shown.
        failed.When = new() { ["retried"] = "" };
        s.Server.AddRules(new[] { invalid, failed, new ScenarioRule { Command = Fs + "Page3RetryFailedMeasurements", Set = new() { ["retried"] = "1" }, SameAs = new() { Fs + "Page3GetState" } } }, first: true);
        var p1 = await LaunchAsync<Fs1>(h, m => m.LaunchFreeStationCommand);
        await h.Run(() => p1.NumberSets = "0");
        await h.WaitFor(() => !p1.FreeStationingWizardPage1Dto.NumberSets.IsValid);
        await h.Run(() =>
        {
            // The one visible image with a tap recognizer on page 1. Tapping it shows the
            // validation error, which AlertAnswerer records with the "Failure: " prefix.
            var tap = Below(h.ViewProvider.CurrentView).OfType<Image>().Where(i => Visible(i, h.ViewProvider.CurrentView))
                .SelectMany(i => i.GestureRecognizers).OfType<TapGestureRecognizer>().Single();
            tap.Command.Execute(tap.CommandParameter);
        });
        await h.WaitFor(() => AlertAnswerer.Shown.Contains("Failure: Between 1 and 10 sets"));

        var p3 = await NextAsync<Fs3>(h, Fs + "Page3");
        Assert.Subset((await ShownAsync(h)).ToHashSet(), new HashSet<string> { "Too few prisms measured", "Calculation failed" });
        await h.Run(() => p3.RetryCommand.Execute(null));
        await h.WaitFor(() => !p3.IsRetryButtonVisible);
        Assert.DoesNotContain("Too few prisms measured", await ShownAsync(h));
    }

    [Fact]
    public async Task FreeStationingPrevious_StepsBackAsTheWizardSays()
    {
        var (s, h) = (m_session, m_session.Host);
        var p1 = await LaunchAsync<Fs1>(h, m => m.LaunchNewBacksightPrismCommand);
        // The steps are Next to 3, Previous to 1, Next to 3, Next to 4, Next to 5, Previous to 4,
        // Previous to 1. That makes three Previous calls here, and 677 adds the fourth counted at
        // 678.
        foreach (var (page, next) in new[] { ("Page3", true), ("Page1", false), ("Page3", true), ("Page4", true), ("Page5", true), ("Page4", false), ("Page1", false) })
        {
            await NextAsync<object>(h, Fs + page, next);
        }
        // In new station mode, page 1's Next goes to page 2 instead of page 3.
        await h.Run(() => p1.MeasurementMode = MeasurementMode.NewStation);
        await h.WaitFor(() => p1.FreeStationingWizardPage1Dto.MeasurementMode == 1);
        await NextAsync<object>(h, Fs + "Page2");
        await NextAsync<object>(h, Fs + "Page1", false);
        await h.WaitFor(() => Sent(s, Fs).Count(c => c == "Previous") == 4);
    }

    [Fact]
    public async Task Orientation_Page1SendsTheSettings_AndPage1bAimsWithTheJoystick()
    {
        var (s, h) = (m_session, m_session.Host);
        var p1 = await LaunchAsync<Or1>(h, m => m.LaunchOrientationWizardCommand);
        Assert.Subset((await ShownAsync(h)).ToHashSet(), new HashSet<string> { "ST-07", "BS1", "BS2" });
        await h.Run(() =>
        {
            // Toggling the switch bound to BS2 sends SetPointToIsMeasuredFirst with BS2; BS1 is
            // not measured first.
            Below(h.ViewProvider.CurrentView).OfType<GroupedSwitch>().Single(g => g.BindingContext == p1.BacksightPrisms[1]).IsToggled = true;
            Assert.False(p1.BacksightPrisms[0].IsMeasuredFirst);
            p1.BacksightPrisms[0].IsToBeMeasured = false;
            p1.OtherSelectedPrism = p1.OrientationWizardPage1Dto.OtherPrisms[0];
            p1.AddPrismCommand.Execute(null);
            (p1.IsTwoFaces, p1.NumberSets, p1.UseJoystick) = (false, "3", true);
        });
        await h.WaitFor(() => p1.OrientationWizardPage1Dto is { UseJoystick: true, IsTwoFaces: false, NumberSets.Value: 3 });
        var j = await NextAsync<Or1b>(h, Or + "Page1b");
        await h.Run(() =>
        {
            // The joystick page starts at turning speed 1.
            Assert.Equal(1, j.TurningSpeed);
            // The four directions are sent in this order as Page2TurnToDirection commands,
            // although the page key is Page1b.
            new[] { "Up", "Down", "Left", "Right" }.ToList().ForEach(j.TurnToDirectionCommand.Execute);
            j.TurnToDirectionStopCommand.Execute(null);
            j.TurningSpeed = 0;
        });
        await s.Server.WaitForCommandAsync(Or + "Page2SetTurningSpeed");
        await NextAsync<Or2>(h, Or + "Page2");
        // After the page is left, the view model keeps the speed 0 it was given.
        Assert.Equal(0, await h.Run(() => j.TurningSpeed));

        // The expected list repeats the edit order at 689 to 694, then the joystick steps, with
        // GetState calls filtered out.
        Assert.Equal(new[] { "Page1SetPointToIsMeasuredFirst BS2", "Page1SetPointWhetherMeasured {\"Key\":\"BS1\",\"Value\":false}", "Page1AddBacksightPrism P10",
            "Page1SetTwoFaces false", "Page1SetNumberSets 3", "Page1SetJoystickUsage true", "Next", "Page2TurnToDirection Up", "Page2TurnToDirection Down",
            "Page2TurnToDirection Left", "Page2TurnToDirection Right", "Page2TurnToDirectionStop", "Page2SetTurningSpeed 0", "Next" }, Sent(s, Or).Where(c => !c.EndsWith("GetState")));
    }

    [Fact]
    public async Task Orientation_Page2_ShowsTheResult_SavesPoints_AndFinishReturnsToTheMenu()
    {
        var (s, h) = (m_session, m_session.Host);
        await LaunchAsync<Or1>(h, m => m.LaunchOrientationWizardCommand);
        var p2 = await NextAsync<Or2>(h, Or + "Page2");
        var shown = await ShownAsync(h);
        Assert.Subset(shown.ToHashSet(), new HashSet<string> { "Orientation calculated", "BS1", "0.4", "-0.2" });
        Assert.Contains(shown, t => t.Contains("BS2 measured"));
        Assert.Contains(shown, t => t.EndsWith(" [mm]"));
        // Unchecking BS2 sends a Page3-prefixed command even though the page key is Page2.
        await h.Run(() => p2.PrismList[1].IsToBeSaved = false);
        await s.Server.WaitForCommandAsync(Or + "Page3SetPointWhetherSaved");
        await NextAsync<object>(h, Menu);
        Assert.Equal(new[] { "Next", "Page3SetPointWhetherSaved {\"Key\":\"BS2\",\"Value\":false}", "Finish" }, Sent(s, Or).Where(c => !c.EndsWith("GetState")));
    }

    [Fact]
    public async Task Orientation_PreviousStepsBack_AndCancelWaitsForTheServer()
    {
        var (s, h) = (m_session, m_session.Host);
        await LaunchAsync<Or1>(h, m => m.LaunchOrientationWizardCommand);
        await NextAsync<Or2>(h, Or + "Page2");
        await NextAsync<Or1>(h, Or + "Page1", false);
        var p2 = await NextAsync<Or2>(h, Or + "Page2");
        // The Cancel and the read run in one main-thread step, so the view is seen cancelling and
        // still on page 2 before any answer arrives.
        Assert.Equal((true, Or + "Page2"), await h.Run(() => { p2.CancelCommand.Execute(null); return (h.ViewProvider.IsCancelling, h.ViewProvider.CurrentViewKey); }));
        await h.WaitFor(() => h.ViewProvider.CurrentViewKey == Menu && !h.ViewProvider.IsCancelling);
        // Dropping commands that start with "Page" leaves only navigation: Next, Previous, Next,
        // Cancel.
        Assert.Equal(new[] { "Next", "Previous", "Next", "Cancel" }, Sent(s, Or).Where(c => !c.StartsWith("Page")));
    }

    /// <summary>Taps a tools menu button and waits for the wizard's first page with its state.</summary>
    static async Task<T> LaunchAsync<T>(AppHost host, Func<TbmManagementMenuViewModel, ICommand> button)
    {
        await host.Run(() => button((TbmManagementMenuViewModel)host.ViewProvider.CurrentView.BindingContext).Execute(null));
        // Or1 maps to the orientation wizard's page 1; any other type maps to free stationing page
        // 1.
        return await PageAsync<T>(host, (typeof(T) == typeof(Or1) ? Or : Fs) + "Page1");
    }

    /// <summary>Taps Next (Finish on the last page) or Previous and waits for the page of the key with its state.</summary>
    static async Task<T> NextAsync<T>(AppHost host, string key, bool next = true)
    {
        // Dynamic binding works for any wizard view model that exposes NextCommand and
        // PreviousCommand.
        await host.Run(() => { var vm = (dynamic)host.ViewProvider.CurrentView.BindingContext; ((ICommand)(next ? vm.NextCommand : vm.PreviousCommand)).Execute(null); });
        return await PageAsync<T>(host, key);
    }

    static async Task<T> PageAsync<T>(AppHost host, string key, Func<T, bool> ready = null)
    {
        // Without a ready check, Ready decides by the view model's type.
        await host.WaitFor(() => host.ViewProvider.CurrentViewKey == key && host.ViewProvider.CurrentView.BindingContext is T vm && (ready ?? Ready)(vm));
        return await host.Run(() => (T)host.ViewProvider.CurrentView.BindingContext);
    }

    /// <summary>
    /// Arms are tried in order, so a joystick view model is judged by IsJoystickEnabled even if it
    /// is also one of the page base types. Pages of either base type must not be waiting for data,
    /// and anything else is ready at once.
    /// </summary>
    static bool Ready<T>(T vm) => vm switch
    {
        FsJoystick j => j.IsJoystickEnabled,
        Or1b j => j.IsJoystickEnabled,
        FreeStationingWizardPageBase p => !p.IsWaitingData,
        OrientationWizardPageBase p => !p.IsWaitingData,
        _ => true
    };

    /// <summary>A rule answering the command with the shipped state, changed.</summary>
    static ScenarioRule Answer(GuidanceServerHost server, string command, string state, Action<JObject> change)
    {
        var payload = server.ShippedState(state);
        change(payload);
        // Broadcasts the changed payload as an Object message whose context is the state's
        // command.
        return new ScenarioRule { Command = command, Broadcasts = new() { new JObject { ["MessageType"] = "Object", ["Context"] = state, ["Payload"] = payload } } };
    }

    /// <summary>The texts of the visible labels of the current view.</summary>
    static Task<List<string>> ShownAsync(AppHost host) => host.Run(() =>
        Below(host.ViewProvider.CurrentView).OfType<Label>().Where(l => Visible(l, host.ViewProvider.CurrentView)).Select(l => l.Text).ToList());

    /// <summary>
    /// Pre-order: the element itself first, then each visual child's subtree in turn.
    /// </summary>
    static IEnumerable<Element> Below(Element element) =>
        new[] { element }.Concat(((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().SelectMany(Below));

    /// <summary>
    /// Walks up the parents until the top element or a parent-less one. Any hidden ancestor on the
    /// way hides the element, but ancestors above top are not checked.
    /// </summary>
    static bool Visible(Element element, Element top) =>
        element is not VisualElement { IsVisible: false } && (element == top || element.Parent is null || Visible(element.Parent, top));

    /// <summary>The commands received with the prefix, each without it and with its parameter.</summary>
    static IEnumerable<string> Sent(MachineSession session, string prefix) => session.Server.Received
        .Where(c => c.Command?.StartsWith(prefix) == true)
        .Select(c => (c.Command[prefix.Length..] + " " + c.Parameter?.ToString(Newtonsoft.Json.Formatting.None).Trim('"')).Trim());
}
