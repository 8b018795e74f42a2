/*
 * Writes leveled log messages to a daily file, the console, and subscribers of the LogMessage
 * event. Each public level method funnels into log(), which builds a line from the level name and
 * local time, appends it to the file when LogToFile is set, prints it in color when LogToConsole
 * is set, and then raises LogMessage. The static flags and path are read on every call, so
 * changing them takes effect from the next message.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;


namespace TelviTia.Shepherd.Logging
{
    public class LogEventArgs : EventArgs
    {
        public string Message { get; set; }
        public LogLevel Type { get; set; }
        public long Timestamp { get; set; }
    }

    public delegate void LogEventHandler(object sender, LogEventArgs e);

    /// <summary>
    /// Based on RFC 5424, The Syslog Protocol
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Lower numbers are more severe; log() relies on this order to color every level below
        /// Warning red.
        /// </summary>
        Emergency = 0,
        Alert = 1,
        Critical = 2,
        Error = 3,
        Warning = 4,
        Notice = 5,
        Info = 6,
        Debug = 7
    }

    public abstract class Log
    {
        public static bool LogToConsole { get; set; } = true;

        public static bool LogToFile { get; set; } = false;

        /// <summary>
        /// Used as a prefix: the year, month and day are appended without padding, followed by
        /// .txt, so each local day gets its own file.
        /// </summary>
        public static string LogFilePath { get; set; } = "log";

        /// <summary>
        /// Serializes file appends between threads; console output and the event are not inside
        /// this lock.
        /// </summary>
        static object logLock = new object();

        /// <summary>
        /// Raised for every message whatever the output flags, with a null sender, the unformatted
        /// message and a UTC Unix timestamp in milliseconds.
        /// </summary>
        public static event LogEventHandler LogMessage;

        public static void Emergency(string message)
        {
            log(message, LogLevel.Emergency);
        }

        public static void Alert(string message)
        {
            log(message, LogLevel.Alert);
        }

        public static void Critical(string message)
        {
            log(message, LogLevel.Critical);
        }

        public static void Error(string message)
        {
            log(message, LogLevel.Error);
        }

        public static void Warning(string message)
        {
            log(message, LogLevel.Warning);
        }

        public static void Notice(string message)
        {
            log(message, LogLevel.Notice);
        }

        public static void Info(string message)
        {
            log(message, LogLevel.Info);
        }

        public static void Debug(string message)
        {
            log(message, LogLevel.Debug);
        }

        public static void Exception(Exception exception)
        {
            // Logged at Error level through ToString, so the type, the message and the stack trace
            // all appear.
            Error("Exception: " + exception.ToString());
        }


        private static void log(string message, LogLevel level)
        {
            string timeString = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
            string levelString = Enum.GetName(typeof(LogLevel), level);
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var timestamp = (long)(DateTime.UtcNow - epoch).TotalMilliseconds;
            string fullLog = "[" + levelString + "] " + timeString + ": " + message;

            if (LogToFile)
            {

                lock (logLock)
                {
                    StreamWriter sw = null;
                    try
                    {
                        // The file is opened in append mode and closed on each call; a failure is
                        // reported on the console and not rethrown, so a failed write does not
                        // stop console output or the event.
                        sw = new StreamWriter(LogFilePath + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day + ".txt", true);
                        sw.WriteLine(fullLog);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Exception while trying to save log to the logfile. " + ex.ToString());
                    }
                    finally
                    {
                        if (sw != null)
                        {
                            sw.Close();
                        }
                    }

                }
            }



            if (LogToConsole)
            {
                if (level < LogLevel.Warning)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                }
                if (level == LogLevel.Warning)
                {
                    Console.ForegroundColor = ConsoleColor.Yellow;
                }

                Console.WriteLine(fullLog);
                Console.ResetColor();
            }

            LogMessage?.Invoke(null, new LogEventArgs { Message = message, Type = level, Timestamp = timestamp });
        }



        private struct JsonLog
        {
            public string action;
            public System.Collections.Generic.Dictionary<string, object> data;
        }
    }
}
