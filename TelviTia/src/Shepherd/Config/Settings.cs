/*
 * Holds app settings as public static properties, which SettingsManager fills by reflection from
 * settings files; only Language has logic, raising LanguageChanged when its value actually
 * changes.
 */
using System;
using System.Windows;

namespace TelviTia.Shepherd.Config
{
    static public class Settings
    {
        private static string currentLanguage = "";

        public static bool ScreenMaximized { get; set; }
        public static double ScreenAppWidth { get; set; }
        public static double ScreenAppHeight { get; set; }
        public static bool Debug { get; set; }
        public static uint MaxRecentConfigs { get; set; }
        public static string DefaultStoreDataFolder { get; set; }
        public static bool DisposeWindows { get; set; }
        public static bool AllowDummyDevice { get; set; }
        public static bool SingleInstance { get; set; }

        public static event EventHandler LanguageChanged;

        public static string Language
        {
            get { return currentLanguage; }
            set
            {
                // Assigning the same string again raises nothing, and the event's sender is null
                // because the class is static.
                if (currentLanguage != value)
                {
                    currentLanguage = value;
                    LanguageChanged?.Invoke(null, EventArgs.Empty);
                }
            }
        }
    }
}
