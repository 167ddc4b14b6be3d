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

namespace CyveLia.Tests;

public class FreeStationingOrientationTests
{
    const string Fs = "FreeStationingWizard";

    [Fact]
    public async Task FreeStationing_FromToolsMenu_PageByPageToFinish()
    {
        await using var s = await OpenMenuAsync();
        var h = s.Host;
        await h.Run(() => Menu(h).LaunchFreeStationCommand.Execute(null));
        var p1 = await PageAsync<FreeStationingWizardPage1VM>(h, "FreeStationingWizardPage1", v => v.FreeStationingWizardPage1Dto != null);
        Assert.Contains("ST-07", await ShownAsync(h));
        Assert.Equal(new[] { "BS1", "BS2", "BS3" }, await h.Run(() => p1.BacksightPrisms.Select(p => p.PointID)));
        await h.Run(() =>
        {
            p1.MeasurementMode = MeasurementMode.NewStation;
            p1.IsTwoFaces = false;
            p1.NumberSets = "3";
            p1.UseJoystick = true;
            p1.BacksightPrisms[1].IsToBeMeasured = false;
            p1.OtherSelectedPrism = p1.FreeStationingWizardPage1Dto.OtherPrisms[0];
            p1.AddPrismCommand.Execute(null);
        });
        await s.Server.WaitForCommandAsync(Fs + "Page1AddBacksightPrism");
        await h.WaitFor(() => p1.UseJoystick && p1.MeasurementMode == MeasurementMode.NewStation);
        await h.Run(() => p1.NextCommand.Execute(null));
        var j = await PageAsync<FreeStationingWizardJoystickPageVM>(h, "FreeStationingWizardJoystickPage1", v => v.IsJoystickEnabled);
        await h.Run(() => { j.TurnToDirectionCommand.Execute("Up"); j.TurnToDirectionStopCommand.Execute(null); j.TurningSpeed = 2; });
        await s.Server.WaitForCommandAsync(Fs + "JoystickPageSetTurningSpeed");
        await h.Run(() => j.NextCommand.Execute(null));
        var p2 = await PageAsync<FreeStationingWizardPage2VM>(h, "FreeStationingWizardPage2", v => !v.IsWaitingData);
        Assert.Contains("Measurement finished", await ShownAsync(h));
        await h.Run(() => p2.NextCommand.Execute(null));
        await PageAsync<FreeStationingWizardJoystickPageVM>(h, "FreeStationingWizardJoystickPage2", v => v.IsJoystickEnabled);
        await h.Run(() => j.NextCommand.Execute(null));
        var p3 = await PageAsync<FreeStationingWizardPage3VM>(h, "FreeStationingWizardPage3", v => !v.IsWaitingData);
        var shown = await ShownAsync(h);
        Assert.Contains("1234.567", shown);
        Assert.Contains("Free stationing calculated", shown);
        await h.Run(() => { Assert.True(p3.CanChangeStationName); p3.NewStationName = "ST-09"; p3.PrismList[2].IsSelected = false; });
        await s.Server.WaitForCommandAsync(Fs + "Page3SetPointWhetherCalculated");
        await h.Run(() => p3.NextCommand.Execute(null));
        await h.WaitFor(() => h.ViewProvider.CurrentViewKey == "TbmManagementMenu");

        Assert.Equal(new[] { "SetMeasurementMode 1", "SetTwoFaces false", "SetNumberSets 3", "SetJoystickUsage true",
                "SetPointWhetherMeasured {\"Key\":\"BS2\",\"Value\":false}", "AddBacksightPrism P10" },
            Sent(s, Fs + "Page1").Where(c => !c.StartsWith("GetState")));
        Assert.Equal(new[] { "GetState", "TurnToDirection Up", "TurnToDirectionStop", "SetTurningSpeed 2", "GetState" }, Sent(s, Fs + "JoystickPage"));
        Assert.Equal(new[] { "GetState", "SetNewStationName ST-09", "SetPointWhetherCalculated {\"Key\":\"BS3\",\"Value\":false}" }, Sent(s, Fs + "Page3"));
        Assert.Equal(new[] { "Next", "Next", "Next", "Next", "Finish" }, Sent(s, Fs).Where(c => c is "Next" or "Finish"));
    }

