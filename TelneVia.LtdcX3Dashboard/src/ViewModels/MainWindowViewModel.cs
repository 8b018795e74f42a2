/*
 * Backs the main window. It shows the title and tracks the navigation context and selected
 * configuration files. Its commands load and save device configurations and choose where the
 * device logger stores data. Most commands are enabled only while a device interface exists, and
 * every device change refreshes them on the dispatcher and then points the logger at a dated
 * default CSV file. Configuration loads and saves go through the device service or interface,
 * record the file in the recent list, and report errors through the notification service. The
 * store-data commands work on the logger's FolderPath, which holds a full file path.
 */
using TelviTia.Shepherd.Config;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.LtdcX3Dashboard.Extensions;
using TelneVia.LtdcX3Dashboard.Extensions.NotificationServiceExtensions;
using TelneVia.LtdcX3Dashboard.Models;
using TelneVia.LtdcX3Dashboard.Services.Interfaces;
using TelneVia.Usb;
using System;
using System.Collections.Generic;
using System.IO;

namespace TelneVia.LtdcX3Dashboard.ViewModels
{
    /// <summary>
    /// View model of the main window
    /// </summary>
    public class MainWindowViewModel : DeviceInterfaceViewModelBase, Interfaces.IMainWindowViewModel
    {
        #region ViewModel - Properties

        /// <summary>
        /// Joins title and version with " v", so a title App and a version 1.2 give "App v1.2".
        /// </summary>
        public string Title => AppTitle + " v" + AppVersion;

        private NavigationContext activeContext;
        public NavigationContext ActiveContext
        {
            get => activeContext;
            set => SetProperty(ref activeContext, value);
        }

        private bool showTofDetails = false;
        public bool ShowTofDetails
        {
            get => showTofDetails;
            set => SetProperty(ref showTofDetails, value);
        }

        private string selectedPresetConfigurationFile;
        public string SelectedPresetConfigurationFile
        {
            get => selectedPresetConfigurationFile;
            set => SetProperty(ref selectedPresetConfigurationFile, value);
        }

        private string selectedRecentConfigurationFile;
        public string SelectedRecentConfigurationFile
        {
            get => selectedRecentConfigurationFile;
            set => SetProperty(ref selectedRecentConfigurationFile, value);
        }

        /// <summary>
        /// Queried from the file system service on every read, whereas RecentConfigurationFiles
        /// below is captured once in the constructor.
        /// </summary>
        public IList<string> PresetConfigurationFiles => FileSystemService.GetPresetConfigurationFiles();
        public IList<string> RecentConfigurationFiles { get; }

        #endregion

        #region ViewModel - Commands

        /// <summary>
        /// Each command is created on first access and cached in its field, so later reads and
        /// RaiseCanExecuteChanged calls use the same instance.
        /// </summary>
        private DelegateCommand<string> loadConfigCommand;
        public DelegateCommand<string> LoadConfigCommand =>
            loadConfigCommand ?? (loadConfigCommand = new DelegateCommand<string>(ExecuteLoadConfigCommand, (path) => DeviceInterface != null));

        private DelegateCommand<string> saveConfigCommand;
        public DelegateCommand<string> SaveConfigCommand =>
            saveConfigCommand ?? (saveConfigCommand = new DelegateCommand<string>(ExecuteSaveConfigCommand, (path) => DeviceInterface != null));

        private DelegateCommand clearRecentConfigsCommand;
        /// <summary>
        /// Built without a can-execute predicate and bound directly to the file system service, so
        /// it does not depend on a device.
        /// </summary>
        public DelegateCommand ClearRecentConfigsCommand =>
            clearRecentConfigsCommand ?? (clearRecentConfigsCommand = new DelegateCommand(FileSystemService.ClearRecentConfigurationFiles));

        private DelegateCommand<string> changeStoreDataFileCommand;
        public DelegateCommand<string> ChangeStoreDataFileCommand =>
            changeStoreDataFileCommand ?? (changeStoreDataFileCommand = new DelegateCommand<string>(ExecuteChangeStoreDataFileCommand, (path) => DeviceInterface != null));

        private DelegateCommand setDefaultStoreDataFileCommand;
        public DelegateCommand SetDefaultStoreDataFileCommand =>
            setDefaultStoreDataFileCommand ?? (setDefaultStoreDataFileCommand = new DelegateCommand(ExecuteSetDefaultStoreDataFileCommand, () => DeviceInterface != null));

