/*
 * Tests the shared library parts: SettingsManager merging key/value files, the settings
 * converters, Log writing to a dated file and to listeners, SeriesBuffer recording a property
 * while started, and DelayedMutex. The assembly attribute below turns off parallel runs for every
 * test class. The settings, the log, the simulated boards and the device manager are static and
 * shared between tests.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using TelviTia.Data;
using TelviTia.Scheduling.TimeScheduler;
using TelviTia.Shepherd.Config;
using TelviTia.Shepherd.Logging;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class TelviTiaTests
    {
        private static string TempFile(string content)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void SettingsFilesAreParsedMergedAndReRead()
        {
            // This file covers the parsing rules. Comment and blank lines are skipped, keys are
            // trimmed and lowercased, and values are trimmed. A line without '=' or with an empty
            // key is dropped. In url = a = b the key ends at the first '=' and the value keeps the
            // rest, becoming a=b with the spaces gone.
            string first = TempFile("# comment\n\n  Alpha_Key = one \nno separator here\n = empty key\nurl = a = b\n");
            string second = TempFile("alpha_key=two\n");

            Assert.True(SettingsManager.AddSettingsFile(first));
            Assert.Equal("one", SettingsManager._map["alpha_key"]);
            Assert.Equal("a=b", SettingsManager._map["url"]);
            Assert.DoesNotContain("no separator here", SettingsManager._map.Keys);
            Assert.DoesNotContain("", SettingsManager._map.Keys);

            // A later file overrides the same key regardless of case. ReRead reloads the added
            // files in their order and picks up the edit to the second one.
            Assert.True(SettingsManager.AddSettingsFile(second));
            Assert.Equal("two", SettingsManager._map["alpha_key"]);

            File.WriteAllText(second, "alpha_key=three\n");
            SettingsManager.ReRead();
            Assert.Equal("three", SettingsManager._map["alpha_key"]);

            // Within one file the later line wins, so ALPHA_KEY=five replaces alpha_key=four. A
            // missing file is reported with false.
            Assert.True(SettingsManager.AddSettingsFile(TempFile("alpha_key=four\nALPHA_KEY=five\n")));
            Assert.Equal("five", SettingsManager._map["alpha_key"]);

            Assert.False(SettingsManager.AddSettingsFile(first + ".missing"));
        }

        /// <summary>
        /// Calls the Convert overload for T. Mono cannot bind a plain call, since resolving any
        /// overload loads the Thickness one, so the overload is picked by reflection.
        /// </summary>
        private static T Convert<T>(string input)
        {
            var converter = new SettingsConverter<T>(input);
            foreach (MethodInfo method in typeof(SettingsConverterExtensions).GetMethods(BindingFlags.Static | BindingFlags.Public))
            {
                Type parameter;
                // Reading the parameter type can throw FileNotFoundException when its assembly
                // cannot be loaded, and such overloads are skipped.
                try { parameter = method.GetParameters()[0].ParameterType; }
                catch (FileNotFoundException) { continue; }
                // Only the overload taking exactly SettingsConverter<T> is invoked, and it leaves
                // its result in output.
                if (parameter == typeof(SettingsConverter<T>))
                    method.Invoke(null, new object[] { converter });
            }
            return converter.output;
        }

        [Fact]
        public void ConvertersParseInvariantAndFallBack()
        {
            // Fallbacks differ by type: a negative uint gives 0, while int and float give -1.
            // Doubles parse with invariant culture, so 1,000.5 is 1000.5. Bool accepts TRUE and 1
            // but not yes.
            Assert.Equal(42u, Convert<uint>("42"));
            Assert.Equal(0u, Convert<uint>("-1"));
            Assert.Equal(-1, Convert<int>("x"));
            Assert.Equal(1000.5, Convert<double>("1,000.5"));
            Assert.Equal(-1f, Convert<float>("bad"));
            Assert.Equal("text", Convert<string>("text"));
            Assert.True(Convert<bool>("TRUE"));
            Assert.True(Convert<bool>("1"));
            Assert.False(Convert<bool>("yes"));
        }

        [Fact]
        public void LogWritesToFileAndListeners()
        {
            // The base path is unique. The log file name adds _year_month_day.txt, with month and
            // day written without leading zeros.
            string basePath = Path.Combine(Path.GetTempPath(), "log_" + Guid.NewGuid());
            LogEventArgs received = null;
            LogEventHandler handler = (s, e) => received = e;
            Log.LogMessage += handler;
            Log.LogToFile = true;
            Log.LogFilePath = basePath;
            try
            {
                Log.Warning("disk nearly full");
            }
            finally
            {
                // File logging is turned off and the handler removed, so later tests neither write
                // this file nor reach the listener.
                Log.LogToFile = false;
                Log.LogMessage -= handler;
            }

            DateTime now = DateTime.Now;
            string text = File.ReadAllText(basePath + "_" + now.Year + "_" + now.Month + "_" + now.Day + ".txt");
            // The file line starts with [Warning] and ends with a colon and the message. The
            // listener gets the message, the level and a Unix millisecond timestamp from the last
            // minute.
            Assert.StartsWith("[Warning] ", text);
            Assert.EndsWith(": disk nearly full" + Environment.NewLine, text);
            Assert.Equal("disk nearly full", received.Message);
            Assert.Equal(LogLevel.Warning, received.Type);
            Assert.InRange(received.Timestamp, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 60000, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        }

        /// <summary>
        /// Value raises a change through SetProperty. RaiseAll raises with an empty name, meaning
        /// all properties, and RaiseOther names an unrelated property.
        /// </summary>
        private class Register : BindableBase
        {
            private double value;
            public double Value { get => value; set => SetProperty(ref this.value, value); }
            public int Other { get; set; }
            public void RaiseAll() => OnPropertyChanged("");
            public void RaiseOther() => OnPropertyChanged(nameof(Other));
        }

        [Fact]
        public void SeriesBufferCapturesWhileStarted()
        {
            var register = new Register();
            // The buffer has capacity 4 and records Value each time it is reported changed.
            var buffer = new SeriesBuffer<double>("series", register, nameof(Register.Value), 4);
            Assert.Equal("series", buffer.ToString());

            // Value 1 is set before Start and not recorded. After Start, 2 is recorded, the Other
            // change is ignored and the all-properties change records 2 again.
            register.Value = 1;
            buffer.Start();
            register.Value = 2;
            register.RaiseOther();
            register.RaiseAll();
            Assert.Equal(new double[] { 2, 2, 0, 0 }, buffer.Data);

            // Changes made while paused are lost. A second Start appends at index 2 instead of
            // restarting, so End is 3.
            buffer.Pause();
            register.Value = 3;
            buffer.Start();
            register.Value = 4;
            Assert.Equal(3, buffer.End);

            // Setting End moves the write position: 5 overwrites index 1 and End becomes 2.
            buffer.End = 1;
            register.Value = 5;
            Assert.Equal(new double[] { 2, 5, 4, 0 }, buffer.Data);

            // 6 and 7 fill indexes 2 and 3. 8 finds the buffer full and is dropped, with no
            // wrap-around.
            register.Value = 6;
            register.Value = 7;
            register.Value = 8;
            Assert.Equal(new double[] { 2, 5, 6, 7 }, buffer.Data);
            Assert.Equal(4, buffer.End);

            // After Stop nothing is recorded, so End stays at 0.
            buffer.End = 0;
            buffer.Stop();
            register.Value = 9;
            Assert.Equal(0, buffer.End);
        }

        [Fact]
        public void DelayedMutexRefusesOverlapsAndEarlyPasses()
        {
            // Begin fails while the mutex is held, and also right after End until the delay has
            // passed. The 300 ms sleep is longer than the 0.2 given to the constructor.
            var mutex = new DelayedMutex(0.2);
            Assert.True(mutex.Begin());
            Assert.False(mutex.Begin());
            mutex.End();
            Assert.False(mutex.Begin());
            Thread.Sleep(300);
            Assert.True(mutex.Begin());
        }
    }
}