    [Fact]
    public async Task NewBacksightPrism_GoesOnToPages4And5_AndMeasuresAnotherPrism()
    {
        await using var s = await OpenMenuAsync();
        var h = s.Host;
        await h.Run(() => Menu(h).LaunchNewBacksightPrismCommand.Execute(null));
        var p1 = await PageAsync<FreeStationingWizardPage1VM>(h, "FreeStationingWizardPage1", v => v.FreeStationingWizardPage1Dto != null);
        await h.Run(() => p1.NextCommand.Execute(null));
        var p3 = await PageAsync<FreeStationingWizardPage3VM>(h, "FreeStationingWizardPage3", v => !v.IsWaitingData);
        await h.Run(() => { Assert.False(p3.IsLastPage); p3.NextCommand.Execute(null); });
        var p4 = await PageAsync<FreeStationingWizardPage4VM>(h, "FreeStationingWizardPage4", v => !v.IsWaitingData);
        await h.Run(() =>
        {
            Assert.Equal("BS4", p4.NewBacksightPrismNameValue);
            Assert.Equal("1250", p4.ChainageValue);
            p4.SelectedPrismType = p4.FreeStationingWizardPage4Dto.AvailablePrismTypes[1];
            p4.SelectedPrismUsageType = p4.FreeStationingWizardPage4Dto.AvailablePrismUsageTypes[1];
            p4.NewBacksightPrismNameValue = "BS5";
            p4.ChainageValue = "1260.5";
            p4.AimManually = true;
            p4.UseJoystick = true;
        });
        await h.WaitFor(() => p4.UseJoystick && p4.AimManually);
        await h.Run(() => p4.NextCommand.Execute(null));
        var j = await PageAsync<FreeStationingWizardJoystickPageVM>(h, "FreeStationingWizardJoystickPage3", v => v.IsJoystickEnabled);
        await h.Run(() => j.NextCommand.Execute(null));
        var p5 = await PageAsync<FreeStationingWizardPage5VM>(h, "FreeStationingWizardPage5", v => v.FreeStationingWizardPage5Dto != null);
        Assert.Contains("BS4", await ShownAsync(h));
        await h.Run(() => { Assert.False(p5.ShowMeasurementView); p5.PrismList[0].IsChecked = false; p5.MeasureAnotherPrismCommand.Execute(null); });
        await PageAsync<FreeStationingWizardPage4VM>(h, "FreeStationingWizardPage4", v => !v.IsWaitingData);
        await h.Run(() => Assert.Equal(("1", "1", "BS5", "1260.5"), (p4.SelectedPrismType.Key, p4.SelectedPrismUsageType.Key, p4.NewBacksightPrismNameValue, p4.ChainageValue)));
        await h.Run(() => p4.NextCommand.Execute(null));
        await h.Run(() => j.NextCommand.Execute(null));
        await PageAsync<FreeStationingWizardPage5VM>(h, "FreeStationingWizardPage5", v => v.FreeStationingWizardPage5Dto != null);
        await h.Run(() => p5.NextCommand.Execute(null));
        await h.WaitFor(() => h.ViewProvider.CurrentViewKey == "TbmManagementMenu");

        Assert.Subset(Sent(s, Fs + "Page4").ToHashSet(), new HashSet<string> { "SetSelectedPrismType 1", "SetPrismUsageType 1", "SetNewBacksightPrismName BS5", "SetChainage 1260.5", "SetAimManually true", "SetJoystickUsage true" });
        Assert.Equal(new[] { "GetState", "SetPointWhetherChecked {\"Key\":\"BS1\",\"Value\":false}", "MeasureAnotherPrism", "GetState" }, Sent(s, Fs + "Page5"));
        Assert.Equal("Finish", Sent(s, Fs).Last(c => c is "Next" or "Finish"));
    }

