/*
 * Exercises the app shell against a MachineSession started for each test. It covers the landing
 * list of machines, QR scanning, machine details, delete, the version check before the tools menu,
 * system status, language, about, the network scan, back navigation and server message boxes. Work
 * on views and view models runs on the UI thread through s.Host.Run. AlertAnswerer records every
 * alert shown and answers it by its Accept flag, which tests set back to true in finally blocks.
 * Shown reads the current view's view model, Get resolves a service, WaitForStored polls the
 * database, and Scan feeds a generated QR image to the scanner view.
 */
using System.Runtime.InteropServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using SkiaSharp;
using ZXing;
using ZXing.Common;
using ZXing.Net.Maui.Controls;
using CyveLia.Db;
using CyveLia.Extensions;
using CyveLia.Host;
using CyveLia.Models;
using CyveLia.ViewModels.App;
using CyveLia.ViewModels.Pririzo;

namespace CyveLia.Tests;

/// <summary>
/// The jobs of the machine list, the side menu, QR scan, details, language, about and back.
/// </summary>
public class ShellTests : IAsyncLifetime
{
    private MachineSession s;

    public async Task InitializeAsync() => s = await MachineSession.StartAsync();

    /// <summary>
    /// Deletes the stored machines, as the database outlives the app within one test run.
    /// </summary>
    public async Task DisposeAsync()
    {
        var store = Get<IDataAccess>(s.Host);
        foreach (var row in await store.GetItems())
        {
            await store.DeleteItemAsync(row);
        }
        await s.DisposeAsync();
    }

    [Fact]
    public async Task Start_AnsweringMachineTurnsOnAndIsStored_SilentOneStaysOff()
    {
        var store = Get<IDataAccess>(s.Host);
        // Port 9 is used for a machine that never answers. Run returns the inner task, hence the
        // double await.
        await await s.Host.Run(() => store.AddItemAsync(new TbmConfigBase { TbmId = "TBM-9", TbmName = "Silent", IpNumbers = "127.0.0.1", Port = 9 }));
        var turnedOn = false;
        // Initialize runs again so the list picks up the added row. The handler flags the session
        // machine once its IsAvailable becomes true.
        await await s.Host.Run(async () =>
        {
            await s.Landing.Initialize();
            var machine = s.Machine;
            machine.PropertyChanged += (_, e) => turnedOn |= e.PropertyName == nameof(TbmConfig.IsAvailable) && machine.IsAvailable;
        });

        // The ?. skips list entries that have no ConfigBase.
        var silent = await s.Host.Run(() => s.Landing.Configs.First(c => c.ConfigBase?.TbmId == "TBM-9"));
        await s.Host.WaitFor(() => silent.EndPoints[0].ConnectionState == ConnectionState.Disconnected);
        await s.Host.WaitFor(() => turnedOn);
        var stored = await await s.Host.Run(() => store.GetItem(MachineSession.TbmId));
        await s.Host.Run(() =>
        {
            Assert.Contains(silent, s.Landing.Configs);
            // The add tile must stay last after the list is rebuilt.
            Assert.True(s.Landing.Configs.Last().IsAddButton);
            Assert.Equal("1.1.0", s.Machine.CurrentVersion);
            Assert.False(silent.IsAvailable);
        });
        Assert.Equal("127.0.0.1", stored.DefaultIp);
    }

