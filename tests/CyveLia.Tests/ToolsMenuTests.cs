/*
 * Drives the tools menu end to end through a scripted guidance server. Each test opens a fresh
 * session and waits until the menu has loaded. It then taps buttons, pushes broadcasts or pokes
 * controls on the UI thread through Host.Run. Finally it checks both the visible controls and the
 * calls the server has received. The helpers share one rule: a control counts only when it and
 * every ancestor are visible.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;
using CyveLia.Extensions;
using CyveLia.Host;
using CyveLia.ViewModels.App;
using CyveLia.ViewModels.Pririzo;
using CyveLia.ViewModels.Pririzo.PositionView;
using CyveLia.ViewModels.Pririzo.TotalStation;
using GuidanceServer;

namespace CyveLia.Tests;

/// <summary>
/// The tools menu of the sample machine, its system status, position view and joystick, against the stand-in.
/// </summary>
public class ToolsMenuTests
{
    const string Menu = "CyveLia.Core.Views.TbmManagementMenu.";

    /// <summary>
    /// Returns the view model bound to the view currently shown by the view provider.
    /// </summary>
    static object Vm(MachineSession s) => s.Host.ViewProvider.CurrentView.BindingContext;

    static List<T> Shown<T>(MachineSession s) where T : VisualElement =>
        s.Host.ViewProvider.CurrentView.GetVisualTreeDescendants().OfType<T>().Where(IsShown).ToList();

    /// <summary>
    /// Recurses up the parent chain, so a visible button inside a hidden layout is not shown.
    /// Ancestors that are not VisualElements pass through unchecked.
    /// </summary>
    static bool IsShown(Element e) => e is not VisualElement { IsVisible: false } && (e.Parent is not Element p || IsShown(p));

    static Task ShownAsync(MachineSession s, string viewKey) => s.Host.WaitFor(() => s.Host.ViewProvider.CurrentViewKey == viewKey);

    /// <summary>
    /// Keys by button text, so two visible buttons with the same text make ToDictionary throw.
    /// </summary>
    static Task<Dictionary<string, bool>> ButtonsAsync(MachineSession s) =>
        s.Host.Run(() => Shown<Button>(s).ToDictionary(b => b.Text, b => b.IsEnabled));

    static Task<List<string>> LabelsAsync(MachineSession s) => s.Host.Run(() => Shown<Label>(s).Select(l => l.Text).ToList());

    /// <summary>
    /// Matches on the localised text for the key, and Single throws if zero or several visible
    /// buttons carry it.
    /// </summary>
    static Task TapAsync(MachineSession s, string textKey) =>
        s.Host.Run(() => Shown<Button>(s).Single(b => b.Text == LanguageHelper.GetStringFromKey(textKey)).Command.Execute(null));

    /// <summary>
    /// Reaches the main view model through the first window's FlyoutPage detail, a NavigationPage,
    /// and its current page, then goes back one view.
    /// </summary>
    static Task BackAsync(MachineSession s) => s.Host.Run(() =>
        ((MainViewModel)((NavigationPage)((FlyoutPage)s.Host.App.Windows[0].Page).Detail).CurrentPage.BindingContext).PreviousCommand.Execute(null));

    static async Task<MachineSession> OpenMenuAsync(int appType = 0)
    {
        var s = await MachineSession.StartAsync();
        // Set before the menu opens, because the module requested by OpenModule follows this
        // value: 1 gives the Roadheader module and 0 the NavigationLDT one.
        s.Machine.ConfigBase.MobileAppType = appType;
        await s.OpenToolsMenuAsync();
        // Buttons are only complete once IsLoadingTbmContent drops to false, so every caller
        // starts from a loaded menu.
        await s.Host.WaitFor(() => Vm(s) is TbmManagementMenuViewModel { IsLoadingTbmContent: false });
        return s;
    }

    /// <summary>The scenario's menu state (navigation stopped), changed.</summary>
    static JObject MenuState(MachineSession s, Action<JObject> change)
    {
        // Starts from the state payload the scenario ships for the menu, so only the fields a test
        // changes differ from the default.
        var state = s.Server.ShippedState("TbmManagementMenuGetState");
        state["IsNavigationStarted"] = false;
        change(state);
        return state;
    }

    [Fact]
    public async Task OpenToolsMenu_LogsInOpensTheNavigationModuleAndShowsTheAllowedButtons()
    {
        await using var s = await OpenMenuAsync();

        // Leading GetTbmId calls are dropped, and everything after them must match this exact
        // order.
        var calls = s.Server.Received.SkipWhile(c => c.Method == "GetTbmId").ToList();
        Assert.Equal(new[] { "Login", "IncreaseActiveUserConnection", "CommonChangeLanguage", "OpenModule", "TbmManagementMenuGetState" },
            calls.Select(c => c.Command ?? c.Method));
        // calls[2] is CommonChangeLanguage, which carries the culture, and calls[3] is OpenModule,
        // which names the module.
        Assert.Equal(("en-US", "Pririzo.NavigationLDT.Views.NavigationUI"), ((string)calls[2].Parameter, (string)calls[3].Args[0]));
        Assert.Equal("Tools", await s.Host.Run(() => s.Host.ViewProvider.CurrentViewPageTitle));
        var buttons = await ButtonsAsync(s);
        Assert.Equal(13, buttons.Count);
        Assert.All(buttons.Values, Assert.True);
        Assert.Contains("TBM 42", await LabelsAsync(s));
    }

    [Fact]
    public async Task ToolbarState_HidesWhatIsNotPermittedAndDisablesWhatIsNotEnabled()
    {
        await using var s = await OpenMenuAsync();
        await s.Server.PushBroadcast("TbmManagementMenuGetState", MenuState(s, st =>
        {
            st["IsJoystickDisabled"] = true;
            // Removing the key rather than setting it hides the Orientation button, while a false
            // enabled flag only disables its button.
            st.Remove("IsOrientationDisabled");
            st["IsNewBacksightPrismButtonEnabled"] = false;
        }));
        // Waiting for the joystick permission to flip ensures the pushed state has been applied
        // before the buttons are read.
        await s.Host.WaitFor(() => Vm(s) is TbmManagementMenuViewModel { HasPermissionForJoystick: false });

        var buttons = await ButtonsAsync(s);
        Assert.DoesNotContain("Total station joystick", buttons.Keys);
        Assert.DoesNotContain("Orientation", buttons.Keys);
        Assert.False(buttons["New backsight prism"]);
        Assert.True(buttons["Free stationing"]);
    }

    [Fact]
    public async Task StartAndStopNavigation_FollowThePushedState()
    {
        await using var s = await OpenMenuAsync();

        await TapAsync(s, Menu + "StartNavigation");
        await s.Server.WaitForCommandAsync("TbmManagementMenuNavigationStart");
        // The button text changes only after the server has answered, so the test waits for it
        // rather than checking right after the tap.
        await s.Host.WaitFor(() => Shown<Button>(s).Any(b => b.Text == "Stop navigation"));
        var started = await ButtonsAsync(s);
        // While navigation runs, the set-up tools must be disabled but stay visible, since
        // indexing a missing key would throw.
        Assert.False(started["Orientation"] || started["Free stationing"] || started["Total station joystick"]);
        Assert.True(started["Stop navigation"] && started["Position view"]);

        await TapAsync(s, Menu + "StopNavigation");
        await s.Server.WaitForCommandAsync("TbmManagementMenuNavigationStop");
        await s.Host.WaitFor(() => Shown<Button>(s).Any(b => b.Text == "Start navigation"));
        Assert.All((await ButtonsAsync(s)).Values, Assert.True);
    }

    [Theory]
    [InlineData(0, "Orientation", "LaunchOrientationWizard", "OrientationWizardPage1")]
    [InlineData(0, "Relocation", "LaunchRelocationWizard", "RelocationWizardPage1")]
    [InlineData(0, "DirectionControl", "LaunchDirectionControlWizard", "DirectionControlWizardPage1")]
    [InlineData(0, "NewSegmentReferencePrism", "LaunchNewSegmentReferencePrismWizard", "NewSegmentReferencePrismWizardPage1")]
    [InlineData(0, "SegmentReferencePrismMeasurement", "LaunchSegmentReferenceMeasurementWizard", "SegmentReferencePrismMeasurementWizardPage1")]
    [InlineData(1, "Assistants.NewTunnelTargetPrism.CreateTunnelTargetPrism", "LaunchNewTunnelTargetPrismWizard", "NewTunnelTargetPrismWizardPage1")]
    [InlineData(1, "Assistants.TunnelTargetPrismMeasurementWizard.Page1.TitleActiveTunnelTargetList", "LaunchTunnelTargetMeasurementWizard", "TunnelTargetPrismMeasurementWizardPage1")]
    [InlineData(0, "FreeStationing", "LaunchFreeStationWizard", "FreeStationingWizardPage1")]
    [InlineData(0, "NewBacksightPrism", "LaunchNewBacksightPrismWizard", "FreeStationingWizardPage1")]
    [InlineData(0, "PositionDetermination", "NavigationStart", "FreeStationingWizardPage1")]
    [InlineData(0, "TotalStationJoystick", "LaunchJoystickDialog", "JoystickPage")]
    [InlineData(0, "CoordinateManager", "Pririzo.CoordinatePersistenceService.Manager.PersistentCoordinatesManager", "CoordinateManagerPage")]
    [InlineData(0, "RingViewer", "Pririzo.RingBuild.Views.RingViewer", "RingViewerPage")]
    public async Task EachLaunchButton_SendsItsLaunchAndOpensItsFirstPage(int appType, string text, string launch, string firstPage)
    {
        await using var s = await OpenMenuAsync(appType);
        // Names without a dot are menu commands and get the prefix, e.g. LaunchJoystickDialog
        // becomes TbmManagementMenuLaunchJoystickDialog. Dotted names are module names that arrive
        // as OpenModule arguments.
        launch = launch.Contains('.') ? launch : "TbmManagementMenu" + launch;
        Assert.Equal(appType == 1 ? "Pririzo.Roadheader.Views.NavigationUI" : "Pririzo.NavigationLDT.Views.NavigationUI",
            (string)s.Server.Received.First(c => c.Method == "OpenModule").Args[0]);

        // Assistant texts live under the navigation module's resource keys, while every other key
        // is under the menu's.
        await TapAsync(s, text.StartsWith("Assistants.") ? "CyveLia.Core.Modules.Navigation." + text : Menu + text);
        await ShownAsync(s, firstPage);
        // Passes either for a plain command or for an OpenModule call whose first argument is the
        // module name.
        Assert.Contains(s.Server.Received, c => c.Command == launch || c.Method == "OpenModule" && (string)c.Args[0] == launch);
    }

    [Fact]
    public async Task PrerequisiteError_ShowsTheFailureOnTheMenuAndConfirmsIt()
    {
        await using var s = await OpenMenuAsync();
        // The relocation launch is answered with a menu state carrying PrerequisitesError instead
        // of the wizard. The menu must then show the error, confirm it to the server and stay on
        // the menu.
        s.Server.AddRule(new ScenarioRule
        {
            Command = "TbmManagementMenuLaunchRelocationWizard",
            Broadcasts = new() { GuidanceServerHost.MakeBroadcast("TbmManagementMenuGetState", MenuState(s, st => st["PrerequisitesError"] = "No station set up")) }
        }, first: true);

        await TapAsync(s, Menu + "Relocation");
        await s.Server.WaitForCommandAsync("TbmManagementMenuOkResponseForDialog");
        await ShownAsync(s, "TbmManagementMenu");
        Assert.Contains("Failure: No station set up", AlertAnswerer.Shown);
        // Only GetState calls made after the confirmation count, so the menu must ask for fresh
        // state once the dialog is acknowledged.
        await s.Host.WaitFor(() => s.Server.Received.SkipWhile(c => c.Command != "TbmManagementMenuOkResponseForDialog").Any(c => c.Command == "TbmManagementMenuGetState"));
    }

    [Fact]
    public async Task RunningWizard_IsResumedAtThePagesTheServerNames()
    {
        await using var s = await OpenMenuAsync();
        var menuChanged = false;
        // Subscribed on the UI thread. The flag is only ever OR-ed to true, so any change of
        // IsMenuAvailable during the resume is recorded.
        await s.Host.Run(() => s.Host.MauiApp.Services.GetRequiredService<MenuPageViewModel>().PropertyChanged += (_, e) => menuChanged |= e.PropertyName == nameof(MenuPageViewModel.IsMenuAvailable));
        // A running relocation with an active wizard makes the app ask the server for the current
        // page and open that page, not the first one.
        await s.Server.PushBroadcast("TbmManagementMenuGetState", MenuState(s, st => { st["IsRelocationStarted"] = true; st["IsAnyWizardActive"] = true; }));

        await s.Server.WaitForCommandAsync("CommonCurrentPage");
        await ShownAsync(s, "RelocationWizardPage2");
        await s.Host.Run(() => Assert.True(menuChanged));
        await s.Server.WaitForCommandAsync("RelocationWizardPage2GetState");
    }

    [Fact]
    public async Task TerminateMessage_ClosesTheRemoteConnectionAndReturnsToTheList()
    {
        await using var s = await OpenMenuAsync();
        // The last call received after opening belongs to the menu's connection, whose id must
        // later vanish from the open links.
        var menuLink = s.Server.Received.Last().ConnectionId;
        // The payload is sent as a plain string of type BasicString, and the alert shows it with a
        // Connection prefix.
        await s.Server.PushBroadcast("CommonTerminateRemoteConnection", "Shift ended", "BasicString");

        await s.Server.WaitForCommandAsync("CommonCloseOverlayWindow");
        await ShownAsync(s, "LandingPage");
        Assert.Contains("Connection: Shift ended", AlertAnswerer.Shown);
        await s.Host.WaitFor(() => s.Server.Links.All(l => l.ConnectionId != menuLink));
    }

    [Fact]
    public async Task SystemStatus_ShowsTheItemsAndTellsTheServerOnLeaving()
    {
        await using var s = await OpenMenuAsync();
        // The system status button is the only image button on the menu.
        await s.Host.Run(() => Shown<ImageButton>(s).Single().Command.Execute(null));

        await s.Server.WaitForCommandAsync("NavigationSystemStatus");
        await s.Host.WaitFor(() => Vm(s) is SystemStatusVM { SystemStatusDto: not null });
        // Items are int-keyed pairs, and only their texts, in display order, are compared.
        var items = await s.Host.Run(() => Shown<CollectionView>(s).Single().ItemsSource.Cast<KeyValuePair<int, string>>().Select(i => i.Value));
        Assert.Equal(new[] { "Guidance system ready", "Total station TS-1 connected", "Navigation stopped" }, items);
        // The page title switches to the machine name shown on the menu.
        Assert.Equal("TBM 42", await s.Host.Run(() => s.Host.ViewProvider.CurrentViewPageTitle));

        await BackAsync(s);
        await s.Server.WaitForCommandAsync("NavigationSystemStatusLeaving");
        await ShownAsync(s, "TbmManagementMenu");
    }

    /// <summary>
    /// Copies the snapshot into a bitmap so single pixel colours can be tested.
    /// </summary>
    static SKColor[] Pixels(SKImage image) => SKBitmap.FromImage(image).Pixels;

    /// <summary>The machine arrow's colour without drift.</summary>
    static bool IsGreen(SKColor p) => p.Green > p.Red + 60 && p.Green > p.Blue + 60;

    [Fact]
    public async Task PositionView_ShowsEachPushedGraphicAndRedrawsTheCanvases()
    {
        await using var s = await OpenMenuAsync();
        await TapAsync(s, Menu + "PositionView");
        await s.Server.WaitForCommandAsync("PositionViewPage1GetState");
        await s.Host.WaitFor(() => Vm(s) is PositionViewPageVM { NavigationGraphicModelDto: not null });
        Assert.Superset(new HashSet<string> { "1234.567", "1042", "-0.05", "0.12", "5 s", "Tendency horizontal [mm]" }, (await LabelsAsync(s)).ToHashSet());

        var images = new Dictionary<string, SKImage>();
        // Every visible canvas records a snapshot under its StyleId on each paint. The 300 by 300
        // layout makes all three paint, which the count right after depends on.
        await s.Host.Run(() => Shown<SKCanvasView>(s).ForEach(c =>
        {
            c.PaintSurface += (_, e) => images[c.StyleId] = e.Surface.Snapshot();
            c.Layout(new Rect(0, 0, 300, 300));
        }));
        Assert.Equal(3, images.Count);
        Assert.All(images.Values, i => Assert.Contains(Pixels(i), p => p.Alpha > 0));
        // Before WithoutDrift is set, the navigation canvas must hold no green pixel.
        Assert.DoesNotContain(Pixels(images["CanvasNavigation"]), IsGreen);
        images.Clear();

        // Reuses the payload the scenario sends for the page, so the pushed graphic differs only
        // in the edited fields.
        var graphic = (JObject)s.Server.Rules.First(r => r.Command == "PositionViewPage1GetState").Broadcasts[0]["Payload"];
        graphic["PositionBoxModel"]["Value1"] = "1240.000";
        graphic["WithoutDrift"] = true;
        await s.Server.PushBroadcast("PositionViewPage1GetState", graphic);
        await s.Host.WaitFor(() => Shown<Label>(s).Any(l => l.Text == "1240.000"));
        // A single pushed graphic repaints all three canvases, not just the one that changed.
        Assert.Equal(3, images.Count);
        Assert.Contains(Pixels(images["CanvasNavigation"]), IsGreen);

        // A second tendency bar keeps the first one's canvas, and the axis layer keeps the caller's saved state.
        await s.Host.Run(() =>
        {
            var vm = (PositionViewPageVM)Vm(s);
            using SKBitmap b1 = new(300, 300), b2 = new(300, 300);
            using SKCanvas c1 = new(b1), c2 = new(b2);
            // Built before the second bar draws, so drawing it afterwards shows whether it still
            // targets its own canvas.
            var first = new CreateTendencyBar(c1, 300, 300, vm.NavigationGraphicModelDto.TendencyVerticalDataModel, false);
            new CreateTendencyBar(c2, 300, 300, vm.NavigationGraphicModelDto.TendencyVerticalDataModel, false).Draw();
            first.Draw();
            Assert.Contains(b1.Pixels, p => p.Alpha > 0);
            c1.Save();
            new LayerAxis(vm, vm.Graphics, c1, vm.NavigationGraphicModelDto).Draw(1);
            // One Save raises the count from 1 to 2, so the count must be 2 again after the axis
            // layer draws.
            Assert.Equal(2, c1.SaveCount);
        });

        // An unknown machine type draws the two-point arrow; a preview of 300 points is drawn too.
        images.Clear();
        graphic["MachineType"] = 3;
        // Three hundred identical points check that a long preview list still draws without
        // blocking the repaint.
        graphic["AlignmentPreviewPoints"] = new JArray(Enumerable.Repeat(new JObject { ["X"] = 0.0, ["Y"] = 0.0 }, 300));
        await s.Server.PushBroadcast("PositionViewPage1GetState", graphic);
        // Waits for the repaint, since the handlers from the first layout stay attached.
        await s.Host.WaitFor(() => images.Count == 3);
        Assert.Contains(Pixels(images["CanvasNavigation"]), IsGreen);

        // Two preview circles 60 px below the centre: the smaller one shows whole inside the larger one's clip.
        images.Clear();
        graphic["AlignmentPreviewPoints"] = new JArray(Enumerable.Repeat(new JObject { ["X"] = 0.0, ["Y"] = -0.01134 }, 2));
        await s.Server.PushBroadcast("PositionViewPage1GetState", graphic);
        await s.Host.WaitFor(() => images.Count == 3);
        using var nav = SKBitmap.FromImage(images["CanvasNavigation"]);
        Assert.Equal(nav.GetPixel(120, 210), nav.GetPixel(120, 290));

        await BackAsync(s);
        await s.Server.WaitForCommandAsync("PositionViewPage1Leaving");
    }

    [Fact]
    public async Task Joystick_ShowsTheStateAndSendsTheUsersCommands()
    {
        await using var s = await OpenMenuAsync();
        await TapAsync(s, Menu + "TotalStationJoystick");
        // The state arrives asynchronously, so the page is read only once the joystick reports
        // enabled.
        await s.Host.WaitFor(() => Vm(s) is JoystickPageVM { IsJoystickEnabled: true });
        await s.Host.Run(() =>
        {
            var vm = (JoystickPageVM)Vm(s);
            Assert.Equal(("Total station ready", 1, "Joystick"), (vm.TotalStationStateText, vm.TurningSpeed, s.Host.ViewProvider.CurrentViewPageTitle));
            Assert.Equal(1, Shown<Slider>(s).Single().Value);
        });

        await s.Host.Run(() =>
        {
            // Each arrow gets a full press, release and click cycle. Four arrows must send four
            // distinct directions, four stops and a single laser-on command.
            foreach (var arrow in Shown<ImageButton>(s))
            {
                ((IButtonController)arrow).SendPressed();
                ((IButtonController)arrow).SendReleased();
                ((IButtonController)arrow).SendClicked();
            }
            // Setting the value on the UI thread is what sends the turning speed, which the test
            // then waits for with value 2.
            Shown<Slider>(s).Single().Value = 2;
        });
        await s.Server.WaitForCallAsync(c => c.Command == "JoystickDialogSetTurningSpeed" && (int)c.Parameter == 2);
        var sent = s.Server.Received.Select(c => c.Command + c.Parameter).ToList();
        // 29 is the length of JoystickDialogTurnToDirection, so the slice leaves only the
        // direction, e.g. Left.
        Assert.Equal(new[] { "Down", "Left", "Right", "Up" }, sent.Where(c => c.StartsWith("JoystickDialogTurnToDirection")).Select(c => c[29..]).Where(c => c != "Stop").Order());
        Assert.Equal((4, 1), (sent.Count(c => c == "JoystickDialogTurnToDirectionStop"), sent.Count(c => c == "JoystickDialogTurnLaserOn")));

        await BackAsync(s);
        // Going back must close the dialog on the server before the menu shows again.
        await s.Server.WaitForCommandAsync("JoystickDialogJoystickDialogClose");
        await ShownAsync(s, "TbmManagementMenu");
    }
}
