/*
 * Drives the ring viewer screen end to end against a MachineSession that xunit starts before each
 * test and disposes after it through IAsyncLifetime. Each test opens the screen from the tools
 * menu with OpenAsync. It then works on views and view models on the UI thread through host.Run,
 * and checks the commands the server receives and the screen's reaction to the states it sends
 * back. Answer puts a one-off rule in front of the scenario's rules, so a chosen command is
 * answered with a chosen broadcast. ShippedState gives a state object that tests edit and then
 * answer with or push. Pixel checks snapshot the SkiaSharp canvases after arranging them at a
 * fixed size.
 */
using CyveLia.Host;
using CyveLia.UIControls;
using CyveLia.ViewModels.Pririzo;
using CyveLia.ViewModels.Pririzo.RingViewer;
using CyveLia.Views.Pririzo.RingViewer;
using CyveLia.Views.Pririzo.RingViewer.Ring;
using GuidanceServer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using static CyveLia.Resources.Styles.PririzoBrushesProvider;

namespace CyveLia.Tests;

public class RingViewerTests : IAsyncLifetime
{
    /// <summary>
    /// Context name of the main ring viewer state. It is waited for as a command on opening and
    /// used as the broadcast context when answering build commands and pushing edited states.
    /// </summary>
    const string State = "RingViewerGetRingViewerState";
    MachineSession session;

    public async Task InitializeAsync() => session = await MachineSession.StartAsync();

    public async Task DisposeAsync() => await session.DisposeAsync();

    [Fact]
    public async Task Open_AsksTheThreeStatesAndShowsTheRing()
    {
        // OpenAsync returns only after the next rings and both sub-states have arrived, so the
        // checks below see a filled screen.
        var (host, view, vm) = await OpenAsync();

        // These are the three requests the page sends on opening. Each wait fails the test if its
        // command never arrives.
        foreach (var command in new[] { State, "RingViewerTscReferenceRingGetState", "RingViewerGetRingListState" })
            await session.Server.WaitForCommandAsync(command);
        // Filled by the PaintSurface handler added below; the pixel checks after host.Run rely on
        // a paint having happened by then.
        SKBitmap picture = null;
        await host.Run(() =>
        {
            // The window's page is a FlyoutPage whose Detail is a NavigationPage, and the ring
            // viewer must be its current page.
            Assert.Equal("Ring viewer", ((NavigationPage)((FlyoutPage)host.Window.Page).Detail).CurrentPage.Title);
            Assert.Equal(new[] { "L", "R", "U" }, vm.AvailableNextRings);
            Assert.Equal("R", vm.SelectedNextRing);
            Assert.True(vm.RingPickerEnabled);
            Assert.Equal("mm", vm.DeviationUnit);
            Assert.False(vm.CrossJointsLegendVisible);
            var texts = view.GetVisualTreeDescendants().OfType<Label>().Select(l => l.Text).ToList();
            // Every expected label must appear among the view's label texts; other labels may
            // appear too.
            Assert.Subset(texts.ToHashSet(), new HashSet<string> { "TSC", "Lead", "[mm]", "1", "2", "3", "4", "5", "6", "7", "8" });

            // Several RingUC controls can be in the tree; the main ring is the one bound to
            // vm.RingUcVM.
            var ring = view.GetVisualTreeDescendants().OfType<RingUC>().First(r => r.BindingContext == vm.RingUcVM);
            var canvas = (SKCanvasView)ring.Children[0];
            canvas.PaintSurface += (_, e) => picture = SKBitmap.FromImage(e.Surface.Snapshot());
            ((IView)ring).Arrange(new Rect(0, 0, 500, 500));
            ((IView)canvas).Arrange(new Rect(0, 0, 500, 500));
            // Arranging the ring at 500 by 500 must carry its height into the view model.
            Assert.Equal(500, vm.RingUcVM.Height);
        });
        // The ring band on the left, white inside it, and the orange box round the chosen next ring "R".
        Assert.Equal(RingBuildSegmentBackgroundNormal, picture.GetPixel(96, 250));
        Assert.Equal(SKColors.White, picture.GetPixel(150, 250));
        Assert.Contains(ColorElvinexLogoOrange, picture.Pixels);
    }