        private DelegateCommand openStoreDataFolderCommand;
        /// <summary>
        /// Also built without a predicate, although its action does nothing unless a device with a
        /// logger is present.
        /// </summary>
        public DelegateCommand OpenStoreDataFolderCommand =>
            openStoreDataFolderCommand ?? (openStoreDataFolderCommand = new DelegateCommand(ExecuteOpenStoreDataFolderCommand));

        #endregion

        #region ViewModel - Services

        protected IFileSystemService FileSystemService { get; private set; }
        protected IDataCacheService DataCacheService { get; private set; }
        protected ISessionService SessionService { get; private set; }

        protected IDialogService DialogService { get; private set; }
        protected INotificationService NotificationService { get; private set; }

        #endregion

        #region ViewModel - Constructor

        public MainWindowViewModel(
            IDeviceService deviceService,
            IAssemblyInfoService assemblyInfoService,
            IHelpService helpService,
            IFileSystemService fileSystemService,
            IDataCacheService dataCacheService,
            ISessionService sessionService,
            IDialogService dialogService,
            INotificationService notificationService)
            : base(deviceService, assemblyInfoService, helpService)
        {
            FileSystemService = fileSystemService;
            DataCacheService = dataCacheService;
            SessionService = sessionService;
            DialogService = dialogService;
            NotificationService = notificationService;

            DeviceService.Initialize();

            // Read from LocalStoragePath after the device service initializes and never re-read in
            // this class, so it holds the list returned at construction.
            RecentConfigurationFiles = FileSystemService.GetRecentConfigurationFiles(LocalStoragePath);
        }

        #endregion

        #region ViewModel - Methods

        protected override void OnDeviceChanged(object sender, EventArgs e)
        {
            base.OnDeviceChanged(sender, e);

            // reset module command can executes, when a device gets connected

            LoadConfigCommand.RaiseCanExecuteChangedDispatched();
            SaveConfigCommand.RaiseCanExecuteChangedDispatched();

            // ChangeStoreDataFile and SetDefaultStoreDataFile have device-based predicates, and
            // OpenStoreDataFolder is refreshed along with them.
            ChangeStoreDataFileCommand.RaiseCanExecuteChangedDispatched();
            SetDefaultStoreDataFileCommand.RaiseCanExecuteChangedDispatched();
            OpenStoreDataFolderCommand.RaiseCanExecuteChangedDispatched();

            // Runs after the can-execute refresh on every device change and, when the default
            // folder exists, replaces any logger path chosen earlier through
            // ChangeStoreDataFileCommand.
            ExecuteSetDefaultStoreDataFileCommand();
        }

        #endregion

        #region ViewModel - Private Methods

        private void ExecuteLoadConfigCommand(string path)
        {
            if (DeviceInterface != null)
            {
                // An empty or whitespace path opens a file dialog, and if that also returns empty
                // the command ends without any feedback.
                if (string.IsNullOrWhiteSpace(path))
                {
                    path = DialogService.OpenFile(
                        Localization.Strings.DialogLoadConfigTitle,
                        Localization.Strings.DialogLoadConfigFilter,
                        1,
                        "");
                }

                if (!string.IsNullOrWhiteSpace(path))
                {
                    if (File.Exists(path))
                    {
                        FileInfo finfo = new FileInfo(path);
                        // The extension check is an exact, case-sensitive string comparison, so
                        // "a.CFG" is not loaded. The file is still added to the recent list below,
                        // as is a file whose load threw.
                        if (finfo.Extension == ".cfg")
                        {
                            try
                            {
                                // USB errors get their own notification form and any other
                                // exception is shown generically, both after being logged.
                                DeviceService.LoadConfig(path);
                            }
                            catch (TelneViaUsbException ex)
                            {
                                TelviTia.Shepherd.Logging.Log.Exception(ex);
                                NotificationService.UsbException(ex);
                            }
                            catch (Exception ex)
                            {
                                TelviTia.Shepherd.Logging.Log.Exception(ex);
                                NotificationService.Exception(ex);
                            }
                        }
                        FileSystemService.AddRecentConfigurationFile(path, Settings.MaxRecentConfigs);
                    }
                    else
                    {
                        NotificationService.Error(
                            string.Format(Localization.Strings.ErrorFileNotFoundMessage, path),
                            Localization.Strings.ErrorFileNotFoundTitle);
                    }
                }
            }
        }