    [Fact]
    public async Task PositionDetermination_StartsNavigation_AndFinishOpensThePositionView()
    {
        await using var s = await OpenMenuAsync();
        var h = s.Host;
        await h.Run(() => Menu(h).LaunchPositionDeterminationCommand.Execute(null));
        var p1 = await PageAsync<FreeStationingWizardPage1VM>(h, "FreeStationingWizardPage1", v => v.FreeStationingWizardPage1Dto != null);
        await s.Server.WaitForCommandAsync("TbmManagementMenuNavigationStart");
        await h.Run(() => { Assert.True(p1.IsAutomaticFreeStationing); p1.NextCommand.Execute(null); });
        var p3 = await PageAsync<FreeStationingWizardPage3VM>(h, "FreeStationingWizardPage3", v => !v.IsWaitingData);
        await h.Run(() => { Assert.True(p3.IsLastPage); p3.NextCommand.Execute(null); });
        await h.WaitFor(() => h.ViewProvider.CurrentViewKey == "PositionViewPage");
        await s.Server.WaitForCommandAsync(Fs + "Finish");
    }

    [Fact]
    public async Task FreeStationingCancel_ShowsCancellingUntilTheServerConfirms_AndDisconnectedLeavesAtOnce()
    {
        await using var s = await OpenMenuAsync();
        var h = s.Host;
        s.Server.AddRule(new ScenarioRule { Command = Fs + "Cancel" }, first: true);
        await h.Run(() => Menu(h).LaunchFreeStationCommand.Execute(null));
        var p1 = await PageAsync<FreeStationingWizardPage1VM>(h, "FreeStationingWizardPage1", v => v.FreeStationingWizardPage1Dto != null);
        await h.Run(() => p1.NextCommand.Execute(null));
        var p3 = await PageAsync<FreeStationingWizardPage3VM>(h, "FreeStationingWizardPage3", v => !v.IsWaitingData);
        await h.Run(() => p3.CancelCommand.Execute(null));
        await s.Server.WaitForCommandAsync(Fs + "Cancel");
        await h.Run(() => Assert.True(h.ViewProvider.IsCancelling));
        Assert.Equal("FreeStationingWizardPage3", await h.Run(() => h.ViewProvider.CurrentViewKey));
        await s.Server.PushBroadcast(Fs + "Page3GetState", Payload(s.Server, Fs + "Page3GetState"));
        await h.WaitFor(() => h.ViewProvider.CurrentViewKey == "TbmManagementMenu" && !h.ViewProvider.IsCancelling);

        await h.Run(() => Menu(h).LaunchFreeStationCommand.Execute(null));
        await PageAsync<FreeStationingWizardPage1VM>(h, "FreeStationingWizardPage1", v => v.FreeStationingWizardPage1Dto != null);
        await s.Server.StopAsync();
        await h.WaitFor(() => p1.State != Models.ConnectionState.Connected, 40);
        await h.Run(() => p1.CancelCommand.Execute(null));
        Assert.Equal("TbmManagementMenu", await h.Run(() => h.ViewProvider.CurrentViewKey));
    }

