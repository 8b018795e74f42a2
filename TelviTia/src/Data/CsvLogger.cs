using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TelviTia.Shepherd.Logging;

namespace TelviTia.Data
{
    /// <summary>
    /// Writes rows to a CSV file. Start opens the file at FolderPath (despite its name, the path of
    /// the file) and writes the header when the file is new; LogRow formats one Row(); the rows are
    /// appended to the file every flushTime ms and at Stop. Nothing is written while FolderPath is
    /// empty.
    /// </summary>
    public abstract class CsvLogger
    {
        private readonly int flushTime;
        private readonly string delimiter;
        private readonly string textQualifier;
        private readonly object sync = new object();
        private readonly StringBuilder pending = new StringBuilder();
        private Timer flushTimer;
        private string file;

        protected string uuid;
        protected string newline;

        public string Name { get; set; }

        public string FolderPath { get; set; } = "";

        public CultureInfo Locale { get; set; } = CultureInfo.InvariantCulture;

        protected CsvLogger(int flushTime, string delimiter, string textQualifier, string newline)
        {
            this.flushTime = flushTime;
            this.delimiter = delimiter;
            this.textQualifier = textQualifier;
            this.newline = newline;
            uuid = GenUuid();
        }

        protected virtual string GenUuid()
        {
            return Guid.NewGuid().ToString();
        }

        protected abstract string GenHead();

        public abstract string[] Row();

        /// <summary>
        /// Appends the values as one line, each value in the text qualifier.
        /// </summary>
        protected void Format(string[] values, StringBuilder content)
        {
            content.Append(string.Join(delimiter, values.Select(v => textQualifier + v + textQualifier)));
            content.Append(newline);
        }

        public void Start()
        {
            lock (sync)
            {
                if (file != null || string.IsNullOrWhiteSpace(FolderPath))
                    return;

                file = FolderPath;
                if (!File.Exists(file))
                    File.WriteAllText(file, GenHead());
                flushTimer = new Timer(_ => Flush(), null, flushTime, flushTime);
            }
        }

        public void LogRow()
        {
            string[] row = Row();
            lock (sync)
            {
                if (file != null)
                    Format(row, pending);
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                if (file == null)
                    return;

                flushTimer.Dispose();
                Flush();
                file = null;
            }
        }

        private void Flush()
        {
            lock (sync)
            {
                if (file == null || pending.Length == 0)
                    return;

                try
                {
                    File.AppendAllText(file, pending.ToString());
                    pending.Clear();
                }
                catch (IOException ex)
                {
                    // The file may be open elsewhere; the rows stay pending for the next flush.
                    Log.Exception(ex);
                }
            }
        }
    }
}
