// Plays Android's part for the app: the main thread and its dispatcher, the Essentials stand-ins,
// the app built by MauiProgram, its window with handlers, and the alerts answered.
using System.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Hosting;
using CyveLia.Views.Service;

namespace CyveLia.Host;

public sealed class AppHost : IDisposable
{
    public MainThread MainThread { get; } = new();
    public MauiApp MauiApp { get; private set; }
    public App App { get; private set; }
    public Window Window { get; private set; }
    public IViewProvider ViewProvider => MauiApp.Services.GetRequiredService<IViewProvider>();

    readonly TaskCompletionSource m_terminated = new(TaskCreationOptions.RunContinuationsAsynchronously);

    /// <summary>
    /// Completes when the app quits, where a device's platform would end it.
    /// </summary>
    public Task Terminated => m_terminated.Task;

    /// <summary>
    /// Starts the app on the host's main thread and creates its window.
    /// </summary>
    public static async Task<AppHost> StartAsync()
    {
        var host = new AppHost();
        DispatcherProvider.SetCurrent(new HostDispatcher(host.MainThread));
        EssentialsStandIns.Install();
        await host.MainThread.InvokeAsync(host.CreateWindow);
        return host;
    }

    void CreateWindow()
    {
        MauiApp = MauiProgram.CreateMauiApp();
        var services = new ServiceCollection();
        services.AddSingleton(AlertAnswerer.SubscriptionType, AlertAnswerer.Create());
        var platformServices = new PlatformServices(services.BuildServiceProvider(), MauiApp.Services);
        var mauiContext = new MauiContext(platformServices);

        App = (App)MauiApp.Services.GetRequiredService<IApplication>();
        App.Handler = new HeadlessHandler(mauiContext, () => m_terminated.TrySetResult());
        Window = (Window)((IApplication)App).CreateWindow(new ActivationState(mauiContext));
        var page = Window.Page;
        Window.Page = null;
        Window.Handler = new HeadlessHandler(mauiContext);
        page.Handler = new HeadlessHandler(mauiContext);
        Window.Page = page;
    }

    /// <summary>
    /// Runs the function on the main thread, as a tap on the screen would.
    /// </summary>
    public Task<T> Run<T>(Func<T> function) => MainThread.InvokeAsync(function);

    public Task Run(Action action) => MainThread.InvokeAsync(action);

    /// <summary>
    /// Calls back with the page title and the current view key each time either changes.
    /// </summary>
    public void WatchScreen(Action<string, string> changed)
    {
        string last = null;
        void Check()
        {
            var title = App.MainPage is FlyoutPage { Detail: NavigationPage { CurrentPage: { } page } } ? page.Title : null;
            var now = $"{title}\u0000{ViewProvider.CurrentViewKey}";
            if (now != last)
            {
                last = now;
                changed(title, ViewProvider.CurrentViewKey);
            }
        }
        ((INotifyPropertyChanged)ViewProvider).PropertyChanged += (_, _) => MainThread.Post(_ => Check(), null);
        MainThread.Post(_ => Check(), null);
    }

    public void Dispose()
    {
        MainThread.Dispose();
        (MauiApp as IDisposable)?.Dispose();
    }

    /// <summary>
    /// The platform's services first, then the app's.
    /// </summary>
    sealed class PlatformServices : IServiceProvider, IKeyedServiceProvider
    {
        readonly IServiceProvider m_platform;
        readonly IServiceProvider m_app;

        public PlatformServices(IServiceProvider platform, IServiceProvider app) => (m_platform, m_app) = (platform, app);

        public object GetService(Type serviceType) => m_platform.GetService(serviceType) ?? m_app.GetService(serviceType);

        public object GetKeyedService(Type serviceType, object serviceKey) => ((IKeyedServiceProvider)m_app).GetKeyedService(serviceType, serviceKey);

        public object GetRequiredKeyedService(Type serviceType, object serviceKey) => ((IKeyedServiceProvider)m_app).GetRequiredKeyedService(serviceType, serviceKey);
    }
}