    [Fact]
    public async Task FreeStationingFailure_IsShownAsInfoText_AndInTheErrorDialog()
    {
        await using var s = await OpenMenuAsync();
        var h = s.Host;
        var invalid = Answer(s.Server, Fs + "Page1SetNumberSets", Fs + "Page1GetState", p => p["NumberSets"] = JObject.FromObject(new { Value = 0, IsValid = false, ValidationError = "Between 1 and 10 sets" }));
        invalid.Parameter = 0;
        var failed = Answer(s.Server, Fs + "Page3GetState", Fs + "Page3GetState", p => p.Merge(JObject.FromObject(new
            { OrientationState = 2, OrientationText = "Calculation failed", IsFreeStationingFailureInfoVisible = true, FreeStationingFailureInfoText = "Too few prisms measured" })));
        failed.When = new() { ["retried"] = "" };
        s.Server.AddRules(new[] { invalid, failed, new ScenarioRule { Command = Fs + "Page3RetryFailedMeasurements", Set = new() { ["retried"] = "1" }, SameAs = new() { Fs + "Page3GetState" } } }, first: true);
        await h.Run(() => Menu(h).LaunchFreeStationCommand.Execute(null));
        var p1 = await PageAsync<FreeStationingWizardPage1VM>(h, "FreeStationingWizardPage1", v => v.FreeStationingWizardPage1Dto != null);
        await h.Run(() => p1.NumberSets = "0");
        await h.WaitFor(() => !p1.FreeStationingWizardPage1Dto.NumberSets.IsValid);
        await h.Run(() =>
        {
            var tap = Below(h.ViewProvider.CurrentView).OfType<Image>().Where(i => Visible(i, h.ViewProvider.CurrentView))
                .SelectMany(i => i.GestureRecognizers).OfType<TapGestureRecognizer>().Single();
            tap.Command.Execute(tap.CommandParameter);
        });
        await h.WaitFor(() => AlertAnswerer.Shown.Contains("Failure: Between 1 and 10 sets"));

        await h.Run(() => p1.NextCommand.Execute(null));
        var p3 = await PageAsync<FreeStationingWizardPage3VM>(h, "FreeStationingWizardPage3", v => v.IsRetryButtonVisible);
        Assert.Contains("Too few prisms measured", await ShownAsync(h));
        Assert.Contains("Calculation failed", await ShownAsync(h));
        await h.Run(() => p3.RetryCommand.Execute(null));
        await h.WaitFor(() => !p3.IsRetryButtonVisible);
        Assert.DoesNotContain("Too few prisms measured", await ShownAsync(h));
    }

    [Fact]
    public async Task FreeStationingPrevious_StepsBackAsTheWizardSays()
    {
        await using var s = await OpenMenuAsync();
        var h = s.Host;
        await h.Run(() => Menu(h).LaunchNewBacksightPrismCommand.Execute(null));
        var p1 = await PageAsync<FreeStationingWizardPage1VM>(h, "FreeStationingWizardPage1", v => v.FreeStationingWizardPage1Dto != null);
        async Task Step(string key, Func<object, ICommand> command)
        {
            await h.WaitFor(() => h.ViewProvider.CurrentView.BindingContext is FreeStationingWizardPageBase { IsWaitingData: false });
            await h.Run(() => command(h.ViewProvider.CurrentView.BindingContext).Execute(null));
            await h.WaitFor(() => h.ViewProvider.CurrentViewKey == key);
        }
        ICommand Next(object vm) => ((FreeStationingWizardPageBase)vm).NextCommand;
        ICommand Previous(object vm) => ((FreeStationingWizardPageBase)vm).PreviousCommand;
        await Step("FreeStationingWizardPage3", Next);
        await Step("FreeStationingWizardPage1", Previous);
        await Step("FreeStationingWizardPage3", Next);
        await Step("FreeStationingWizardPage4", Next);
        await Step("FreeStationingWizardPage5", Next);
        await Step("FreeStationingWizardPage4", Previous);
        await Step("FreeStationingWizardPage1", Previous);
        await h.Run(() => p1.MeasurementMode = MeasurementMode.NewStation);
        await h.WaitFor(() => p1.FreeStationingWizardPage1Dto.MeasurementMode == 1);
        await Step("FreeStationingWizardPage2", Next);
        await Step("FreeStationingWizardPage1", Previous);
        await h.WaitFor(() => Sent(s, Fs).Count(c => c == "Previous") == 4);
    }

    const string Or = "OrientationWizard";

