/*
 * Startup loads the settings file, stops a second instance when SingleInstance is set, applies the
 * UI language, creates the services and shows the main window. The window is built around one
 * MainWindowViewModel and sized from the settings. On exit it ends any running measurement and
 * releases the instance mutex.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;

using TelviTia.Common.Utilities;
using TelviTia.Shepherd.Config;

using TelneVia.Common.Localization;
using TelneVia.Common.Services;
using TelneVia.Common.Services.Interfaces;
using TelneVia.LtdcX3Dashboard.Localization;
using TelneVia.LtdcX3Dashboard.Services;
using TelneVia.LtdcX3Dashboard.Services.Interfaces;
using TelneVia.LtdcX3Dashboard.ViewModels;
using TelneVia.LtdcX3Dashboard.Views.Windows;

namespace TelneVia.LtdcX3Dashboard
{
    /// <summary>
    /// Reads the settings, creates the services and shows the main window.
    /// </summary>
    public partial class App : Application
    {
        #region Members

        /// <summary>
        /// Held while the program runs, so that a second instance finds it taken.
        /// </summary>
        private Mutex singleInstanceMutex;

        #endregion

        #region Services

        internal IAssemblyInfoService AssemblyInfoService { get; private set; }
        internal INotificationService NotificationService { get; private set; }
        internal IDialogService DialogService { get; private set; }
        internal IHelpService HelpService { get; private set; }
        internal IDataCacheService DataCacheService { get; private set; }
        internal IDeviceService DeviceService { get; private set; }

        #endregion

        #region Methods

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Loaded first, since every Settings value read below comes from it.
            SettingsManager.AddSettingsFile(Utils.getAbsolutePathFromRelative("settings.txt"));

            if (Settings.SingleInstance)
            {
                // The mutex is owned from creation. firstInstance is false when another process
                // already holds a mutex of this name.
                singleInstanceMutex = new Mutex(true, "TelneVia.LtdcX3Dashboard", out bool firstInstance);
                if (!firstInstance)
                {
                    // Returning here keeps the services and the window from being created. OnExit
                    // still runs, and it finds DeviceService null.
                    Shutdown();
                    return;
                }
            }

            // Applied now, and again on each language change, before any window is created.
            ApplyLanguage();
            Settings.LanguageChanged += (s, a) => ApplyLanguage();
            LocalizationProvider.ResourceManager = Strings.ResourceManager;

            AssemblyInfoService = new AssemblyInfoService();
            NotificationService = new NotificationService();
            DialogService = new DialogService();
            HelpService = new HelpService();
            DataCacheService = new DataCacheService();
            // DeviceService takes the data cache, so the cache has to be created first.
            DeviceService = new DeviceService(DataCacheService);

            // The default store-data file is only set when its folder exists.
            Directory.CreateDirectory(Path.Combine(AssemblyInfoService.GetLocalStoragePath(), Settings.DefaultStoreDataFolder));

            var viewModel = new MainWindowViewModel(DeviceService, AssemblyInfoService, HelpService, new FileSystemService(),
                DataCacheService, new SessionService(NotificationService, DialogService), DialogService, NotificationService);

            // Size and window state come from the settings.
            MainWindow = new MainWindow(viewModel)
            {
                Width = Settings.ScreenAppWidth,
                Height = Settings.ScreenAppHeight,
                WindowState = Settings.ScreenMaximized ? WindowState.Maximized : WindowState.Normal,
            };
            MainWindow.Show();
        }

        /// <summary>
        /// Ends a running measurement, so that the logger writes its last rows.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            // DeviceService is null when startup stopped as a second instance.
            DeviceService?.StopMeasurement();
            singleInstanceMutex?.Dispose();
            base.OnExit(e);
        }

        private static void ApplyLanguage()
        {
            // A blank setting keeps the system culture, and a name that is not a culture throws
            // CultureNotFoundException. The culture goes both to the current thread and to threads
            // started later.
            if (!string.IsNullOrWhiteSpace(Settings.Language))
                CultureInfo.DefaultThreadCurrentUICulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo(Settings.Language);
        }

        #endregion
    }
}