    [Fact]
    public async Task NextRingBuildAndSlump_SendTheCommandWaitAndShowTheNextState()
    {
        var (host, _, vm) = await OpenAsync();
        // Choosing a ring on the screen sends it to the server with the ring letter as parameter.
        await host.Run(() => vm.SelectedNextRing = "L");
        Assert.Equal("L", (string)(await session.Server.WaitForCommandAsync("RingViewerSetSelectedNextRing")).Parameter);

        // After the build the server has chosen "U", moved the TSC values on and allows no build.
        var built = session.Server.ShippedState(State);
        built["CanBuildRing"] = false;
        built["TscPrevNextDto"]["TscHzNextToShow"] = "9";
        built["RingUcDto"]["NextRingsDto"]["NextRings"][0]["Selected2"] = false;
        built["RingUcDto"]["NextRingsDto"]["NextRings"][1]["Selected1"] = true;
        // The build command is answered with the edited state under the main state context.
        Answer("RingViewerBuildRing", State, built);
        // IsWaitingData is read in the same UI-thread call as Execute, so it shows the wait
        // started before any answer can arrive.
        Assert.True(await host.Run(() => { vm.BuildRingCommand.Execute(null); return vm.IsWaitingData; }));
        await session.Server.WaitForCommandAsync("RingViewerBuildRing");
        // The wait ends only once the answer is applied, which also moves the selection to "U".
        await host.WaitFor(() => !vm.IsWaitingData && vm.SelectedNextRing == "U");
        Assert.Equal("9", await host.Run(() => vm.TscPrevNextVM.TscHzNextToShow));
        Assert.False(await host.Run(() => vm.BuildRingCommand.CanExecute(null)));

        // No Answer is added for the slump command, so the scenario's own rule has to answer it
        // for the wait to end.
        Assert.True(await host.Run(() => { vm.SlumMeasurementCommand.Execute(null); return vm.IsWaitingData; }));
        await session.Server.WaitForCommandAsync("RingViewerTriggerSlumMeasurement");
        await host.WaitFor(() => !vm.IsWaitingData);
        // A selection the server sets is not sent back.
        Assert.Single(session.Server.Received, c => c.Command == "RingViewerSetSelectedNextRing");
    }

    [Fact]
    public async Task TscReferenceRing_SendsTheFourValuesAndCalculates()
    {
        var (host, view, vm) = await OpenAsync();
        // The view model and the four entry boxes are read together on the UI thread. The boxes
        // come in the order Top, Right, Bottom, Left, as the SetTsc checks show.
        var (tsc, boxes) = await host.Run(() =>
        {
            var part = view.GetVisualTreeDescendants().OfType<TscReferenceRing>().Single();
            return ((TscReferenceRingVM)part.BindingContext, part.Children.OfType<ExtendedEntryBox>().ToArray());
        });
        Assert.Equal("mm", await host.Run(() => tsc.TscUnitText));
        // With three of the four boxes filled, Calculate must stay disabled.
        await host.Run(() => { for (var i = 0; i < 3; i++) boxes[i].EntryText = (12 + i).ToString(); });
        Assert.False(await host.Run(() => tsc.CalculateCommand.CanExecute(null)));
        await host.Run(() => boxes[3].EntryText = "15");
        Assert.True(await host.Run(() => tsc.CalculateCommand.CanExecute(null)));
        // Each box change sends its own command, named by its side, with the text as a number: 12,
        // 13, 14 and 15 for Top, Right, Bottom and Left.
        for (var i = 0; i < 4; i++)
            Assert.Equal(12 + i, (double)(await session.Server.WaitForCommandAsync("RingViewerTscReferenceRingSetTsc" + new[] { "Top", "Right", "Bottom", "Left" }[i])).Parameter);

        await host.Run(() => boxes[0].EntryText = "");
        // An emptied box is sent with no value: either a missing parameter or a JSON null is
        // accepted.
        await session.Server.WaitForCallAsync(c => c.Command == "RingViewerTscReferenceRingSetTscTop" && c.Parameter is null or { Type: JTokenType.Null });
        Assert.False(await host.Run(() => tsc.CalculateCommand.CanExecute(null)));

        await host.Run(() => boxes[0].EntryText = "12");
        // This matches a Top call that carries a number, meaning the refilled value.
        await session.Server.WaitForCallAsync(c => c.Command == "RingViewerTscReferenceRingSetTscTop" && c.Parameter is { Type: JTokenType.Float });
        // Baseline count of TSC state requests. A valid calculation must be followed by at least
        // two more requests.
        var asked = TscStates();
        Assert.True(await host.Run(() => { tsc.CalculateCommand.Execute(null); return vm.IsWaitingData; }));
        await session.Server.WaitForCommandAsync("RingViewerTscReferenceRingCalculate");
        await host.WaitFor(() => !vm.IsWaitingData && TscStates() > asked + 1);
        // The values typed in must still be in the refreshed state.
        await host.WaitFor(() => tsc.TscReferenceRingDto.TscTop.Value == 12 && tsc.TscReferenceRingDto.TscLeft.Value == 15);

        // An invalid answer ends the wait by itself and asks the TSC state again.
        Answer("RingViewerTscReferenceRingCalculate", "RingViewerTscReferenceRingSendValidity", false);
        // The baseline is taken after the invalid answer is set up. One new state request is
        // enough here.
        asked = TscStates();
        Assert.True(await host.Run(() => { tsc.CalculateCommand.Execute(null); return vm.IsWaitingData; }));
        await host.WaitFor(() => !vm.IsWaitingData && TscStates() > asked);
    }

