/*
 * Drives the two prism-measurement wizards and the coordinate manager end to end, against the
 * scenario-driven guidance server started by MachineSession. Every test reaches the tools menu
 * through OpenMenuAsync, launches a module, and then waits through ShownAsync until the current
 * view key matches and its view model satisfies a readiness condition. The test acts on the view
 * model on the host's thread via Host.Run. Then it checks two things: what the user reads, through
 * Texts and All over the visual tree, and what the server received, through Sent. The wizard tests
 * are theories over the command prefix p. They use dynamic page objects because both wizards' view
 * models expose the same member names.
 */
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CyveLia.Host;
using CyveLia.ViewModels.Pririzo;
using CyveLia.ViewModels.Pririzo.CoordinateManager;
using CyveLia.ViewModels.Pririzo.CoordinateManager.CoordinatePage;
using CyveLia.UIControls;
using GuidanceServer;

namespace CyveLia.Tests;

/// <summary>
/// The two prism measurement wizards (p: the command prefix) and the coordinate manager, from the tools menu.
/// </summary>
public class MeasurementCoordinateTests
{
    /// <summary>
    /// Command and view-key prefix of each wizard. Page keys are the prefix plus "Page1" or
    /// "Page2", and server commands are the prefix plus the page and command name.
    /// </summary>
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
        // The first page's labels must show the step position, the station, the existing prisms,
        // the prism type passed in and the face option, all taken from the shipped scenario.
        Assert.Superset(new HashSet<string> { "1/2", "ST-07", "SR2", prismType, "1041", "Two faces" }, texts.ToHashSet());

        await host.Run(() =>
        {
            // Each setter below is expected to reach the server as its own command. The assertion
            // after the add command lists them in this order.
            page1.IsTwoFaces = false;
            page1.NumberSets = "3";
            page1.BacksightPrisms[1].IsToBeMeasured = false;
            // Page 1 has exactly one picker with items, the prism chooser. Choosing its first
            // entry lets AddPrismCommand add SR0 as the third backsight prism, and afterwards the
            // page reports no other prisms left to add.
            All<Picker>(host.ViewProvider.CurrentView).Single(x => x.ItemsSource != null).SelectedIndex = 0;
            page1.AddPrismCommand.Execute(null);
            Assert.Equal("SR0", (string)page1.BacksightPrisms[2].PointID);
            Assert.False((bool)page1.AreThereOtherPrisms);
        });
        // The add command is the last one in the expected sequence, so waiting for it means all
        // earlier commands have arrived too.
        await server.WaitForCommandAsync(p + "Page1" + add);
        // Sent strips the p + "Page1" prefix and appends each parameter as compact JSON. The
        // untick of SR2 therefore appears as a key/value object, and the added prism appears as a
        // quoted string.
        Assert.Equal(new[] { "GetState", "SetTwoFaces false", "SetNumberSets 3", "SetPointWhetherUsed {\"Key\":\"SR2\",\"Value\":false}", add + " \"SR0\"" }, Sent(server, p + "Page1"));
        await host.WaitFor(() => page1.NextCommand.CanExecute(null));
        await host.Run(() => { page1.NextCommand.Execute(null); });
        // Page 2 is ready once both measured prisms are listed and the page has stopped waiting
        // for data.
        dynamic page2 = await ShownAsync(host, p + "Page2", vm => vm.PrismList.Count == 2 && !vm.IsWaitingData);
        texts = await host.Run(() => Texts(host.ViewProvider.CurrentView));
        Assert.Superset(new HashSet<string> { "2/2", "Measurement finished", "dY [mm]", "dZ [mm]", "-0.4", "0.6" }, texts.ToHashSet());
        Assert.Contains(texts, t => t.Contains("BS2 measured"));
        // Unticking saving on page 2's first prism is sent under the Page3 prefix. Below it must
        // be the only Page3 command received, carrying SR1 and false.
        await host.Run(() => page2.PrismList[0].IsToBeSaved = false);
        await server.WaitForCommandAsync(p + "Page3SetPointWhetherSaved");
        Assert.Equal("SetPointWhetherSaved {\"Key\":\"SR1\",\"Value\":false}", Sent(server, p + "Page3").Single());