    [Fact]
    public async Task Orientation_Page1_ShowsTheState_SendsTheSettings_AndNextGoesToTheJoystickPage()
    {
        await using var s = await OpenMenuAsync();
        var h = s.Host;
        var p1 = await OpenOrientationAsync(h);
        var shown = await ShownAsync(h);
        Assert.Subset(shown.ToHashSet(), new HashSet<string> { "ST-07", "BS1", "BS2" });
        await h.Run(() =>
        {
            Below(h.ViewProvider.CurrentView).OfType<GroupedSwitch>().Single(g => g.BindingContext == p1.BacksightPrisms[1]).IsToggled = true;
            Assert.False(p1.BacksightPrisms[0].IsMeasuredFirst);
            p1.BacksightPrisms[0].IsToBeMeasured = false;
            p1.OtherSelectedPrism = p1.OrientationWizardPage1Dto.OtherPrisms[0];
            p1.AddPrismCommand.Execute(null);
            p1.IsTwoFaces = false;
            p1.NumberSets = "3";
            p1.UseJoystick = true;
        });
        await h.WaitFor(() => p1.UseJoystick && p1.NumberSets == "3" && !p1.IsTwoFaces);
        await h.Run(() => p1.NextCommand.Execute(null));
        await PageAsync<OrientationWizardPage1bVM>(h, "OrientationWizardPage1b", v => v.IsJoystickEnabled);
        Assert.Equal(new[] { "SetPointToIsMeasuredFirst BS2", "SetPointWhetherMeasured {\"Key\":\"BS1\",\"Value\":false}", "AddBacksightPrism P10",
            "SetTwoFaces false", "SetNumberSets 3", "SetJoystickUsage true" }, Sent(s, Or + "Page1").Where(c => c != "GetState"));
        Assert.Contains("Next", Sent(s, Or));
    }

    [Fact]
    public async Task Orientation_Page1b_AimsWithTheJoystick()
    {
        await using var s = await OpenMenuAsync();
        var h = s.Host;
        var p1 = await OpenOrientationAsync(h);
        await h.Run(() => p1.UseJoystick = true);
        await s.Server.WaitForCommandAsync(Or + "Page1SetJoystickUsage");
        await h.WaitFor(() => p1.UseJoystick);
        await h.Run(() => p1.NextCommand.Execute(null));
        var j = await PageAsync<OrientationWizardPage1bVM>(h, "OrientationWizardPage1b", v => v.IsJoystickEnabled);
        await h.Run(() =>
        {
            Assert.Equal(1, j.TurningSpeed);
            foreach (var direction in new[] { "Up", "Down", "Left", "Right" })
            {
                j.TurnToDirectionCommand.Execute(direction);
            }
            j.TurnToDirectionStopCommand.Execute(null);
            j.TurningSpeed = 0;
        });
        await s.Server.WaitForCommandAsync(Or + "Page2SetTurningSpeed");
        await h.Run(() => j.NextCommand.Execute(null));
        await PageAsync<OrientationWizardPage2VM>(h, "OrientationWizardPage2", v => !v.IsWaitingData);
        Assert.Equal(new[] { "GetState", "TurnToDirection Up", "TurnToDirection Down", "TurnToDirection Left", "TurnToDirection Right", "TurnToDirectionStop", "SetTurningSpeed 0" },
            Sent(s, Or + "Page2"));
        Assert.Equal(0, await h.Run(() => j.TurningSpeed));
    }

    [Fact]
    public async Task Orientation_Page2_ShowsTheResult_SavesPoints_AndFinishReturnsToTheMenu()
    {
        await using var s = await OpenMenuAsync();
        var h = s.Host;
        var p1 = await OpenOrientationAsync(h);
        await h.Run(() => p1.NextCommand.Execute(null));
        var p2 = await PageAsync<OrientationWizardPage2VM>(h, "OrientationWizardPage2", v => !v.IsWaitingData);
        var shown = await ShownAsync(h);
        Assert.Subset(shown.ToHashSet(), new HashSet<string> { "Orientation calculated", "BS1", "0.4", "-0.2" });
        Assert.Contains(shown, t => t.Contains("BS2 measured"));
        Assert.Contains(shown, t => t.EndsWith(" [mm]"));
        await h.Run(() => p2.PrismList[1].IsToBeSaved = false);
        await s.Server.WaitForCommandAsync(Or + "Page3SetPointWhetherSaved");
        await h.Run(() => p2.NextCommand.Execute(null));
        await h.WaitFor(() => h.ViewProvider.CurrentViewKey == "TbmManagementMenu");
        Assert.Equal(new[] { "GetState", "SetPointWhetherSaved {\"Key\":\"BS2\",\"Value\":false}" }, Sent(s, Or + "Page3").Distinct());
        Assert.Equal(new[] { "Next", "Finish" }, Sent(s, Or).Where(c => c is "Next" or "Finish"));
    }

