// Stand-in for the maker's common WPF library (TelneVia.Common): the services that view models use.
using System;
using System.Diagnostics;
using System.Windows;

namespace TelneVia.Common.Services.Interfaces
{
    public interface INotificationService
    {
        void Error(string message, string caption);
        void Exception(Exception exception);
    }

    public interface IDialogService
    {
        /// <summary>
        /// True when the user answers with confirmResult.
        /// </summary>
        bool Confirm(string message, string caption, MessageBoxButton buttons, MessageBoxImage image,
            MessageBoxResult confirmResult, MessageBoxResult defaultResult);

        /// <summary>
        /// The chosen path, or an empty string when cancelled.
        /// </summary>
        string OpenFile(string title, string filter, int filterIndex, string initialDirectory);

        string SaveFileAs(string title, string filter, string defaultExtension, string initialDirectory,
            string fileName, bool overwritePrompt);
    }

    public interface IAssemblyInfoService
    {
        string GetEntryAssemblyTitle();
        FileVersionInfo GetEntryAssemblyFileVersionInfo();

        /// <summary>
        /// A folder per user for this program, created when missing.
        /// </summary>
        string GetLocalStoragePath();
    }
}