    [Fact]
    public async Task RingList_ShowsARowPerRingWithItsColourAndArrow()
    {
        var (host, view, vm) = await OpenAsync();
        var list = await host.Run(() => view.GetVisualTreeDescendants().OfType<RingList>().Single());
        // Rows are the layouts inside the list's first child. In each row, child 0 is the dot
        // ellipse, child 1 the number label and child 3 the arrow canvas.
        List<Layout> Rows() => ((Layout)list.Children[0]).Children.Cast<Layout>().ToList();
        SKBitmap arrow = null;
        await host.Run(() =>
        {
            var rows = Rows();
            Assert.True(list.Parent is VisualElement { IsVisible: true });
            // Texts joins a row's labels with spaces. An empty label therefore leaves a trailing
            // space, as in "1042 R ", and a label text with a newline keeps it.
            Assert.Equal(new[] { "1040 L 01.05. 09:10", "1041 R 01.05. 10:00\nTSC near its limit", "1042 R " }, rows.Select(Texts));
            var built = RingBuildListReferenceRingBackgroundColor;
            // Both built rows share the reference-ring colour, and the next ring's row is orange.
            Assert.Equal(new[] { built, built, ColorElvinexLogoOrange }, rows.Select(Dot));
            var canvas = (SKCanvasView)rows[0].Children[3];
            canvas.PaintSurface += (_, e) => arrow = SKBitmap.FromImage(e.Surface.Snapshot());
            ((IView)canvas).Arrange(new Rect(0, 0, 200, 200));
        });
        // Checks one pixel of the arrow drawn on the first row's 200 by 200 canvas.
        Assert.Equal(SKColors.Black, arrow.GetPixel(90, 118));

        // Not built and not next: grey for a TSC warning or a ring built inside the machine, else white.
        Answer("RingViewerGetRingListState", "RingViewerGetRingListState",
               JObject.Parse("""{"RingItems":[{"Number":"9","HasTscWarning":true},{"Number":"9","WillBeBuiltInsideMachine":true},{"Number":"9"}]}"""));
        var hidden = session.Server.ShippedState(State);
        hidden["ShowRingList"] = false;
        await session.Server.PushBroadcast(State, hidden);
        // The wait ends when the list is hidden and all three rows show the new number "9".
        await host.WaitFor(() => list.Parent is VisualElement { IsVisible: false } && Rows() is { Count: 3 } rows && rows.All(r => r.Children[1] is Label { Text: "9" }));
        // A TSC warning and building inside the machine both give the inside-machine grey; the
        // plain row is white.
        Assert.Equal(new[] { RingBuildListInsideMachineBackgroundColor, RingBuildListInsideMachineBackgroundColor, SKColors.White }, await host.Run(() => Rows().Select(Dot).ToArray()));
    }

