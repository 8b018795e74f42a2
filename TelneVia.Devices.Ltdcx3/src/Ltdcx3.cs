/*
 * Drives one chip by sending an opcode byte, optionally followed by register bytes, and reading a
 * fixed number of reply bytes. Register, status, FIFO and result values are held in properties
 * that change only when the program writes them or reads them back. The .cfg text is both parsed
 * and produced here, so FormatConfig output can be fed back through ApplyConfig, LoadConfig or
 * LoadDefaultConfig. Without a connection every transfer returns zeros, and the register
 * properties keep whatever was last written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TelviTia.Data;
using TelneVia.Devices.Ltdcx3.Measurement;
using TelneVia.Usb;
using TelneVia.Usb.PicoProg;

namespace TelneVia.Devices.Ltdcx3
{
    /// <summary>
    /// Driver of one LTDC-X3 chip on a PicoProg programmer. The register properties mirror the chip
    /// as last written or read. A dummy device has no board: its commands reach nothing and its
    /// reads return zeros.
    /// </summary>
    public class Ltdcx3 : BindableBase
    {
        #region Chip protocol

        /// <summary>
        /// Register sizes are in bytes; ResultCount counts result values, each read as 4 bytes.
        /// </summary>
        public const int ConfigSize = 20, AnalogSize = 8, TestSize = 4, ResultCount = 32;

        /// <summary>
        /// Commands 0x01 to 0x09 are sent without data and expect no reply. The write opcodes are
        /// followed by the register bytes, and the read opcodes get the reply length at each call.
        /// </summary>
        private enum Opcode : byte
        {
            PowerOnReset = 0x01, SystemReset = 0x02, InitReset = 0x03, ReInit = 0x04, AverageReset = 0x05,
            Stop = 0x06, Start = 0x07, TdcCalDly1Stm = 0x08, TdcCalDly2Tri = 0x09,
            WriteConfig = 0x10, WriteAnalog = 0x11, WriteTest = 0x12,
            ReadConfig = 0x20, ReadAnalog = 0x21, ReadTest = 0x22, ReadStatus = 0x23, ReadFifoRaw = 0x24,
            ReadResults = 0x25, ReadChipId = 0x26,
        }

        /// <summary>
        /// The configuration of each chip type, in the .cfg format.
        /// </summary>
        private static readonly Dictionary<ChipType, string> DefaultConfigs = new()
        {
            [ChipType.LtdcX3A] = "Config=20 01 00 10 00 00 40 00 00 00 00 00 00 00 00 00 00 00 00 00\nAnalog=80 40 00 00 00 00 00 00\nTest=00 00 00 00\n",
            [ChipType.LtdcX3B] = "Config=28 01 00 10 00 00 80 00 00 00 00 00 00 00 00 00 00 00 00 00\nAnalog=90 48 00 00 00 00 00 00\nTest=00 00 00 00\n",
        };

        #endregion

        #region Members

        /// <summary>
        /// Null marks a dummy device; both Transfer and IsDummy test it.
        /// </summary>
        private readonly PicoProgConnection connection;
        private List<byte> configRegister;
        private List<byte> analogRegister;
        private List<byte> testRegister;
        private ushort statusRegister;
        private uint fifoRawValue;

        #endregion

        #region Properties

        /// <summary>
        /// Its factory uses the connecting constructor, so each device it builds reads its chip id,
        /// registers and status while being built.
        /// </summary>
        public static DeviceManager<Ltdcx3> SharedDeviceManager { get; } = new DeviceManager<Ltdcx3>(connection => new Ltdcx3(connection));

        public bool IsDummy => connection == null;
        public string Serial => connection?.Info.SerialNumber ?? "Dummy";
        public PicoProgInfo PicoProgInfo => connection?.Info;
        public ChipType ChipType { get; }

        public List<byte> ConfigRegister { get => configRegister; private set => SetProperty(ref configRegister, value); }
        public List<byte> AnalogRegister { get => analogRegister; private set => SetProperty(ref analogRegister, value); }
        public List<byte> TestRegister { get => testRegister; private set => SetProperty(ref testRegister, value); }
        public ushort StatusRegister { get => statusRegister; private set => SetProperty(ref statusRegister, value); }
        public uint FifoRawValue { get => fifoRawValue; private set => SetProperty(ref fifoRawValue, value); }

        public ResultRegister ResultRegister { get; } = new ResultRegister();
        public ContinuousReadPackage ContinuousReadPackage { get; private set; } = new ContinuousReadPackage(new double[ResultCount]);

        /// <summary>
        /// Null on a dummy device.
        /// </summary>
        public MeasurementLogger Logger { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// Without a connection the device is a dummy holding the default configuration.
        /// </summary>
        public Ltdcx3(PicoProgConnection connection = null)
        {
            this.connection = connection;
            if (connection == null)
            {
                // A dummy has no chip to ask, so it takes LtdcX3A and that type's default
                // registers. ReloadRamRegisters returns early on a dummy, so the written defaults
                // stay in the properties.
                ChipType = ChipType.LtdcX3A;
                LoadDefaultConfig(ChipType);
                return;
            }

            // The first reply byte is cast to ChipType without a check, so an id outside the enum
            // gives an unnamed value.
            ChipType = (ChipType)Transfer(Opcode.ReadChipId, 1)[0];
            Logger = new MeasurementLogger(this);
            ReloadRamRegisters();
            ReloadStatusRegisters();
        }

        #endregion

        #region Configuration

        /// <summary>
        /// Writes the registers to the chip, then reads them back.
        /// </summary>
        public void WriteRegisters(IEnumerable<byte> config, IEnumerable<byte> analog, IEnumerable<byte> test)
        {
            // The properties are set before the transfers, each to a new list made by ToList, so
            // the caller's lists are not kept. On a dummy these values remain, since the read-back
            // does nothing there.
            ConfigRegister = config.ToList();
            AnalogRegister = analog.ToList();
            TestRegister = test.ToList();
            Transfer(Opcode.WriteConfig, 0, ConfigRegister);
            Transfer(Opcode.WriteAnalog, 0, AnalogRegister);
            Transfer(Opcode.WriteTest, 0, TestRegister);
            // Read back so the properties show what the chip holds, not what was sent.
            ReloadRamRegisters();
        }

        /// <summary>
        /// Sends the held registers again; passing the properties themselves works because
        /// WriteRegisters copies them with ToList before assigning.
        /// </summary>
        public void WriteConfig() => WriteRegisters(ConfigRegister, AnalogRegister, TestRegister);

        public void ReloadRamRegisters()
        {
            if (IsDummy)
                return;
            // Each register has its own read opcode and size: 20, 8 and 4 bytes.
            ConfigRegister = Transfer(Opcode.ReadConfig, ConfigSize).ToList();
            AnalogRegister = Transfer(Opcode.ReadAnalog, AnalogSize).ToList();
            TestRegister = Transfer(Opcode.ReadTest, TestSize).ToList();
        }

        /// <summary>
        /// Parses the built-in text for the type and writes it as a file would be written. A chip
        /// type with no entry makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public void LoadDefaultConfig(ChipType chipType) => ApplyConfig(ReadKeyValues(DefaultConfigs[chipType]));

        /// <summary>
        /// Loads a .cfg file onto the chip.
        /// </summary>
        public void LoadConfig(string path) => ApplyConfig(ReadKeyValues(File.ReadAllText(path)));

        /// <summary>
        /// A .cfg file is plain text, one register a line in hex: "Config=20 01 ...", "Analog=..."
        /// and "Test=...". Lines starting with '#' are comments.
        /// </summary>
        public void SaveConfigAsLegacyCfg(string path) => File.WriteAllText(path, FormatConfig());

        internal string FormatConfig()
        {
            // Produces the text ParseHex reads back; for example, Config bytes 0x20 and 0x01 give
            // "Config=20 01 ...".
            return "Config=" + ToHex(ConfigRegister) + "\nAnalog=" + ToHex(AnalogRegister) + "\nTest=" + ToHex(TestRegister) + "\n";
        }

        internal void ApplyConfig(IDictionary<string, string> values)
        {
            // All three keys must be present with exact sizes. Any FormatException is thrown
            // before anything is written, because the arguments are evaluated before
            // WriteRegisters runs.
            WriteRegisters(ParseHex(values, "Config", ConfigSize), ParseHex(values, "Analog", AnalogSize), ParseHex(values, "Test", TestSize));
        }

        /// <summary>
        /// Reads "key=value" lines, skipping blank lines and comments.
        /// </summary>
        internal static Dictionary<string, string> ReadKeyValues(string text)
        {
            var values = new Dictionary<string, string>();
            // Splitting on '\n' and then trimming also removes the '\r' of CRLF line ends.
            foreach (string line in text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                int separator = line.IndexOf('=');
                // A line without '=' or starting with '=' is skipped, and a repeated key keeps its
                // last value. Example: " Test = 00 00 00 00" gives the key "Test" and the value
                // "00 00 00 00".
                if (separator > 0)
                    values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
            return values;
        }

        /// <summary>
        /// BitConverter.ToString gives "20-01-0A" in upper case; replacing the dashes yields "20 01
        /// 0A".
        /// </summary>
        private static string ToHex(IEnumerable<byte> bytes) => BitConverter.ToString(bytes.ToArray()).Replace("-", " ");

        private static byte[] ParseHex(IDictionary<string, string> values, string key, int size)
        {
            if (!values.TryGetValue(key, out string hex))
                throw new FormatException("The configuration has no " + key + " register.");

            // Tokens are split on spaces only. A token that is not hex throws FormatException, and
            // one above FF throws OverflowException.
            byte[] bytes = hex.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(b => byte.Parse(b, NumberStyles.HexNumber)).ToArray();
            // Example: an Analog line with 7 bytes against AnalogSize 8 throws here.
            if (bytes.Length != size)
                throw new FormatException("The " + key + " register needs " + size + " bytes, not " + bytes.Length + ".");
            return bytes;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each command reads the status register again afterwards, through Command.
        /// </summary>
        public void SystemReset() => Command(Opcode.SystemReset);
        public void AverageReset() => Command(Opcode.AverageReset);
        public void ReInit() => Command(Opcode.ReInit);
        public void Stop() => Command(Opcode.Stop);
        public void InitReset() => Command(Opcode.InitReset);
        public void TdcCalDly1Stm() => Command(Opcode.TdcCalDly1Stm);
        public void TdcCalDly2Tri() => Command(Opcode.TdcCalDly2Tri);
        public void PowerOnReset() => Command(Opcode.PowerOnReset);

        /// <summary>
        /// The 4 reply bytes are read big-endian by ReadUInt32.
        /// </summary>
        public void ReloadFifoRawValue() => FifoRawValue = ReadUInt32(Transfer(Opcode.ReadFifoRaw, 4), 0);

        public void ReloadStatusRegisters()
        {
            byte[] status = Transfer(Opcode.ReadStatus, 2);
            // Big-endian: bytes 0x12 and 0x34 give 0x1234. On a dummy both bytes are zero.
            StatusRegister = (ushort)(status[0] << 8 | status[1]);
        }

        /// <summary>
        /// Power-on reset, then the configuration as last held is written again and the chip is
        /// initialized.
        /// </summary>
        public void Reinitialize()
        {
            // Sent through Transfer rather than PowerOnReset, so no status read happens between
            // the reset and the rewrite; InitReset reads the status at the end.
            Transfer(Opcode.PowerOnReset, 0);
            WriteConfig();
            InitReset();
        }

        #endregion

        #region Measurement

        /// <summary>
        /// Starts the chip's measurement and the logger, which logs when its FolderPath names a file.
        /// </summary>
        public void StartMeasurement()
        {
            // Logger is null on a dummy, hence the null checks here and in StopMeasurement.
            Command(Opcode.Start);
            Logger?.Start();
        }

        public void StopMeasurement()
        {
            Stop();
            Logger?.Stop();
        }

        /// <summary>
        /// Reads the result register: updates ContinuousReadPackage and ResultRegister, then logs
        /// one row while logging.
        /// </summary>
        public void ReadResults()
        {
            // Reads 128 bytes for 32 values. Each value is big-endian: 00 00 03 E8 is 1000 ps,
            // stored as 1.0 ns.
            byte[] raw = Transfer(Opcode.ReadResults, ResultCount * 4);
            // The chip counts in picoseconds; the results are in nanoseconds.
            double[] values = Enumerable.Range(0, ResultCount).Select(i => ReadUInt32(raw, i * 4) / 1000d).ToArray();

            // The package and ResultRegister share this array. A new array is made on every read,
            // so older packages keep their values.
            ContinuousReadPackage = new ContinuousReadPackage(values);
            ResultRegister.Update(values);
            // Logged last, once both hold the new values.
            Logger?.LogRow();
        }

        #endregion

        #region Private

        private void Command(Opcode opcode)
        {
            // Commands expect no reply bytes.
            Transfer(opcode, 0);
            ReloadStatusRegisters();
        }

        private byte[] Transfer(Opcode opcode, int rxLength, IEnumerable<byte> data = null)
        {
            // A dummy gets zeros of the requested length, so callers can index the reply the same
            // way.
            if (connection == null)
                return new byte[rxLength];

            // On the wire: the opcode byte, then the data bytes if any.
            var tx = new List<byte> { (byte)opcode };
            if (data != null)
                tx.AddRange(data);
            return connection.Transfer(tx.ToArray(), rxLength);
        }

        private static uint ReadUInt32(byte[] bytes, int offset)
        {
            // Big-endian. A first byte of 0x80 or more makes the shifted int negative, and the
            // uint cast keeps its bits.
            return (uint)(bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3]);
        }

        #endregion
    }
}
