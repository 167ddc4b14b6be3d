/*
 * Starts the app twice on the same temporary home. The first run stores two machine configurations
 * through the registered data access. The second run checks that the landing page lists those
 * machines, with an add tile last. A second test resolves every page, view model and view
 * registration from the running app's service provider.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using CyveLia.Db;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.ViewModels.App;

namespace CyveLia.Tests;

public class AppStartTests
{
    [Fact]
    public async Task Start_ShowsTheLandingPageWithTheStoredMachinesAndTheAddTile()
    {
        using (var first = await TestApp.StartAsync())
        {
            var store = first.MauiApp.Services.GetRequiredService<IDataAccess>();
            // A lookup on a fresh database (in a fresh documents folder) finds nothing.
            var home = Environment.GetEnvironmentVariable("HOME");
            // HOME points at a new folder with an empty Documents folder only while the lookup's
            // DataAccess is made, and is put back at 247. The stores added below therefore go into
            // the shared home that the second start reads.
            Environment.SetEnvironmentVariable("HOME", Directory.CreateDirectory(Path.Combine(Directory.CreateTempSubdirectory("cyvelia-").FullName, "Documents")).Parent!.FullName);
            var lookup = await first.Run(() => new DataAccess().GetItem("TBM-A"));
            Environment.SetEnvironmentVariable("HOME", home);
            Assert.Null(await lookup);
            foreach (var id in new[] { "TBM-A", "TBM-B" })
            {
                // Run hands back the task of AddItemAsync, so the inner await yields the add's
                // result flag.
                Assert.True(await await first.Run(() => store.AddItemAsync(new TbmConfigBase { TbmId = id, TbmName = id, IpNumbers = "127.0.0.1", Port = 9, Username = "user" })));
            }
        }

        // The first host is disposed by now, so this start can show the two machines only by
        // reading them from the stored database.
        using var host = await TestApp.StartAsync();
        // More than two entries means both stored machines plus the trailing add tile have loaded.
        await host.WaitFor(() => host.ViewProvider.CurrentView?.BindingContext is LandingPageViewModel { Configs.Count: > 2 });

        await host.Run(() =>
        {
            Assert.Equal("LandingPage", host.ViewProvider.CurrentViewKey);
            var detail = (NavigationPage)((FlyoutPage)host.App.MainPage).Detail;
            Assert.Equal("TBM list", detail.CurrentPage.Title);
            var configs = ((LandingPageViewModel)host.ViewProvider.CurrentView.BindingContext).Configs;
            // SkipLast drops the add tile, and the TBM- filter with Order makes the check
            // independent of load order and of any other stored entries.
            Assert.Equal(new[] { "TBM-A", "TBM-B" }, configs.SkipLast(1).Select(c => c.ConfigBase.TbmName).Where(n => n.StartsWith("TBM-")).Order());
            Assert.True(configs[^1].IsAddButton);
        });
    }

    [Fact]
    public async Task EveryRegisteredViewAndViewModel_IsCreated()
    {
        using var host = await TestApp.StartAsync();
        // The registry's registrations go into a separate collection only so they can be listed.
        // Each one is then resolved from the app's own provider, keyed ones by their key.
        var registrations = new ServiceCollection();
        DependencyRegistry.RegisterPages(registrations);
        DependencyRegistry.RegisterViewModels(registrations);
        VersionManager.RegisterViews(registrations);

        await host.Run(() =>
        {
            foreach (var registration in registrations)
            {
                var created = registration.IsKeyedService
                    ? host.MauiApp.Services.GetRequiredKeyedService(registration.ServiceType, registration.ServiceKey)
                    : host.MauiApp.Services.GetRequiredService(registration.ServiceType);
                Assert.NotNull(created);
            }
        });
    }
}
