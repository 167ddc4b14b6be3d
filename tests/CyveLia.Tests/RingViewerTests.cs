using CyveLia.Host;
using CyveLia.Resources.Styles;
using CyveLia.UIControls;
using CyveLia.ViewModels.Pririzo;
using CyveLia.ViewModels.Pririzo.RingViewer;
using CyveLia.Views.Pririzo.RingViewer;
using CyveLia.Views.Pririzo.RingViewer.Ring;
using GuidanceServer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace CyveLia.Tests;

public class RingViewerTests
{
    const string State = "RingViewerGetRingViewerState";

    [Fact]
    public async Task Open_AsksTheThreeStatesAndShowsTheRing()
    {
        await using var session = await MachineSession.StartAsync();
        var (host, view, vm) = await OpenAsync(session);

        foreach (var command in new[] { State, "RingViewerTscReferenceRingGetState", "RingViewerGetRingListState" })
        {
            await session.Server.WaitForCommandAsync(command);
        }
        SKBitmap picture = null;
        await host.Run(() =>
        {
            Assert.Equal("Ring viewer", ((NavigationPage)((FlyoutPage)host.Window.Page).Detail).CurrentPage.Title);
            Assert.Equal(new[] { "L", "R", "U" }, vm.AvailableNextRings);
            Assert.Equal("R", vm.SelectedNextRing);
            Assert.True(vm.RingPickerEnabled);
            Assert.Equal("mm", vm.DeviationUnit);
            Assert.False(vm.CrossJointsLegendVisible);
            var texts = view.GetVisualTreeDescendants().OfType<Label>().Select(l => l.Text).ToList();
            Assert.Subset(texts.ToHashSet(), new HashSet<string> { "TSC", "Lead", "[mm]", "1", "2", "3", "4", "5", "6", "7", "8" });

            var ring = view.GetVisualTreeDescendants().OfType<RingUC>().First(r => r.BindingContext == vm.RingUcVM);
            var canvas = (SKCanvasView)ring.Children[0];
            canvas.PaintSurface += (_, e) => picture = SKBitmap.FromImage(e.Surface.Snapshot());
            ((IView)ring).Arrange(new Rect(0, 0, 500, 500));
            ((IView)canvas).Arrange(new Rect(0, 0, 500, 500));
            Assert.Equal(500, vm.RingUcVM.Height);
        });
        // The ring band on the left, white inside it, and the orange box round the chosen next ring "R".
        Assert.Equal(PririzoBrushesProvider.RingBuildSegmentBackgroundNormal, picture.GetPixel(96, 250));
        Assert.Equal(SKColors.White, picture.GetPixel(150, 250));
        Assert.Contains(PririzoBrushesProvider.ColorElvinexLogoOrange, picture.Pixels);
    }

    static async Task<(AppHost, View, RingViewerVM)> OpenAsync(MachineSession session)
    {
        await session.OpenToolsMenuAsync();
        var host = session.Host;
        var menu = await host.Run(() => (TbmManagementMenuViewModel)host.ViewProvider.CurrentView.BindingContext);
        await host.WaitFor(() => menu.IsRingViewerEnabled);
        await host.Run(() => menu.LaunchRingViewerCommand.Execute(null));
        await host.WaitFor(() => host.ViewProvider.CurrentViewKey == "RingViewerPage");
        var view = await host.Run(() => host.ViewProvider.CurrentView);
        var vm = await host.Run(() => (RingViewerVM)view.BindingContext);
        await host.WaitFor(() => vm.AvailableNextRings?.Count > 0);
        return (host, view, vm);
    }
}