    [Fact]
    public async Task Orientation_PreviousStepsBack_AndCancelWaitsForTheServer()
    {
        await using var s = await OpenMenuAsync();
        var h = s.Host;
        var p1 = await OpenOrientationAsync(h);
        await h.Run(() => p1.NextCommand.Execute(null));
        var p2 = await PageAsync<OrientationWizardPage2VM>(h, "OrientationWizardPage2", v => !v.IsWaitingData);
        await h.Run(() => p2.PreviousCommand.Execute(null));
        await h.WaitFor(() => h.ViewProvider.CurrentViewKey == "OrientationWizardPage1");
        await h.Run(() => p1.NextCommand.Execute(null));
        await PageAsync<OrientationWizardPage2VM>(h, "OrientationWizardPage2", v => !v.IsWaitingData);
        Assert.Equal((true, "OrientationWizardPage2"), await h.Run(() => { p2.CancelCommand.Execute(null); return (h.ViewProvider.IsCancelling, h.ViewProvider.CurrentViewKey); }));
        await h.WaitFor(() => h.ViewProvider.CurrentViewKey == "TbmManagementMenu" && !h.ViewProvider.IsCancelling);
        Assert.Equal(new[] { "Next", "Previous", "Next", "Cancel" }, Sent(s, Or).Where(c => !c.StartsWith("Page")));
    }

    static async Task<OrientationWizardPage1VM> OpenOrientationAsync(AppHost host)
    {
        await host.Run(() => Menu(host).LaunchOrientationWizardCommand.Execute(null));
        return await PageAsync<OrientationWizardPage1VM>(host, "OrientationWizardPage1", v => !v.IsWaitingData);
    }

    static async Task<MachineSession> OpenMenuAsync()
    {
        var session = await MachineSession.StartAsync();
        await session.OpenToolsMenuAsync();
        await session.Host.WaitFor(() => Menu(session.Host) is { IsFreeStationingEnabled: true, IsOrientationEnabled: true });
        return session;
    }

    static JObject Payload(GuidanceServerHost server, string state) =>
        (JObject)server.Rules.First(r => r.Command == state).Broadcasts[0]["Payload"].DeepClone();

    /// <summary>A rule answering the command with the shipped state, changed.</summary>
    static ScenarioRule Answer(GuidanceServerHost server, string command, string state, Action<JObject> change)
    {
        var payload = Payload(server, state);
        change(payload);
        return new ScenarioRule { Command = command, Broadcasts = new() { new JObject { ["MessageType"] = "Object", ["Context"] = state, ["Payload"] = payload } } };
    }

    static TbmManagementMenuViewModel Menu(AppHost host) => (TbmManagementMenuViewModel)host.ViewProvider.CurrentView.BindingContext;

    static async Task<T> PageAsync<T>(AppHost host, string key, Func<T, bool> ready)
    {
        await host.WaitFor(() => host.ViewProvider.CurrentViewKey == key && host.ViewProvider.CurrentView.BindingContext is T vm && ready(vm));
        return await host.Run(() => (T)host.ViewProvider.CurrentView.BindingContext);
    }

    /// <summary>The texts of the visible labels of the current view.</summary>
    static Task<List<string>> ShownAsync(AppHost host) => host.Run(() =>
        Below(host.ViewProvider.CurrentView).OfType<Label>().Where(l => Visible(l, host.ViewProvider.CurrentView)).Select(l => l.Text).ToList());

    static IEnumerable<Element> Below(Element element) =>
        new[] { element }.Concat(((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().SelectMany(Below));

    static bool Visible(Element element, Element top) =>
        element is not VisualElement { IsVisible: false } && (element == top || element.Parent is null || Visible(element.Parent, top));

    /// <summary>The commands received with the prefix, each without it and with its parameter.</summary>
    static IEnumerable<string> Sent(MachineSession session, string prefix) => session.Server.Received
        .Where(c => c.Command?.StartsWith(prefix) == true)
        .Select(c => (c.Command[prefix.Length..] + " " + c.Parameter?.ToString(Newtonsoft.Json.Formatting.None).Trim('"')).Trim());
}
