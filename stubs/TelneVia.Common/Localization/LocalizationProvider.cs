// Stand-in for the maker's common WPF library (TelneVia.Common): strings by key from the program's
// string resources.
using System.Globalization;
using System.Resources;

namespace TelneVia.Common.Localization
{
    public static class LocalizationProvider
    {
        /// <summary>
        /// The program's string resources.
        /// </summary>
        public static ResourceManager ResourceManager { get; set; }

        /// <summary>
        /// The string of the key in the current UI culture, or the key itself when there is none.
        /// </summary>
        public static string Localize(string key)
        {
            return ResourceManager?.GetString(key, CultureInfo.CurrentUICulture) ?? key;
        }
    }
}