    [Fact]
    public async Task ScanQrCode_ShowsDetailsStoresItAndAddsTheTile_NonConfigShowsFailure()
    {
        var menu = await s.Host.Run(() => Get<MenuPageViewModel>(s.Host));
        await s.Host.Run(() => menu.NavigateToViewCommand.Execute("QrCodeScanner"));
        // Valid configuration with two addresses joined by "|", a user and a language. It must
        // open the details page.
        await Scan(s.Host, "{\"TbmId\":\"TBM-7\",\"TbmName\":\"TBM 7\",\"IpNumbers\":\"127.0.0.1|127.0.0.2\",\"Port\":9,\"Username\":\"miner\",\"LanguageCode\":\"de-DE\"}");
        await s.Host.WaitFor(() => s.Host.ViewProvider.CurrentViewKey == "TbmConfigDetail");
        await s.Host.Run(() => Assert.Equal("TBM 7", Shown<TbmConfigDetailViewModel>(s.Host).TbmConfig.TbmName));
        var store = Get<IDataAccess>(s.Host);
        // Storing happens in the background, so the row is polled for.
        await WaitForStored(store, "TBM-7", true);
        await s.Host.WaitFor(() => s.Landing.Configs.Any(c => c.ConfigBase?.TbmName == "TBM 7"));

        await s.Host.Run(() => Get<MainViewModel>(s.Host).PreviousCommand.Execute(null));
        await s.Host.WaitFor(() => s.Host.ViewProvider.CurrentViewKey == "LandingPage");
        await s.Host.Run(() =>
        {
            Assert.Contains(s.Landing.Configs, c => c.ConfigBase?.TbmName == "TBM 7");
            Assert.True(s.Landing.Configs.Last().IsAddButton);
        });

        AlertAnswerer.Shown.Clear();
        // Editing the last tile, the add tile, opens the scanner again, which Scan needs as the
        // current view.
        await s.Host.Run(() => s.Landing.EditCommand.Execute(s.Landing.Configs.Last()));
        await Scan(s.Host, "not a configuration");
        await s.Host.WaitFor(() => AlertAnswerer.Shown.Any(a => a.Contains(LanguageHelper.GetStringFromKey("CyveLia.Core.Views.MenuPage.QRCodeScanFailure"))));

        // A configuration with a bad field shows the failure and opens no details.
        AlertAnswerer.Shown.Clear();
        await s.Host.Run(() => s.Landing.EditCommand.Execute(s.Landing.Configs.Last()));
        // Port given as text instead of a number makes the configuration invalid.
        await Scan(s.Host, "{\"TbmId\":\"TBM-8\",\"TbmName\":\"TBM 8\",\"Port\":\"nine\"}");
        await s.Host.WaitFor(() => AlertAnswerer.Shown.Any(a => a.Contains(LanguageHelper.GetStringFromKey("CyveLia.Core.Views.MenuPage.QRCodeScanFailure"))));
        await s.Host.Run(() => Assert.Equal("LandingPage", s.Host.ViewProvider.CurrentViewKey));
    }

    [Fact]
    public async Task Details_ShowNameAddressesUserAndLanguage()
    {
        await s.Host.Run(() => s.Landing.EditCommand.Execute(s.Machine));
        await s.Host.Run(() =>
        {
            var details = Shown<TbmConfigDetailViewModel>(s.Host);
            Assert.Equal("TbmConfigDetail", s.Host.ViewProvider.CurrentViewKey);
            Assert.Equal("TBM 42", details.TbmConfig.TbmName);
            Assert.Equal("127.0.0.1", details.TbmIpNumbers);
            Assert.Equal("operator", details.TbmConfig.Username);
            Assert.Equal("English", details.SelectedLanguage.LanguageName);
        });
    }

    [Fact]
    public async Task Delete_DeclinedKeepsTheMachine_ConfirmedRemovesTileAndRow()
    {
        var store = Get<IDataAccess>(s.Host);
        var machine = await s.Host.Run(() => s.Machine);
        try
        {
            // Declining the delete gives no event to wait for, so a short delay precedes the
            // checks.
            AlertAnswerer.Accept = false;
            await s.Host.Run(() => s.Landing.DeleteCommand.Execute(machine));
            await Task.Delay(300);
            await s.Host.Run(() => Assert.Contains(machine, s.Landing.Configs));
            Assert.NotNull(await store.GetItem(MachineSession.TbmId));
        }
        finally
        {
            AlertAnswerer.Accept = true;
        }

        await s.Host.Run(() => s.Landing.DeleteCommand.Execute(machine));
        await s.Host.WaitFor(() => !s.Landing.Configs.Contains(machine));
        await WaitForStored(store, MachineSession.TbmId, false);
    }

    /// <summary>
    /// An empty, an unreadable and a newer version each give their own alert, and the app stays on
    /// the list.
    /// </summary>
    [Theory]
    [InlineData("", "CyveLia.Core.View.ConnectionFailureTryAgain")]
    [InlineData("one", "CyveLia.Core.Views.RetrieveVersionFailure")]
    [InlineData("9.0", "CyveLia.Core.Views.VersionCompatibilityFailure")]
    public async Task ToolsMenu_IsRefusedForAnUnknownUnreadableOrNewerVersion(string version, string message)
    {
        AlertAnswerer.Shown.Clear();
        await s.Host.Run(() =>
        {
            s.Machine.CurrentVersion = version;
            s.Landing.ManageSelectedTbmCommand.Execute(s.Machine);
        });
        // The alert is matched by its ending, the localized message, whatever caption comes before
        // it.
        await s.Host.WaitFor(() => AlertAnswerer.Shown.Any(a => a.EndsWith(LanguageHelper.GetStringFromKey(message))));
        await s.Host.Run(() => Assert.Equal("LandingPage", s.Host.ViewProvider.CurrentViewKey));
    }

    [Fact]
    public async Task ToolsMenu_OpensForAKnownVersion()
    {
        await s.OpenToolsMenuAsync();
        await s.Host.Run(() => Assert.IsType<TbmManagementMenuViewModel>(s.Host.ViewProvider.CurrentView.BindingContext));
    }

