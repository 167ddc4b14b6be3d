// Stand-ins for the Essentials services that the platform supplies on a device (Preferences,
// VersionTracking): set through their own SetDefault, so the app's callers stay as they are.
using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace CyveLia.Host;

public static class EssentialsStandIns
{
    /// <summary>
    /// AppHost.StartAsync calls this before the window is built, so the app's first use of
    /// Preferences.Default or VersionTracking.Default already gets these instances.
    /// </summary>
    public static void Install()
    {
        SetDefault(typeof(Preferences), typeof(IPreferences), new MemoryPreferences());
        SetDefault(typeof(VersionTracking), typeof(IVersionTracking), new AppVersionTracking());
    }

    /// <summary>
    /// Finds the static SetDefault overload whose only parameter is exactly the service type,
    /// public or not, and calls it with the implementation. If no such method exists, GetMethod
    /// gives null and the Invoke call throws.
    /// </summary>
    static void SetDefault(Type holder, Type service, object implementation)
        => holder.GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, new[] { service })!
                 .Invoke(null, new[] { implementation });

    /// <summary>
    /// Preferences kept for the life of the process.
    /// </summary>
    sealed class MemoryPreferences : IPreferences
    {
        /// <summary>
        /// The keys join the shared name and the key, so every shared name gets its own key space
        /// in one dictionary.
        /// </summary>
        readonly ConcurrentDictionary<string, object> m_values = new();

        /// <summary>
        /// For example, key "lang" with shared name "a" gives "a/lang". With a null shared name it
        /// gives "/lang", because null interpolates as nothing.
        /// </summary>
        static string Key(string key, string sharedName) => $"{sharedName}/{key}";

        public bool ContainsKey(string key, string sharedName = null) => m_values.ContainsKey(Key(key, sharedName));

        public void Remove(string key, string sharedName = null) => m_values.TryRemove(Key(key, sharedName), out _);

        public void Clear(string sharedName = null)
        {
            // ConcurrentDictionary.Keys is a snapshot, so removing keys inside the loop is
            // allowed. The prefix match also catches nested names: Clear("a") removes a key stored
            // under the shared name "a/b".
            foreach (var key in m_values.Keys.Where(k => k.StartsWith($"{sharedName}/")))
            {
                m_values.TryRemove(key, out _);
            }
        }

        /// <summary>
        /// The value is stored boxed, exactly as given, with no conversion to a common type.
        /// </summary>
        public void Set<T>(string key, T value, string sharedName = null) => m_values[Key(key, sharedName)] = value;

        /// <summary>
        /// The stored object is cast straight to T. So Set("n", 1) followed by Get&lt;long&gt;("n",
        /// 0) throws, because a boxed int cannot be unboxed as long.
        /// </summary>
        public T Get<T>(string key, T defaultValue, string sharedName = null)
            => m_values.TryGetValue(Key(key, sharedName), out var value) ? (T)value : defaultValue;
    }

    /// <summary>
    /// The app's own version as the installed one, launched for the first time.
    /// </summary>
    sealed class AppVersionTracking : IVersionTracking
    {
        static readonly string s_version = typeof(App).Assembly.GetName().Version!.ToString(3);

        /// <summary>
        /// Nothing is recorded, so every answer below stays fixed for the whole run.
        /// </summary>
        public void Track() { }
        /// <summary>
        /// Only the current version counts as a first launch; any other string gives false.
        /// </summary>
        public bool IsFirstLaunchForVersion(string version) => version == s_version;
        public bool IsFirstLaunchForBuild(string build) => build == s_version;
        public bool IsFirstLaunchEver => true;
        public bool IsFirstLaunchForCurrentVersion => true;
        public bool IsFirstLaunchForCurrentBuild => true;
        public string CurrentVersion => s_version;
        public string CurrentBuild => s_version;
        /// <summary>
        /// With no previous version or build, this looks like a fresh install.
        /// </summary>
        public string PreviousVersion => null;
        public string PreviousBuild => null;
        public string FirstInstalledVersion => s_version;
        public string FirstInstalledBuild => s_version;
        public IReadOnlyList<string> VersionHistory => new[] { s_version };
        public IReadOnlyList<string> BuildHistory => new[] { s_version };
    }
}
