using System.Globalization;
using System.Reflection;
using CyveLia.Models;
using CyveLia.Resources.Language;

namespace CyveLia.Extensions
{
    /// <summary>
    /// Reads the app's texts from LanguageResource in its current culture. XAML binds the indexer with
    /// the designer property name; code passes the dotted resource key.
    /// </summary>
    public class LanguageHelper
    {
        public static LanguageHelper Current { get; } = new LanguageHelper();

        /// <summary>
        /// A designer property name is read through that property; any other name is taken as a key.
        /// </summary>
        public string this[string name]
        {
            get
            {
                var property = typeof(LanguageResource).GetProperty(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (property?.PropertyType == typeof(string))
                {
                    return (string)property.GetValue(null);
                }
                return GetStringFromKey(name);
            }
        }

        /// <summary>
        /// An unknown key gives the key itself; null or empty passes through.
        /// </summary>
        public static string GetStringFromKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }
            return LanguageResource.ResourceManager.GetString(key, LanguageResource.Culture) ?? key;
        }

        /// <summary>
        /// The languages the app ships texts for.
        /// </summary>
        public static List<Language> GetAvailableLanguages()
        {
            return new List<Language>
            {
                new Language { LanguageCode = "en-US", LanguageName = "English", LanguageImageName = "flag_en.png" },
                new Language { LanguageCode = "de-DE", LanguageName = "Deutsch", LanguageImageName = "flag_de.png" }
            };
        }
    }

    public static class LanguageHelperExtensions
    {
        public static string GetStringFromKey(this string key) => LanguageHelper.GetStringFromKey(key);
    }
}