    [Fact]
    public async Task SystemStatus_ShowsThePushedItems_AndLeavesOnBack()
    {
        await s.Host.Run(() => s.Landing.ShowSystemStatusCommand.Execute(s.Machine));
        await s.Server.WaitForMethodAsync("GetSystemState");
        await s.Host.WaitFor(() => (s.Host.ViewProvider.CurrentView.BindingContext as SystemStatusVM)?.SystemStatusDto?.SystemStatusItems.Count == 3);
        await s.Host.Run(() => Assert.Equal("Guidance system ready", Shown<SystemStatusVM>(s.Host).SystemStatusDto.SystemStatusItems[0].Value));

        // Going back from the status page must tell the server to leave the system state.
        await s.Host.Run(() => Get<MainViewModel>(s.Host).PreviousCommand.Execute(null));
        await s.Server.WaitForMethodAsync("LeaveSystemState");
        await s.Host.Run(() => Assert.Equal("LandingPage", s.Host.ViewProvider.CurrentViewKey));

        // Going back to a screen not on the stack does nothing; going back to the list leaves the status.
        await s.Host.WaitFor(() => Get<CyveLia.Service.IWebSocketService>(s.Host).ConnectionState == ConnectionState.Disconnected);
        s.Server.ClearReceived();
        await s.Host.Run(() => s.Landing.ShowSystemStatusCommand.Execute(s.Machine));
        await s.Server.WaitForMethodAsync("GetSystemState");
        await s.Host.Run(() =>
        {
            // AboutPage is not on the stack, so this call must leave the status page shown.
            s.Host.ViewProvider.GoBackTo("AboutPage");
            Assert.Equal("SystemStatus", s.Host.ViewProvider.CurrentViewKey);
            s.Host.ViewProvider.GoBackTo("LandingPage");
        });
        await s.Server.WaitForMethodAsync("LeaveSystemState");
    }

    [Fact]
    public async Task ChangeLanguage_SwitchesTextsStoresTheChoiceAndTellsTheServer()
    {
        await s.OpenToolsMenuAsync();
        var menu = await s.Host.Run(() => Get<MenuPageViewModel>(s.Host));
        await s.Host.Run(() => menu.NavigateToViewCommand.Execute("ChangeLanguageView"));
        try
        {
            await s.Host.Run(() =>
            {
                var languages = Shown<ChangeLanguageViewViewModel>(s.Host);
                Assert.Equal(new[] { "English", "Deutsch" }, languages.Languages.Select(l => l.LanguageName));
                // The flyout's content grid holds the home button as its first child; its text
                // shows whether the language switched.
                var home = (Button)((Grid)((ContentPage)((FlyoutPage)s.Host.App.MainPage).Flyout).Content).Children[0];
                var english = home.Text;
                languages.SelectedLanguage = languages.Languages[1];
                Assert.NotEqual(english, home.Text);
                Assert.True(languages.Languages[1].IsSelected && !languages.Languages[0].IsSelected);
                // The choice is stored in Preferences under ActivatedCulture.
                Assert.Equal("de-DE", Preferences.Default.Get("ActivatedCulture", ""));
            });
            Assert.Equal("de-DE", (string)(await s.Server.WaitForCallAsync(c => c.Command == "CommonChangeLanguage" && (string)c.Parameter == "de-DE")).Parameter);
        }
        finally
        {
            // Restores the first available language for later tests.
            await s.Host.Run(() => Shown<ChangeLanguageViewViewModel>(s.Host).SelectedLanguage = LanguageHelper.GetAvailableLanguages()[0]);
        }
    }

    [Fact]
    public async Task About_ShowsTheAppVersionAndTheImpressum()
    {
        var host = s.Host;
        await host.Run(() => Get<MenuPageViewModel>(host).NavigateToViewCommand.Execute("AboutPage"));
        await host.Run(() =>
        {
            var about = Shown<AboutPageViewModel>(host);
            Assert.Equal("AboutPage", host.ViewProvider.CurrentViewKey);
            Assert.False(string.IsNullOrEmpty(about.Version));
            Assert.Equal(LanguageHelper.GetStringFromKey("CyveLia.Core.Impressum"), about.Impressum.Html);
        });
    }

    [Fact]
    public async Task ScanNetwork_ChecksEveryMachineAgain()
    {
        // Baseline count of TbmId requests; the scan must add at least one.
        var asked = s.Server.Received.Count(c => c.Method == "GetTbmId");
        await s.Host.Run(() => Get<MenuPageViewModel>(s.Host).CheckTbmsCommand.Execute(null));
        await s.Host.WaitFor(() => s.Server.Received.Count(c => c.Method == "GetTbmId") > asked);
    }