        private void ExecuteSaveConfigCommand(string path)
        {
            if (DeviceInterface != null)
            {
                if (string.IsNullOrWhiteSpace(path))
                {
                    // When no path is supplied the user picks one, with cfg as the default
                    // extension.
                    path = DialogService.SaveFileAs(
                        Localization.Strings.DialogSaveConfigTitle,
                        Localization.Strings.DialogSaveConfigHexFilter,
                        "cfg",
                        "",
                        "",
                        true
                        );
                }

                if (!string.IsNullOrWhiteSpace(path))
                {
                    try
                    {
                        // The recent list is updated only if writing the legacy cfg file
                        // succeeded, because an exception skips the next line.
                        DeviceInterface.SaveConfigAsLegacyCfg(path);
                        FileSystemService.AddRecentConfigurationFile(path, Settings.MaxRecentConfigs);
                    }
                    catch (TelneViaUsbException ex)
                    {
                        TelviTia.Shepherd.Logging.Log.Exception(ex);
                        NotificationService.UsbException(ex);
                    }
                    catch (Exception ex)
                    {
                        TelviTia.Shepherd.Logging.Log.Exception(ex);
                        NotificationService.Exception(ex);
                    }
                }
            }
        }

        private void ExecuteChangeStoreDataFileCommand(string path)
        {
            if (DeviceInterface != null && DeviceInterface.Logger != null)
            {
                // Folder and file only pre-fill the save dialog, and both stay empty when no
                // current path is given.
                string folder = "";
                string file = "";
                if (!string.IsNullOrWhiteSpace(path))
                {
                    // Check if directory exists
                    FileInfo fi = new FileInfo(path);
                    // The folder is used only when the file or its directory exists. For a path in
                    // a missing directory only the name is kept, so x\run.csv gives folder "" and
                    // file "run.csv".
                    if (fi.Exists || Directory.Exists(fi.DirectoryName))
                    {
                        folder = new FileInfo(path).DirectoryName;
                    }
                    file = fi.Name;
                }

                // The dialog is shown even when a path was passed in, because the passed path only
                // pre-fills it.
                path = DialogService.SaveFileAs(
                    Localization.Strings.DialogStoreDataChangeFileTitle,
                    Localization.Strings.DialogStoreDataChangeFileFilter,
                    "csv",
                    folder,
                    file,
                    false
                    );

                if (!string.IsNullOrWhiteSpace(path))
                {
                    // FolderPath receives the full chosen file path, not just a directory, and
                    // ExecuteOpenStoreDataFolderCommand takes it back to its directory.
                    DeviceInterface.Logger.FolderPath = path;
                    // Raised directly here, unlike the dispatched refresh in OnDeviceChanged.
                    OpenStoreDataFolderCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private void ExecuteSetDefaultStoreDataFileCommand()
        {
            if (DeviceInterface != null && DeviceInterface.Logger != null)
            {
                try
                {
                    // The default folder sits under LocalStoragePath and must already exist,
                    // otherwise the logger path is left unchanged.
                    DirectoryInfo di = new DirectoryInfo(Path.Combine(LocalStoragePath, Settings.DefaultStoreDataFolder));
                    if (di.Exists)
                    {
                        // The file name is the current local date in year_month_day form with
                        // "_data.csv" appended, so repeated calls on the same day give the same
                        // path.
                        string datestr = DateTime.Now.ToString("yyyy_MM_dd");
                        DeviceInterface.Logger.FolderPath = Path.Combine(di.FullName, datestr + "_data.csv");
                        OpenStoreDataFolderCommand.RaiseCanExecuteChanged();
                    }
                }
                catch (Exception ex)
                {
                    // Failures here are only logged, with no user notification.
                    TelviTia.Shepherd.Logging.Log.Exception(ex);
                }
            }
        }

        private void ExecuteOpenStoreDataFolderCommand()
        {
            if (DeviceInterface != null && DeviceInterface.Logger != null)
            {
                try
                {
                    string path = DeviceInterface.Logger.FolderPath;
                    if (path != null && !string.IsNullOrWhiteSpace(path))
                    {
                        FileInfo fi = new FileInfo(path);
                        // FolderPath holds a file path, so its DirectoryName is what the shell
                        // opens, and the file itself need not exist.
                        System.Diagnostics.Process.Start(fi.DirectoryName);
                    }
                }
                catch (Exception ex)
                {
                    TelviTia.Shepherd.Logging.Log.Exception(ex);
                }
            }
        }

        #endregion
    }
}
