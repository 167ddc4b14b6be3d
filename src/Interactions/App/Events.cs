/*
 * Names of app-wide events. Each property returns its own name, so senders and subscribers share
 * one string key per event.
 */
namespace CyveLia.Interactions.App
{
    public class Events
    {
        public static string AddUpdateConfiguration => nameof(AddUpdateConfiguration);
        public static string ChangeLanguage => nameof(ChangeLanguage);
        public static string ViewChanged => nameof(ViewChanged);
        public static string ConnectionStateChanged => nameof(ConnectionStateChanged);
    }
}
