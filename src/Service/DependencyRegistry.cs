/*
 * Builds the app's dependency-injection setup. Three static methods each add one group of
 * registrations (services, pages and views, view models) to the given IServiceCollection and hand
 * the same collection back, so the calls can be chained. Every registration here is a singleton,
 * so each type is created once per built provider and then reused. The static Services property
 * reads the provider back from the running App, so code outside constructor injection can resolve
 * these registrations.
 */
using System.Diagnostics.CodeAnalysis;

using CyveLia.Common;

using CyveLia.Db;
using CyveLia.ViewModels.App;
using CyveLia.ViewModels.Pririzo;
using CyveLia.ViewModels.Pririzo.CoordinateManager;
using CyveLia.ViewModels.Pririzo.CoordinateManager.CoordinatePage;
using CyveLia.ViewModels.Pririzo.DirectionControlWizard;
using CyveLia.ViewModels.Pririzo.FreeStationingWizard;
using CyveLia.ViewModels.Pririzo.NewSegmentReferencePrismWizard;
using CyveLia.ViewModels.Pririzo.NewTunnelTargetPrismWizard;
using CyveLia.ViewModels.Pririzo.OrientationWizard;
using CyveLia.ViewModels.Pririzo.PositionView;
using CyveLia.ViewModels.Pririzo.RelocationWizard;
using CyveLia.ViewModels.Pririzo.RingViewer;
using CyveLia.ViewModels.Pririzo.RingViewer.Ring;
using CyveLia.ViewModels.Pririzo.SegmentReferencePrismMeasurementWizard;
using CyveLia.ViewModels.Pririzo.TotalStation;
using CyveLia.ViewModels.Pririzo.TunnelTargetPrismMeasurementWizard;
using CyveLia.Views.App;
using CyveLia.Views.Service;
using CyveLia.Views.Pririzo.FreeStationingWizard;


namespace CyveLia.Service;

/// <summary>
///     Params to register.
///     (Automatically created depedencies are not shown.)
///     Depedencies, which are registered somwhere else, are not shown.
/// </summary>
[SuppressMessage("ReSharper", "UnusedMethodReturnValue.Local")]
internal static class DependencyRegistry
{
  /// <summary>
  /// Returns null when Application.Current is null or is not the App type, because the as-cast and
  /// the null-conditional access both yield null instead of throwing; callers must check before
  /// resolving.
  /// </summary>
  public static IServiceProvider Services => (App.Current as App)?.Services;

  public static IServiceCollection RegisterServices(IServiceCollection services)
  {
    // These three use factory lambdas that ignore the provider, so each instance comes from a
    // parameterless constructor and gets nothing from the container. The type-based registrations
    // below let the container fill their constructor parameters from other registrations.
    services.AddSingleton<ILocalize>(_ => new Localize());

    services.AddSingleton<IDialogService>(_ => new DialogService());

    services.AddSingleton<ICloseApplication>(_ => new CloseApplication());

    // Mapping an interface to an implementation type means consumers must request the interface;
    // the concrete class itself cannot be resolved from this registration.
    services.AddSingleton<IWebSocketService, WebSocketService>();

    services.AddSingleton<IViewProvider, ViewProvider>();

    services.AddSingleton<IDataAccess, DataAccess>();

    services.AddSingleton<IDatastoreFolderPathProvider, DatastoreFolderPathProvider>();

    return services;
  }

  /// <summary>
  /// Keyed entries must be resolved with the same key and the base type given here, for example
  /// GetKeyedService&lt;View&gt;("AboutPage"). Asking for the concrete class or another key finds
  /// no registration.
  /// </summary>
  public static IServiceCollection RegisterPages(IServiceCollection services)
  {
    // MainPage is the only unkeyed page here, so it is resolved by its concrete type.
    services.AddSingleton<MainPage>();
    services.AddKeyedSingleton<View>("LandingPage", (_, _) => new LandingPage());
    // MenuPage is keyed under the Page base type while the rest use View, so it must be requested
    // as a Page.
    services.AddKeyedSingleton<Page>("MenuPage", (_, _) => new MenuPage());
    services.AddKeyedSingleton<View>("QrCodeScanner", (_, _) => new QrCodeScanner());
    services.AddKeyedSingleton<View>("ChangeLanguageView", (_, _) => new ChangeLanguageView());
    services.AddKeyedSingleton<View>("AboutPage", (_, _) => new AboutPage());
    services.AddKeyedSingleton<View>("TbmConfigDetail", (_, _) => new TbmConfigDetail());
    services.AddKeyedSingleton<View>("SystemStatus", (_, _) => new SystemStatus());
    // As singletons, these views keep their state between navigations because the same instance is
    // returned each time the key is resolved.
    services.AddKeyedSingleton<View>("FreeStationingWizardPage1", (_, _) => new FreeStationingWizardPage1());

    return services;
  }

