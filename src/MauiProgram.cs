using CommunityToolkit.Maui;
using Microsoft.Maui.Hosting;
using CyveLia.Service;
#if ANDROID
using Microsoft.Maui.Controls.Compatibility.Hosting;
using Microsoft.Maui.Handlers;
using CyveLia.UI;
using CyveLia.UIControls;
#endif

namespace CyveLia;

/// <summary>
/// Builds the app: its services, pages, view models and views, and on Android the platform
/// customizations.
/// </summary>
public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>()
               .UseMauiCommunityToolkit();

        DependencyRegistry.RegisterServices(builder.Services);
        DependencyRegistry.RegisterPages(builder.Services);
        DependencyRegistry.RegisterViewModels(builder.Services);
        VersionManager.RegisterViews(builder.Services);

#if ANDROID
        ButtonHandler.Mapper.AppendToMapping(nameof(ButtonCustomization), ButtonCustomization.Customize);
        EntryHandler.Mapper.AppendToMapping(nameof(EntryCustomization), EntryCustomization.Customize);
        LabelHandler.Mapper.AppendToMapping(nameof(LabelCustomization), LabelCustomization.Customize);
        PickerHandler.Mapper.AppendToMapping(nameof(PickerCustomization), PickerCustomization.Customize);
        builder.ConfigureEffects(effects => effects.Add<LongPressedEffect, AndroidLongPressedEffect>());
        builder.UseMauiCompatibility()
               .ConfigureMauiHandlers(handlers =>
               {
                   handlers.AddCompatibilityRenderer(typeof(ExtendedViewCell), typeof(ExtendedViewCellRenderer));
                   handlers.AddCompatibilityRenderer(typeof(ScrollableWebView), typeof(ScrollableWebViewRenderer));
               });
#endif

        return builder.Build();
    }
}
