/*
 * Drives the simulated chip through the shared device manager. The tests cover chip commands and
 * the status and configuration they leave behind, the legacy .cfg file, and the session file with
 * its chip-type check. They also cover a measurement that fills the result register, the
 * continuous read package and a CSV log. Each test takes the first device from a new scan and sets
 * up the registers it checks itself.
 */
using System;
using System.IO;
using System.Linq;
using TelneVia.Devices.Ltdcx3;
using TelneVia.Usb;
using Xunit;

namespace Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// Rescans on every call; First throws InvalidOperationException if the scan yields no
        /// device.
        /// </summary>
        internal static Ltdcx3 ScanFirstDevice()
        {
            Ltdcx3.SharedDeviceManager.Scan();
            return Ltdcx3.SharedDeviceManager.Devices.First();
        }

        /// <summary>
        /// Holds bytes 1, 2, 3 and so on, so a byte that is moved, dropped or zeroed shows up. Its
        /// first byte, 1, appears as Config=01 in a session file.
        /// </summary>
        private static readonly byte[] Config = Enumerable.Range(1, Ltdcx3.ConfigSize).Select(i => (byte)i).ToArray();

        [Fact]
        public void ChipCommandsChangeWhatTheDeviceReadsBack()
        {
            Ltdcx3 device = ScanFirstDevice();
            Assert.False(device.IsDummy);
            Assert.Equal(ChipType.LtdcX3A, device.ChipType);

            // Expected status after each command: SystemReset gives 0, the three init and
            // calibration commands together give 0x0E, ReInit gives 0x02 and AverageReset gives
            // 0x12. Stop leaves the status unchanged.
            device.SystemReset();
            Assert.Equal(0, device.StatusRegister);
            device.InitReset();
            device.TdcCalDly1Stm();
            device.TdcCalDly2Tri();
            Assert.Equal(0x0E, device.StatusRegister);
            device.ReInit();
            Assert.Equal(0x02, device.StatusRegister);
            device.AverageReset();
            Assert.Equal(0x12, device.StatusRegister);
            device.Stop();
            Assert.Equal(0x12, device.StatusRegister);

            device.WriteRegisters(Config, new byte[Ltdcx3.AnalogSize], new byte[] { 1, 2, 3, 4 });
            // PowerOnReset clears the status, but the config read back still equals what was
            // written. Only ReloadRamRegisters brings back the all-zero config.
            device.PowerOnReset();
            Assert.Equal(0, device.StatusRegister);
            Assert.Equal(Config, device.ConfigRegister);
            device.ReloadRamRegisters();
            Assert.Equal(new byte[Ltdcx3.ConfigSize], device.ConfigRegister);

            // Reinitialize after loading the B default gives 0x28 in the first config byte and
            // status 0x02.
            device.LoadDefaultConfig(ChipType.LtdcX3B);
            device.Reinitialize();
            Assert.Equal(0x28, device.ConfigRegister[0]);
            Assert.Equal(0x02, device.StatusRegister);
        }

        [Fact]
        public void ConfigurationSavedAsCfgLoadsOntoAFreshDevice()
        {
            string path = Path.GetTempFileName();
            Ltdcx3 device = ScanFirstDevice();
            // The analog register takes any byte sequence. Filling it with 0xAB and giving the
            // test register its own values lets each register be checked separately after the
            // round trip.
            device.WriteRegisters(Config, Enumerable.Repeat((byte)0xAB, Ltdcx3.AnalogSize), new byte[] { 9, 8, 7, 6 });
            device.SaveConfigAsLegacyCfg(path);
            device.PowerOnReset();

            // The rescanned device starts with an all-zero config, so the later match can only
            // come from the file.
            Ltdcx3 fresh = ScanFirstDevice();
            Assert.Equal(new byte[Ltdcx3.ConfigSize], fresh.ConfigRegister);
            fresh.LoadConfig(path);
            Assert.Equal(Config, fresh.ConfigRegister);
            Assert.Equal(Enumerable.Repeat((byte)0xAB, Ltdcx3.AnalogSize), fresh.AnalogRegister);
            Assert.Equal(new byte[] { 9, 8, 7, 6 }, fresh.TestRegister);

            // A Config line with only two bytes and a file with no register lines are both
            // rejected with FormatException.
            File.WriteAllText(path, "Config=01 02\nAnalog=00\nTest=00\n");
            Assert.Throws<FormatException>(() => fresh.LoadConfig(path));
            File.WriteAllText(path, "# no registers\n");
            Assert.Throws<FormatException>(() => fresh.LoadConfig(path));
        }

        [Fact]
        public void SessionIsRestoredAndAnotherChipTypeNeedsASecondLoad()
        {
            string path = Path.GetTempFileName();
            Ltdcx3 device = ScanFirstDevice();
            device.WriteRegisters(Config, new byte[Ltdcx3.AnalogSize], new byte[Ltdcx3.TestSize]);
            new DeviceSession(device, path).Save();
            // PowerOnReset followed by ReloadRamRegisters zeroes the config read back, so the next
            // Load has to restore it.
            device.PowerOnReset();
            device.ReloadRamRegisters();

            Assert.True(new DeviceSession(device, path).Load());
            Assert.Equal(Config, device.ConfigRegister);

            // The edited file names the B chip and starts its config with FF instead of 01.
            File.WriteAllText(path, File.ReadAllText(path).Replace("LtdcX3A", "LtdcX3B").Replace("Config=01", "Config=FF"));
            var session = new DeviceSession(device, path);
            // The first Load on a session refuses the other chip type and leaves the config
            // untouched, with the first byte still 1. A second Load on the same session object
            // accepts it and writes FF.
            var ex = Assert.Throws<TelneViaUsbException>(() => session.Load());
            Assert.Equal(TelneViaUsbException.ErrorCode.DeviceTypeMismatch, ex.Code);
            Assert.Equal(1, device.ConfigRegister[0]);
            Assert.True(session.Load());
            Assert.Equal(0xFF, device.ConfigRegister[0]);

            // A file with only a Config line makes Load return false rather than throw.
            File.WriteAllText(path, "Config=01\n");
            Assert.False(new DeviceSession(device, path).Load());
        }

        [Fact]
        public void MeasurementFillsResultsAndLogsEachRead()
        {
            string csv = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            Ltdcx3 device = ScanFirstDevice();
            device.LoadDefaultConfig(ChipType.LtdcX3A);
            device.Logger.FolderPath = csv;

            // There are three reads while measuring and one after stopping. By the end, CH1_TOF1
            // must differ from its value after the first read.
            device.StartMeasurement();
            device.ReadResults();
            double first = device.ResultRegister.CH1_TOF1;
            device.ReadResults();
            device.ReadResults();
            device.StopMeasurement();
            device.ReadResults();

            Assert.NotEqual(first, device.ResultRegister.CH1_TOF1);
            foreach (var property in device.ContinuousReadPackage.GetType().GetProperties())
            {
                // TOF3_CH2 in the package is CH2_TOF3 in the register.
                string[] parts = property.Name.Split('_');
                // Splitting at the underscore swaps the two parts. The first part is rebuilt from
                // all but its last character plus that character, so TOF3 comes back as TOF3.
                string registerName = parts[1] + "_" + parts[0].Substring(0, parts[0].Length - 1) + parts[0].Last();
                double value = (double)property.GetValue(device.ContinuousReadPackage);
                // Every package value must be positive and equal to the register property with the
                // mapped name.
                Assert.True(value > 0, property.Name);
                Assert.Equal(value, device.ResultRegister.GetType().GetProperty(registerName).GetValue(device.ResultRegister));
            }

            // The log has seven lines: a date header, column names on the fourth line, then three
            // rows, one per read while measuring. The read after stopping adds no row.
            string[] lines = File.ReadAllLines(csv);
            Assert.StartsWith("# DATE=", lines[0]);
            Assert.StartsWith("Timestamp [Unix];Datetime [ISO8601]; TOF_1_CH_1; PW_1_CH_1; TOF_1_CH_2", lines[3]);
            Assert.Equal(7, lines.Length);
            string[] last = lines[6].Split(';');
            // There are 34 columns: Unix timestamp, ISO datetime, then TOF and pulse width for 8
            // hits on 2 channels. So column 2 is TOF1_CH1 and column 33 is PW8_CH2.
            Assert.Equal(34, last.Length);
            // Values are written with invariant formatting. The last row equals the package as it
            // stands after the read that followed StopMeasurement.
            Assert.Equal(device.ContinuousReadPackage.TOF1_CH1.ToString(System.Globalization.CultureInfo.InvariantCulture), last[2]);
            Assert.Equal(device.ContinuousReadPackage.PW8_CH2.ToString(System.Globalization.CultureInfo.InvariantCulture), last[33]);
        }
    }
}