  /// <summary>
  /// Each view model is registered by its concrete type with no interface, so consumers depend on
  /// the class directly. The container builds each one, resolving its constructor parameters, the
  /// first time it is requested.
  /// </summary>
  public static IServiceCollection RegisterViewModels(IServiceCollection services)
  {
    services.AddSingleton<MenuPageViewModel>();
    services.AddSingleton<MainViewModel>();
    services.AddSingleton<LandingPageViewModel>();
    services.AddSingleton<TbmConfigDetailViewModel>();
    services.AddSingleton<QrCodeScannerViewModel>();
    services.AddSingleton<ChangeLanguageViewViewModel>();
    services.AddSingleton<AboutPageViewModel>();
    services.AddSingleton<TbmManagementMenuViewModel>();
    services.AddSingleton<PositionViewPageVM>();
    services.AddSingleton<OrientationWizardPage1VM>();
    services.AddSingleton<OrientationWizardPage1bVM>();
    services.AddSingleton<OrientationWizardPage2VM>();
    services.AddSingleton<RelocationWizardPage1VM>();
    services.AddSingleton<RelocationWizardPage2VM>();
    services.AddSingleton<RelocationWizardPage3VM>();
    services.AddSingleton<RelocationWizardPage3bVM>();
    services.AddSingleton<RelocationWizardPage4VM>();
    services.AddSingleton<RelocationWizardPage5VM>();
    services.AddSingleton<RelocationWizardPage5bVM>();
    services.AddSingleton<RelocationWizardPage6VM>();
    services.AddSingleton<RelocationWizardPage7VM>();
    services.AddSingleton<DirectionControlWizardPage1VM>();
    services.AddSingleton<DirectionControlWizardPage2VM>();
    services.AddSingleton<NewSegmentReferencePrismWizardPage1VM>();
    services.AddSingleton<NewSegmentReferencePrismWizardJoystickPageVM>();
    services.AddSingleton<NewSegmentReferencePrismWizardPage2VM>();
    services.AddSingleton<NewTunnelTargetPrismWizardPage1VM>();
    services.AddSingleton<NewTunnelTargetPrismWizardJoystickPageVM>();
    services.AddSingleton<NewTunnelTargetPrismWizardPage2VM>();
    services.AddSingleton<SegmentReferencePrismMeasurementWizardPage1VM>();
    services.AddSingleton<SegmentReferencePrismMeasurementWizardPage2VM>();
    services.AddSingleton<TunnelTargetPrismMeasurementWizardPage1VM>();
    services.AddSingleton<TunnelTargetPrismMeasurementWizardPage2VM>();
    services.AddSingleton<JoystickPageVM>();
    services.AddSingleton<SystemStatusVM>();
    services.AddSingleton<FreeStationingWizardPage1VM>();
    services.AddSingleton<FreeStationingWizardPage2VM>();
    services.AddSingleton<FreeStationingWizardPage3VM>();
    services.AddSingleton<FreeStationingWizardPage4VM>();
    services.AddSingleton<FreeStationingWizardPage5VM>();
    services.AddSingleton<FreeStationingWizardJoystickPageVM>();
    services.AddSingleton<CoordinateManagerVM>();
    services.AddSingleton<CoordinatePageVM>();
    services.AddSingleton<RingViewerVM>();
    services.AddSingleton<TscReferenceRingVM>();
    services.AddSingleton<RingUCVM>();
    services.AddSingleton<RingListVM>();

    return services;
  }
}