    [Fact]
    public async Task Back_ReturnsToTheListAndAtTheListAsksToQuit()
    {
        var host = s.Host;
        await host.Run(() => Get<MenuPageViewModel>(host).NavigateToViewCommand.Execute("AboutPage"));
        var root = await host.Run(() => (Page)host.App.MainPage);
        // The hardware back button on About must return to the list.
        await host.Run(() => root.SendBackButtonPressed());
        await host.Run(() => Assert.Equal("LandingPage", host.ViewProvider.CurrentViewKey));

        // The back command at the list only asks; declined, the list is not gone back to again.
        var refreshed = false;
        AlertAnswerer.Accept = false;
        try
        {
            await host.Run(() =>
            {
                // refreshed records whether Configs was raised; declining the quit question must
                // not reload the list.
                s.Landing.PropertyChanged += (_, e) => refreshed |= e.PropertyName == nameof(LandingPageViewModel.Configs);
                Get<MainViewModel>(host).PreviousCommand.Execute(null);
            });
            await host.WaitFor(() => AlertAnswerer.Shown.Any(a => a.EndsWith(LanguageHelper.GetStringFromKey("CyveLia.Core.Views.QWantToCloseMobileApp"))));
        }
        finally
        {
            AlertAnswerer.Accept = true;
        }
        Assert.False(refreshed);

        AlertAnswerer.Shown.Clear();
        // At the list the back button asks to quit; accepted, the app host terminates.
        await host.Run(() => root.SendBackButtonPressed());
        await host.WaitFor(() => AlertAnswerer.Shown.Any(a => a.EndsWith(LanguageHelper.GetStringFromKey("CyveLia.Core.Views.QWantToCloseMobileApp"))));
        await host.WaitFor(() => host.Terminated.IsCompleted);
    }

    [Fact]
    public async Task ServerMessageBox_IsShownAndTheAnswerOkOrCancelGoesBack()
    {
        await s.OpenToolsMenuAsync();
        var menu = await s.Host.Run(() => Shown<TbmManagementMenuViewModel>(s.Host));
        // Launching waits until the menu reports permission for the ring viewer.
        await s.Host.WaitFor(() => menu.HasPermissionForRingViewer);
        await s.Host.Run(() => menu.LaunchRingViewerCommand.Execute(null));
        await s.Host.WaitFor(() => s.Host.ViewProvider.CurrentViewKey == CyveLia.Service.VersionManager.RingViewerPageKey);
        var box = new { Text = "Proceed?", Caption = "Ring", OkButtonText = "OK", CancelButtonText = "Cancel" };
        AlertAnswerer.Shown.Clear();
        await s.Server.PushBroadcast("CommonUserNotificationMessageBox", box);
        // Accepting the alert sends Ok; the declined second box must send Cancel.
        await s.Server.WaitForCommandAsync("CommonUserNotificationMessageBoxOk");
        Assert.Contains("Ring: Proceed?", AlertAnswerer.Shown);
        try
        {
            AlertAnswerer.Accept = false;
            await s.Server.PushBroadcast("CommonUserNotificationMessageBox", box);
            await s.Server.WaitForCommandAsync("CommonUserNotificationMessageBoxCancel");
        }
        finally
        {
            AlertAnswerer.Accept = true;
        }
    }

    private static T Shown<T>(AppHost host) => (T)host.ViewProvider.CurrentView.BindingContext;

    private static T Get<T>(AppHost host) => host.MauiApp.Services.GetRequiredService<T>();

    private static async Task WaitForStored(IDataAccess store, string tbmId, bool stored)
    {
        // Polls up to 100 times at 100 ms, about 10 seconds, then asserts the final state.
        for (var i = 0; i < 100 && (await store.GetItem(tbmId) != null) != stored; i++)
        {
            await Task.Delay(100);
        }
        Assert.Equal(stored, await store.GetItem(tbmId) != null);
    }

    /// <summary>
    /// Hands the camera stand-in of the shown scanner a PNG frame holding a QR code of the text.
    /// </summary>
    private static Task Scan(AppHost host, string text) => host.Run(() =>
    {
        // Encodes the text into a 300 by 300 QR image as raw BGRA pixels, 4 bytes each.
        var pixels = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 300, Height = 300 } }.Write(text);
        // The bitmap is BGRA with 8 bits per channel to match the writer's byte layout, so the
        // copy below fills it exactly.
        using var bitmap = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
        Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
        var camera = (CameraBarcodeReaderView)((ContentView)host.ViewProvider.CurrentView).Content;
        // The frame is passed as PNG bytes, and exactly one result must come back, even for text
        // that is not a configuration.
        Assert.Single(camera.ProcessFrame(bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray()));
    });
}
