using Microsoft.Maui.Controls;
using Newtonsoft.Json.Linq;
using CyveLia.Host;
using CyveLia.ViewModels.Pririzo;
using CyveLia.ViewModels.Pririzo.CoordinateManager;
using CyveLia.ViewModels.Pririzo.CoordinateManager.CoordinatePage;

namespace CyveLia.Tests;

/// <summary>
/// The two prism measurement wizards (P = SegmentReference… or TunnelTargetPrismMeasurementWizard)
/// and the coordinate manager, run from the tools menu against the stand-in's shipped scenario.
/// </summary>
public class MeasurementCoordinateTests
{
    private const string Srpm = "SegmentReferencePrismMeasurementWizard";
    private const string Ttpm = "TunnelTargetPrismMeasurementWizard";

    [Theory]
    [InlineData(Srpm, "AddSegmentReferencePrism", "Segment reference")]
    [InlineData(Ttpm, "AddTunnelTargetPrism", "Tunnel target")]
    public async Task PrismMeasurement_ChoosesPrismsMeasuresAndFinishes(string p, string add, string prismType)
    {
        await using var session = await MachineSession.StartAsync();
        var (host, server) = (session.Host, session.Server);
        dynamic page1 = await LaunchAsync(session, p);
        var texts = await host.Run(() => Texts(host.ViewProvider.CurrentView));
        Assert.Superset(new HashSet<string> { "1/2", "ST-07", "SR2", prismType, "1041", "Two faces" }, texts.ToHashSet());

        await host.Run(() =>
        {
            page1.IsTwoFaces = false;
            page1.NumberSets = "3";
            page1.BacksightPrisms[1].IsToBeMeasured = false;
            All<Picker>(host.ViewProvider.CurrentView).Single(x => x.ItemsSource != null).SelectedIndex = 0;
            page1.AddPrismCommand.Execute(null);
            Assert.Equal("SR0", (string)page1.BacksightPrisms[2].PointID);
            Assert.False((bool)page1.AreThereOtherPrisms);
        });
        Assert.Equal("SR0", (string)(await server.WaitForCommandAsync(p + "Page1" + add)).Parameter);
        Assert.Equal(new[] { "false", "3", "{\"Key\":\"SR2\",\"Value\":false}" }, new[] { "SetTwoFaces", "SetNumberSets", "SetPointWhetherUsed" }
            .Select(c => server.Received.Single(r => r.Command == p + "Page1" + c).Parameter.ToString(Newtonsoft.Json.Formatting.None)));

        await host.WaitFor(() => page1.NextCommand.CanExecute(null));
        await host.Run(() => { page1.NextCommand.Execute(null); });
        dynamic page2 = await ShownAsync(host, p + "Page2", vm => vm.PrismList.Count == 2 && !vm.IsWaitingData);
        texts = await host.Run(() => Texts(host.ViewProvider.CurrentView));
        Assert.Superset(new HashSet<string> { "2/2", "Measurement finished", "dY [mm]", "dZ [mm]", "-0.4", "0.6" }, texts.ToHashSet());
        Assert.Contains(texts, t => t.Contains("BS2 measured"));
        await host.Run(() => page2.PrismList[0].IsToBeSaved = false);
        Assert.Equal("{\"Key\":\"SR1\",\"Value\":false}", (await server.WaitForCommandAsync(p + "Page3SetPointWhetherSaved")).Parameter.ToString(Newtonsoft.Json.Formatting.None));

        await host.Run(() => { page2.NextCommand.Execute(null); });
        await host.WaitFor(() => host.ViewProvider.CurrentViewKey == "TbmManagementMenu");
        Assert.Contains(server.Received, r => r.Command == p + "Finish");
    }

    /// <summary>
    /// Opens the tools menu, waits for its state, runs the wizard's launch command and returns page 1
    /// once its prisms are shown.
    /// </summary>
    private static async Task<dynamic> LaunchAsync(MachineSession session, string p)
    {
        var host = session.Host;
        await session.OpenToolsMenuAsync();
        var menu = await host.Run(() => (TbmManagementMenuViewModel)host.ViewProvider.CurrentView.BindingContext);
        await host.WaitFor(() => menu.IsSegmentReferencePrismMeasurementEnabled);
        var launch = p == Srpm ? menu.LaunchSegmentReferencePrismMeasurementCommand : menu.LaunchTunnelTargetPrismMeasurementCommand;
        await host.Run(() => launch.Execute(null));
        return await ShownAsync(host, p + "Page1", vm => vm.BacksightPrisms.Count == 2);
    }

    /// <summary>
    /// Waits until the view shown is the keyed one and its view model holds the condition; returns the view model.
    /// </summary>
    private static async Task<dynamic> ShownAsync(AppHost host, string key, Func<dynamic, bool> ready)
    {
        await host.WaitFor(() => host.ViewProvider.CurrentViewKey == key && ready(host.ViewProvider.CurrentView.BindingContext));
        return await host.Run(() => (object)host.ViewProvider.CurrentView.BindingContext);
    }

    /// <summary>
    /// The texts of the labels in the view, as the user reads them.
    /// </summary>
    private static List<string> Texts(IVisualTreeElement view) => All<Label>(view).Select(l => l.Text).Where(t => t != null).ToList();

    /// <summary>
    /// The elements of a type in the view's tree.
    /// </summary>
    private static IEnumerable<T> All<T>(IVisualTreeElement element) =>
        new[] { element }.OfType<T>().Concat(element.GetVisualChildren().SelectMany(All<T>));
}
