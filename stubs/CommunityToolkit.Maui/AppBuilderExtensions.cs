// Stand-in for the .NET MAUI Community Toolkit, which no package registry here serves: only the members this app calls.
namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    /// <summary>
    /// Nothing to set up for the stand-in; the call keeps the assembly referenced and loaded before the
    /// first XAML that names the toolkit's namespace.
    /// </summary>
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
