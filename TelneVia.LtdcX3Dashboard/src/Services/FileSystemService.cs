/*
 * Lists the .cfg presets of the presets folder, sorted by path. Also keeps a most-recent-first
 * list of configuration paths in a text file, one path per line. GetRecentConfigurationFiles must
 * run before AddRecentConfigurationFile or ClearRecentConfigurationFiles, which use the list it
 * creates.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TelviTia.Common.Utilities;
using TelneVia.LtdcX3Dashboard.Services.Interfaces;

namespace TelneVia.LtdcX3Dashboard.Services
{
    /// <summary>
    /// Provides the preset configuration files and the list of recently used ones
    /// </summary>
    public class FileSystemService : IFileSystemService
    {
        private const string RecentConfigurationsFileName = "recent_configs.txt";

        private ObservableCollection<string> recentConfigurationFiles;

        /// <inheritdoc />
        public IList<string> GetPresetConfigurationFiles()
        {
            string folder = Utils.getAbsolutePathFromRelative("presets");
            // A missing folder gives an empty list.
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.cfg").OrderBy(f => f).ToList() : new List<string>();
        }

        /// <inheritdoc />
        public IList<string> GetRecentConfigurationFiles(string localStoragePath)
        {
            // Loaded once; later calls return the same collection, whatever path they pass.
            if (recentConfigurationFiles == null)
            {
                string file = Path.Combine(localStoragePath, RecentConfigurationsFileName);
                recentConfigurationFiles = new ObservableCollection<string>(
                    File.Exists(file) ? File.ReadAllLines(file).Where(l => l.Length > 0) : Enumerable.Empty<string>());
                // Every change is saved at once.
                recentConfigurationFiles.CollectionChanged += (s, e) => File.WriteAllLines(file, recentConfigurationFiles);
            }
            return recentConfigurationFiles;
        }

        /// <inheritdoc />
        public void AddRecentConfigurationFile(string path, uint maxCount)
        {
            // Remove then Insert moves an existing path to the front instead of duplicating it,
            // and each change rewrites the file. Example with maxCount 3: [a,b,c] plus d gives
            // [d,a,b,c], which is trimmed to [d,a,b].
            recentConfigurationFiles.Remove(path);
            recentConfigurationFiles.Insert(0, path);
            while (recentConfigurationFiles.Count > maxCount)
                recentConfigurationFiles.RemoveAt(recentConfigurationFiles.Count - 1);
        }

        /// <inheritdoc />
        public void ClearRecentConfigurationFiles()
        {
            recentConfigurationFiles.Clear();
        }
    }
}
