/*
 * Runs the dashboard's services against a simulated board. DeviceService builds the device
 * interface and the data cache buffers and runs measurements. FileSystemService keeps a saved list
 * of recent files, and SessionService writes sessions that DeviceSession reads back. A
 * notification extension turns USB errors into localized messages. Measurement checks poll with
 * WaitFor because measurement events are expected after StartMeasurement has returned, and the
 * board test puts the removed board back before it finishes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using TelviTia.Shepherd.Config;
using TelneVia.Common.Localization;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Devices.Ltdcx3;
using TelneVia.LtdcX3Dashboard.Extensions.NotificationServiceExtensions;
using TelneVia.LtdcX3Dashboard.Localization;
using TelneVia.LtdcX3Dashboard.Models;
using TelneVia.LtdcX3Dashboard.Services;
using TelneVia.Usb;
using TelneVia.Usb.PicoProg;
using Xunit;

namespace Tests
{
    public class DashboardServiceTests
    {
        /// <summary>
        /// Polls up to 500 times at 10 ms, about five seconds in all, then asserts once more. A
        /// condition met during the last sleep still passes, and one never met fails the test.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 500 && !condition(); i++)
                Thread.Sleep(10);
            Assert.True(condition());
        }

        [Fact]
        public void MeasurementThroughDeviceServiceFillsTheDataCache()
        {
            var dataCache = new DataCacheService();
            var service = new DeviceService(dataCache);
            // The measurement counters use Interlocked because WaitFor reads them while
            // measurement events may be raised off the test thread. DeviceChanged is expected
            // during Initialize itself.
            int deviceChanges = 0, stateChanges = 0, updates = 0;
            service.DeviceChanged += (s, e) => deviceChanges++;
            service.MeasurementStateChanged += (s, e) => Interlocked.Increment(ref stateChanges);
            service.MeasurementDataUpdated += (s, e) => Interlocked.Increment(ref updates);

            service.Initialize();
            Ltdcx3 device = service.GetDeviceInterface();
            Assert.Equal(1, deviceChanges);
            Assert.Equal(device.PicoProgInfo, service.GetPicoProgInfo());
            // There are sixteen buffers of each kind, ordered channel 1 TOF1 to TOF8, then channel
            // 2. Index 0 holds CH1_TOF1, hits index 7 holds CH1_TOF8 and pulse-width index 15
            // holds CH2_PW8, as the later asserts check.
            Assert.Equal(16, dataCache.GetHitsDataCacheBuffers().Count);
            Assert.Equal(16, dataCache.GetPulseWidthDataCacheBuffers().Count);

            // Manual mode takes a single read and ends by itself. That gives two state events,
            // measuring and back, plus one update and one sample per buffer.
            service.StartMeasurement(MeasurementTimerMode.Manual);
            WaitFor(() => stateChanges == 2);
            Assert.False(service.GetIsMeasuring());
            Assert.Equal(1, updates);
            Assert.Equal(1, dataCache.GetHitsDataCacheBuffers()[0].End);
            Assert.Equal(device.ResultRegister.CH1_TOF1, dataCache.GetHitsDataCacheBuffers()[0].Data[0]);
            Assert.Equal(device.ResultRegister.CH2_PW8, dataCache.GetPulseWidthDataCacheBuffers()[15].Data[0]);

            // The internal timer keeps reading until StopMeasurement is called, and the test waits
            // for at least five updates.
            service.StartMeasurement(MeasurementTimerMode.InternalHighPerformance);
            Assert.True(service.GetIsMeasuring());
            WaitFor(() => updates >= 5);
            service.StopMeasurement();
            // Both new state events are expected by the time StopMeasurement returns, without
            // waiting.
            Assert.Equal(4, stateChanges);
            Assert.False(service.GetIsMeasuring());
            // No update may arrive in the 50 ms after stopping. Since updates also counts the
            // manual read, End equal to reads shows the second start appended after the first
            // sample instead of clearing it, with the newest sample at reads - 1.
            int reads = updates;
            Thread.Sleep(50);
            Assert.Equal(reads, updates);
            Assert.Equal(reads, dataCache.GetHitsDataCacheBuffers()[7].End);
            Assert.Equal(device.ResultRegister.CH1_TOF8, dataCache.GetHitsDataCacheBuffers()[7].Data[reads - 1]);
        }

        [Fact]
        public void DummyDeviceIsListedOnlyWithoutBoardAndWhenAllowed()
        {
            var service = new DeviceService(new DataCacheService());
            // Emptying the attached-board list makes Initialize find no board. The finally puts
            // the board back so later scans still find it even when an assert fails.
            SimulatedBoard board = SimulatedBoard.Attached[0];
            SimulatedBoard.Attached.Clear();
            try
            {
                // With no board and dummies refused there is no device interface. Once dummies are
                // allowed, a dummy device without a logger takes its place.
                Settings.AllowDummyDevice = false;
                service.Initialize();
                Assert.Null(service.GetDeviceInterface());

                Settings.AllowDummyDevice = true;
                service.Initialize();
                Assert.True(service.GetDeviceInterface().IsDummy);
                Assert.Null(service.GetDeviceInterface().Logger);
            }
            finally
            {
                SimulatedBoard.Attached.Add(board);
            }
            // With the board back, the real device is chosen even though AllowDummyDevice is still
            // true.
            service.Initialize();
            Assert.False(service.GetDeviceInterface().IsDummy);
        }

        [Fact]
        public void DeviceCommandsReachTheDevice()
        {
            var service = new DeviceService(new DataCacheService());
            service.Initialize();
            Ltdcx3 device = service.GetDeviceInterface();

            // The B chip default puts 0x28 in the first configuration byte and the parameterless
            // call puts 0x20, so the second load must overwrite the first.
            service.LoadDefaultConfig(ChipType.LtdcX3B);
            Assert.Equal(0x28, device.ConfigRegister[0]);
            service.LoadDefaultConfig();
            Assert.Equal(0x20, device.ConfigRegister[0]);
            // The expected status values match those the device tests see after the matching
            // device calls, so each service method has to reach the device.
            service.ResetDeviceSystem();
            service.InitReset();
            service.TdcCalDly1Stm();
            service.TdcCalDly2Tri();
            Assert.Equal(0x0E, device.StatusRegister);
            service.ReInit();
            service.AverageReset();
            Assert.Equal(0x12, device.StatusRegister);
            service.PowerOnReset();
            Assert.Equal(0, device.StatusRegister);
            service.ReInitialize();
            Assert.Equal(0x02, device.StatusRegister);
        }

        [Fact]
        public void RecentConfigurationsAreOrderedBoundedAndSaved()
        {
            // A new folder under the temp path gives an empty list to start with.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            var service = new FileSystemService();
            // The returned list is live: later adds show up in it, and asking again returns the
            // same instance.
            var recent = service.GetRecentConfigurationFiles(folder);
            Assert.Empty(recent);

            service.AddRecentConfigurationFile("a.cfg", 2);
            service.AddRecentConfigurationFile("b.cfg", 2);
            // Re-adding a.cfg moves it to the front without a duplicate. With a limit of two,
            // adding c.cfg then drops b.cfg, the oldest entry.
            service.AddRecentConfigurationFile("a.cfg", 2);
            Assert.Equal(new[] { "a.cfg", "b.cfg" }, recent);
            service.AddRecentConfigurationFile("c.cfg", 2);
            Assert.Equal(new[] { "c.cfg", "a.cfg" }, recent);
            Assert.Same(recent, service.GetRecentConfigurationFiles(folder));
            // A new service reading the same folder sees the saved order, and clearing is saved as
            // well.
            Assert.Equal(new[] { "c.cfg", "a.cfg" }, new FileSystemService().GetRecentConfigurationFiles(folder));

            service.ClearRecentConfigurationFiles();
            Assert.Empty(new FileSystemService().GetRecentConfigurationFiles(folder));
        }

        [Fact]
        public void SavedSessionIsReadBackByDeviceSession()
        {
            string path = Path.GetTempFileName();
            Ltdcx3 device = DeviceTests.ScanFirstDevice();
            device.LoadDefaultConfig(ChipType.LtdcX3B);
            var sessions = new SessionService(null, null);
            // Save reports success as a bool and returns false for a null device.
            Assert.True(sessions.Save(device, path));
            Assert.False(sessions.Save(null, path));

            // Loading the A default first means the 0x28 can only come from the session file.
            device.LoadDefaultConfig(ChipType.LtdcX3A);
            Assert.True(new DeviceSession(device, path).Load());
            Assert.Equal(0x28, device.ConfigRegister[0]);
        }

        /// <summary>
        /// Keeps the last Error message and caption for the asserts; Exception calls are ignored.
        /// </summary>
        private class Notifications : INotificationService
        {
            public string Message, Caption;
            public void Error(string message, string caption) { Message = message; Caption = caption; }
            public void Exception(Exception exception) { }
        }

        [Fact]
        public void UsbExceptionMessageIsLocalizedWithTheExceptionText()
        {
            // The extension looks its text up through LocalizationProvider, so the resource
            // manager is set before the key for the error code is read.
            LocalizationProvider.ResourceManager = Strings.ResourceManager;
            string localized = Strings.ResourceManager.GetString("TelneViaUsbException.ErrorCode.DeviceTypeMismatch");
            var notifications = new Notifications();

            // With a message, the expected text is the localized string, a blank line, then the
            // exception message, under the caption Error.
            notifications.UsbException(new TelneViaUsbException(TelneViaUsbException.ErrorCode.DeviceTypeMismatch, "chip B"));
            Assert.Equal(localized + Environment.NewLine + Environment.NewLine + "chip B", notifications.Message);
            Assert.Equal("Error", notifications.Caption);

            // Without a message, the exception's text is the code's name and the expected text is
            // the localized string alone. The caption passed in replaces Error.
            notifications.UsbException(new TelneViaUsbException(TelneViaUsbException.ErrorCode.DeviceTypeMismatch), "Load");
            Assert.Equal(localized, notifications.Message);
            Assert.Equal("Load", notifications.Caption);
        }
    }
}