    [Fact]
    public async Task MessageBoxDuringSlump_IsShownAndAnswered()
    {
        var (host, _, vm) = await OpenAsync();
        // The slump command is answered with a message box broadcast instead of a state.
        Answer("RingViewerTriggerSlumMeasurement", "CommonUserNotificationMessageBox",
               JObject.Parse("""{"Text":"Slump measured","Caption":"Slump","OkButtonText":"OK","CancelButtonText":"Cancel"}"""));
        // Counts alerts shown so far, so the final check compares only the alerts from this test.
        var shown = AlertAnswerer.Shown.Count;
        try
        {
            // The box is answered first by accepting and then by declining. Each answer must send
            // its own Ok or Cancel command.
            foreach (var (accept, answer) in new[] { (true, "CommonUserNotificationMessageBoxOk"), (false, "CommonUserNotificationMessageBoxCancel") })
            {
                AlertAnswerer.Accept = accept;
                await host.Run(() => vm.SlumMeasurementCommand.Execute(null));
                await session.Server.WaitForCommandAsync(answer);
                // Answering the box does not end the wait the slump command started.
                Assert.True(await host.Run(() => vm.IsWaitingData));
            }
        }
        finally
        {
            // Restored so later tests get their alerts accepted.
            AlertAnswerer.Accept = true;
        }
        // Each alert is recorded as caption and text joined by ": ".
        Assert.Equal(new[] { "Slump: Slump measured", "Slump: Slump measured" }, AlertAnswerer.Shown.Skip(shown));
    }

    static string Texts(Layout row) => string.Join(" ", row.Children.OfType<Label>().Select(l => l.Text));

    /// <summary>
    /// The dot's fill must be a SolidColorBrush, and its colour is converted for comparison with
    /// SkiaSharp colours.
    /// </summary>
    static SKColor Dot(Layout row) => ((SolidColorBrush)((Ellipse)row.Children[0]).Fill).Color.ToSKColor();

    // Answers the command, before the scenario's rules, with one broadcast.
    void Answer(string command, string context, object payload) =>
        session.Server.AddRule(new ScenarioRule { Command = command, Broadcasts = new() { GuidanceServerHost.MakeBroadcast(context, payload) } }, first: true);

    /// <summary>
    /// Counts every TSC state request received in the session so far, so callers compare it with an
    /// earlier count.
    /// </summary>
    int TscStates() => session.Server.Received.Count(c => c.Command == "RingViewerTscReferenceRingGetState");

    async Task<(AppHost, View, RingViewerVM)> OpenAsync()
    {
        await session.OpenToolsMenuAsync();
        var host = session.Host;
        var menu = await host.Run(() => (TbmManagementMenuViewModel)host.ViewProvider.CurrentView.BindingContext);
        // The launch command is only used once the menu has enabled the ring viewer.
        await host.WaitFor(() => menu.IsRingViewerEnabled);
        // The list and the TSC part each take two states: on opening and after the ring state.
        var tsc = host.MauiApp.Services.GetRequiredService<TscReferenceRingVM>();
        var list = host.MauiApp.Services.GetRequiredService<RingListVM>();
        int tscStates = 0, listStates = 0;
        // A PropertyChanged with an empty name marks a whole new state, so these counters count
        // states. They are subscribed before launching so the opening state is counted.
        tsc.PropertyChanged += (_, e) => tscStates += e.PropertyName == "" ? 1 : 0;
        list.PropertyChanged += (_, e) => listStates += e.PropertyName == "" ? 1 : 0;
        await host.Run(() => menu.LaunchRingViewerCommand.Execute(null));
        await host.WaitFor(() => host.ViewProvider.CurrentViewKey == "RingViewerPage");
        var view = await host.Run(() => host.ViewProvider.CurrentView);
        var vm = await host.Run(() => (RingViewerVM)view.BindingContext);
        // Opening is complete when the next rings are known and both parts have received their two
        // states.
        await host.WaitFor(() => vm.AvailableNextRings?.Count > 0 && tscStates == 2 && listStates == 2);
        return (host, view, vm);
    }
}
