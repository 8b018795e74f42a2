// Stand-in for the maker's common WPF library (TelneVia.Common): the services on message boxes,
// the Windows file dialogs and the entry assembly.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;
using TelneVia.Common.Services.Interfaces;

namespace TelneVia.Common.Services
{
    public class NotificationService : INotificationService
    {
        public void Error(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void Exception(Exception exception)
        {
            Error(exception.Message, exception.GetType().Name);
        }
    }

    public class DialogService : IDialogService
    {
        public bool Confirm(string message, string caption, MessageBoxButton buttons, MessageBoxImage image,
            MessageBoxResult confirmResult, MessageBoxResult defaultResult)
        {
            return MessageBox.Show(message, caption, buttons, image, defaultResult) == confirmResult;
        }

        public string OpenFile(string title, string filter, int filterIndex, string initialDirectory)
        {
            var dialog = new OpenFileDialog { Title = title, Filter = filter, FilterIndex = filterIndex, InitialDirectory = initialDirectory };
            return dialog.ShowDialog() == true ? dialog.FileName : "";
        }

        public string SaveFileAs(string title, string filter, string defaultExtension, string initialDirectory,
            string fileName, bool overwritePrompt)
        {
            var dialog = new SaveFileDialog
            {
                Title = title, Filter = filter, DefaultExt = defaultExtension, InitialDirectory = initialDirectory,
                FileName = fileName, OverwritePrompt = overwritePrompt,
            };
            return dialog.ShowDialog() == true ? dialog.FileName : "";
        }
    }

    public class AssemblyInfoService : IAssemblyInfoService
    {
        public string GetEntryAssemblyTitle()
        {
            return Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
        }

        public FileVersionInfo GetEntryAssemblyFileVersionInfo()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
        }

        public string GetLocalStoragePath()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), GetEntryAssemblyTitle());
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