        // Finish has no view-model command used here, so it is found as the single button whose
        // text is "Finish".
        await host.Run(() => All<Button>(host.ViewProvider.CurrentView).Single(b => b.Text == "Finish").Command.Execute(null));
        await host.WaitFor(() => host.ViewProvider.CurrentViewKey == "TbmManagementMenu");
        Assert.Contains(server.Received, r => r.Command == p + "Finish");
    }

    [Theory]
    [InlineData(Srpm)]
    [InlineData(Ttpm)]
    public async Task PrismMeasurement_PreviousStepsBackAndCancelLeaves(string p)
    {
        await using var session = await MachineSession.StartAsync();
        var (host, server) = (session.Host, session.Server);
        var (page1, page2) = await ToPage2Async(session, p, vm => !vm.IsWaitingData);
        // Clearing here leaves only the traffic caused by Previous. Below that must be exactly
        // Previous, followed by page 1 asking for its state again.
        server.ClearReceived();
        await host.Run(() => { page2.PreviousCommand.Execute(null); });
        await host.WaitFor(() => host.ViewProvider.CurrentViewKey == p + "Page1" && host.ViewProvider.CurrentViewDto.PositionDescription == "1/2");
        Assert.Equal(new[] { "Previous", "Page1GetState" }, Sent(server, p));

        await host.Run(() => { page1.CancelCommand.Execute(null); });
        await host.WaitFor(() => host.ViewProvider.CurrentViewKey == "TbmManagementMenu");
        // Leaving the view happens on the app side, but the cancel must also reach the server.
        await server.WaitForCommandAsync(p + "Cancel");
    }

    [Theory]
    [InlineData(Srpm)]
    [InlineData(Ttpm)]
    public async Task PrismMeasurement_Page2WaitsWhileMeasuringAndCancelWaitsWhileCancelling(string p)
    {
        await using var session = await MachineSession.StartAsync();
        var (host, server) = (session.Host, session.Server);
        // Three variants of the shipped page 2 state. With both Next and Previous disabled, the
        // page should count as still measuring. With IsCancelling set, the app should stay on page
        // 2 after cancel.
        var finished = server.ShippedState(p + "Page2GetState");
        var measuring = (JObject)finished.DeepClone();
        measuring["NextCommandEnabled"] = measuring["PreviousCommandEnabled"] = false;
        var cancelling = (JObject)finished.DeepClone();
        cancelling["IsCancelling"] = true;
        // first: true puts these rules ahead of the scenario's. Page 2's state request is then
        // answered with the measuring variant, and cancel answers by broadcasting the cancelling
        // variant.
        server.AddRule(ScenarioRule.ObjectState(p + "Page2GetState", measuring), first: true);
        server.AddRule(new ScenarioRule { Command = p + "Cancel", Broadcasts = new() { GuidanceServerHost.MakeBroadcast(p + "Page2GetState", cancelling) } }, first: true);

        var (_, page2) = await ToPage2Async(session, p, vm => vm.PrismList.Count == 2);
        // With both commands disabled in the state, the page reports it is waiting and Previous
        // cannot run.
        Assert.True(await host.Run(() => (bool)page2.IsWaitingData && !page2.PreviousCommand.CanExecute(null)));
        await server.PushBroadcast(p + "Page2GetState", finished);
        await host.WaitFor(() => !page2.IsWaitingData && page2.PreviousCommand.CanExecute(null));

        await host.Run(() => { page2.CancelCommand.Execute(null); });
        await server.WaitForCommandAsync(p + "Cancel");
        // The 300 ms pause gives the cancelling broadcast time to arrive. The view must still be
        // page 2, because the app waits while the server reports it is cancelling.
        await Task.Delay(300);
        Assert.Equal(p + "Page2", await host.Run(() => host.ViewProvider.CurrentViewKey));
        // Only the unmodified shipped state, which lacks the IsCancelling flag set above, lets the
        // app return to the tools menu.
        await server.PushBroadcast(p + "Page2GetState", finished);
        await host.WaitFor(() => host.ViewProvider.CurrentViewKey == "TbmManagementMenu");
    }

    [Fact]
    public async Task CoordinateManager_ListsSortsOpensEditsSavesDeletesAddsAndClones()
    {
        await using var session = await MachineSession.StartAsync();
        var (host, server) = (session.Host, session.Server);
        var list = await OpenCoordinateManagerAsync(session);
        Assert.Contains(server.Received, r => r.Method == "OpenModule" && r.Parameter.ToString() == "Pririzo.CoordinatePersistenceService.Manager.PersistentCoordinatesManager");
        Assert.Equal(new[] { "BS1", "BS2", "SR1" }, await host.Run(() => list.Coordinates.Select(c => c.Identifier)));
        // The fourth sorting option orders the list as SR1, BS1, BS2, unlike the initial BS1, BS2,
        // SR1.
        await host.Run(() => list.SelectedSortingOption = list.AvailableSortingOptions[3]);
        Assert.Equal(new[] { "SR1", "BS1", "BS2" }, await host.Run(() => list.Coordinates.Select(c => c.Identifier)));

        var page = await OpenCoordinateAsync(host, list, 0);
        // Row 0 is opened after sorting. The server receives parameter 3 and answers with the
        // scenario's coordinate page state.
        Assert.Equal("3", Sent(server, "CoordinateManagerOpenCoordinate").Single());
        Assert.Equal("Coordinate", await host.Run(() => host.ViewProvider.CurrentViewPageTitle));
        // The entry boxes in tree order show the identifier and the three coordinate values of
        // that state.
        Assert.Equal(new[] { "BS1", "5432.101", "1234.567", "321.004" }, await host.Run(() => All<ExtendedEntryBox>(host.ViewProvider.CurrentView).Select(e => e.EntryText)));
        await host.Run(() =>
        {
            Assert.Equal(("Backsight", -1, "Circular prism"), (page.SelectedAttribute.ValueString, page.AvailableAttributes[0].Value, page.SelectedPrismType));
            (page.Identifier, page.Y, page.X, page.SelectedPrismType, page.SelectedAttribute) = ("BS9", "5432.2", "abc", "360° prism", page.AvailableAttributes[2]);
            page.SaveCoordinateCommand.Execute(null);
        });
        await host.WaitFor(() => host.ViewProvider.CurrentViewKey == "CoordinateManagerPage");
        // The manager asked for its state once on opening. A second request shows it refreshed
        // after the save returned to the list.
        await server.WaitForCallAsync(r => server.Received.Count(c => c.Command == "CoordinateManagerGetState") == 2);
        Assert.Equal(new[] { "GetPageState", "SetIdentifier \"BS9\"", "SetY 5432.2", "SetSelectedPrismType \"360° prism\"", "SetSelectedAttribute 1", "SaveCoordinate", "CancelDialog" },
            Sent(server, CoordinatePage));

        page = await OpenCoordinateAsync(host, list, 1);
        // AlertAnswerer accepts confirmations by default, so the delete goes ahead. The shown
        // alert must name BS1, the coordinate on screen.
        await host.Run(() => page.DeleteCoordinateCommand.Execute(null));
        await host.WaitFor(() => host.ViewProvider.CurrentViewKey == "CoordinateManagerPage");
        Assert.Contains("BS1", AlertAnswerer.Shown.Last());
        Assert.Contains("DeleteCoordinate 1", Sent(server, CoordinatePage));
        // A third state request shows the list refreshed again after the delete.
        await server.WaitForCallAsync(r => server.Received.Count(c => c.Command == "CoordinateManagerGetState") == 3);

        await host.Run(() => list.AddCoordinateCommand.Execute(null));
        // The page object from before is checked, so this relies on the coordinate page reusing
        // that view model. A new coordinate has no IdentifierId, and save, delete and copy stay
        // unusable for it.
        await host.WaitFor(() => host.ViewProvider.CurrentViewKey == "CoordinatePage" && page.CoordinateDialogDto.IdentifierId == null);
        Assert.False(await host.Run(() => page.SaveCoordinateCommand.CanExecute(null) || page.DeleteCoordinateCommand.CanExecute(null) || page.CopyCoordinateCommand.CanExecute(null)));
        await host.Run(() => page.CancelCoordinateCommand.Execute(null));

        page = await OpenCoordinateAsync(host, list, 1);
        server.ClearReceived();
        await host.Run(() => page.CopyCoordinateCommand.Execute(null));
        await host.WaitFor(() => page.CoordinateDialogDto.IdentifierId == null);
        // Copying first closes the current dialog, then sends the copy of coordinate 1, then
        // fetches the page state of the new, unsaved copy.
        Assert.Equal(new[] { "CancelDialog", "CopyCoordinate 1", "GetPageState" }, Sent(server, CoordinatePage));
    }

    [Fact]
    public async Task CoordinatePage_DeleteDeclined_SendsNothingAndStays()
    {
        await using var session = await MachineSession.StartAsync();
        var page = await OpenCoordinateAsync(session.Host, await OpenCoordinateManagerAsync(session), 0);
        // Counting the alerts shown so far lets the wait below detect the new confirmation, since
        // AlertAnswerer.Shown collects across the session.
        var shown = AlertAnswerer.Shown.Count;
        AlertAnswerer.Accept = false;
        try
        {
            await session.Host.Run(() => page.DeleteCoordinateCommand.Execute(null));
            await session.Host.WaitFor(() => AlertAnswerer.Shown.Count > shown);
            // Once declined, 200 ms gives any wrongly issued command time to reach the server
            // before the assertions.
            await Task.Delay(200);
        }
        finally
        {
            // Accept is static, so it is restored even on failure to keep later tests answering
            // yes.
            AlertAnswerer.Accept = true;
        }
        Assert.Equal("CoordinatePage", await session.Host.Run(() => session.Host.ViewProvider.CurrentViewKey));
        Assert.DoesNotContain(session.Server.Received, r => r.Command is CoordinatePage + "DeleteCoordinate" or CoordinatePage + "CancelDialog");
    }

    /// <summary>
    /// Command prefix of the coordinate page within the coordinate manager module.
    /// </summary>
    private const string CoordinatePage = "CoordinateManagerCoordinatePage";

    private static async Task<CoordinateManagerVM> OpenCoordinateManagerAsync(MachineSession session)
    {
        var menu = await OpenMenuAsync(session);
        await session.Host.Run(() => menu.LaunchCoordinateManagerCommand.Execute(null));
        // The manager counts as shown once all three scenario coordinates are listed.
        return await ShownAsync(session.Host, "CoordinateManagerPage", vm => vm.Coordinates?.Count == 3);
    }

    /// <summary>
    /// Opens the tools menu and returns it once its state has arrived.
    /// </summary>
    private static async Task<TbmManagementMenuViewModel> OpenMenuAsync(MachineSession session)
    {
        await session.OpenToolsMenuAsync();
        var menu = await session.Host.Run(() => (TbmManagementMenuViewModel)session.Host.ViewProvider.CurrentView.BindingContext);
        // This flag comes from the menu's server state, so the menu is only returned after that
        // state has arrived.
        await session.Host.WaitFor(() => menu.IsSegmentReferencePrismMeasurementEnabled);
        return menu;
    }

    /// <summary>
    /// Taps a row of the list and returns the coordinate page once it shows the server's state.
    /// </summary>
    private static async Task<CoordinatePageVM> OpenCoordinateAsync(AppHost host, CoordinateManagerVM list, int row)
    {
        await host.Run(() => list.Coordinates[row].OpenCoordinateCommand.Execute(list.Coordinates[row]));
        return await ShownAsync(host, "CoordinatePage", vm => vm.CoordinateDialogDto?.IdentifierId != null);
    }

    /// <summary>
    /// The commands received that start with the prefix, without it, each with its parameter (an attribute by its Value).
    /// </summary>
    private static List<string> Sent(GuidanceServerHost server, string prefix) => server.Received.Where(r => r.Command?.StartsWith(prefix) == true)
        .Select(r => (r.Command[prefix.Length..] + " " + (r.Parameter is JObject o && o.ContainsKey("ValueString") ? o["Value"] : r.Parameter)?.ToString(Formatting.None)).Trim()).ToList();

    /// <summary>
    /// Runs the wizard's launch command in the tools menu and returns page 1 once its prisms are shown.
    /// </summary>
    private static async Task<dynamic> LaunchAsync(MachineSession session, string p)
    {
        var menu = await OpenMenuAsync(session);
        // Only two prefixes occur. Any value other than Srpm launches the tunnel target wizard.
        var launch = p == Srpm ? menu.LaunchSegmentReferencePrismMeasurementCommand : menu.LaunchTunnelTargetPrismMeasurementCommand;
        await session.Host.Run(() => launch.Execute(null));
        // Page 1 is ready once the scenario's two backsight prisms are listed.
        return await ShownAsync(session.Host, p + "Page1", vm => vm.BacksightPrisms.Count == 2);
    }

    /// <summary>
    /// Launches the wizard and taps Next on page 1; returns both pages once page 2 holds the condition.
    /// </summary>
    private static async Task<(dynamic, dynamic)> ToPage2Async(MachineSession session, string p, Func<dynamic, bool> ready)
    {
        var page1 = await LaunchAsync(session, p);
        // Next is enabled only by the server state, so executing it earlier would do nothing.
        await session.Host.WaitFor(() => page1.NextCommand.CanExecute(null));
        await session.Host.Run(() => { page1.NextCommand.Execute(null); });
        return (page1, await ShownAsync(session.Host, p + "Page2", ready));
    }

    /// <summary>
    /// Waits until the view shown is the keyed one and its view model holds the condition; returns the view model.
    /// </summary>
    private static async Task<dynamic> ShownAsync(AppHost host, string key, Func<dynamic, bool> ready)
    {
        // The && keeps ready from running on a view model of another page, whose members the
        // dynamic call would not find.
        await host.WaitFor(() => host.ViewProvider.CurrentViewKey == key && ready(host.ViewProvider.CurrentView.BindingContext));
        // Returned as object so the caller's dynamic can bind to either wizard's view model type.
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
