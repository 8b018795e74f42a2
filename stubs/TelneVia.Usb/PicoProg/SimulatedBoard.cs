// Stand-in for the hardware behind the maker's USB library: one board carrying one LTDC-X3 chip.
// It keeps the chip's RAM registers and status register, applies the opcodes that the driver sends
// and, while a measurement runs, computes new hit and pulse-width values on each result read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVia.Usb.PicoProg
{
    public class SimulatedBoard
    {
        public const int ConfigSize = 20, AnalogSize = 8, TestSize = 4, ResultCount = 32;

        // Status bits
        public const ushort Measuring = 0x01, InitDone = 0x02, CalDly1Done = 0x04, CalDly2Done = 0x08,
            AverageCleared = 0x10, ResultValid = 0x20;

        /// <summary>
        /// The boards on the bus. One board is attached from the start.
        /// </summary>
        public static List<SimulatedBoard> Attached { get; } = new List<SimulatedBoard> { new SimulatedBoard(1) };

        public PicoProgInfo Info { get; }

        private readonly byte chipId;
        private byte[] config = new byte[ConfigSize];
        private byte[] analog = new byte[AnalogSize];
        private byte[] test = new byte[TestSize];
        private ushort status;
        private readonly uint[] results = new uint[ResultCount];
        private uint sample;
        private uint fifoRaw;

        public SimulatedBoard(byte chipId)
        {
            this.chipId = chipId;
            Info = new PicoProgInfo { SerialNumber = "PP" + (4711 + chipId), FirmwareVersion = "1.2" };
        }

        internal byte[] Exchange(byte[] tx, int rxLength)
        {
            byte[] data = tx.Skip(1).ToArray();
            IEnumerable<byte> answer = Enumerable.Empty<byte>();

            switch (tx[0])
            {
                case 0x01: // power-on reset
                    config = new byte[ConfigSize];
                    analog = new byte[AnalogSize];
                    test = new byte[TestSize];
                    ClearResults();
                    status = 0;
                    break;
                case 0x02: // system reset
                    ClearResults();
                    status = 0;
                    break;
                case 0x03: // init reset
                    ClearResults();
                    status = (ushort)((status & ~ResultValid) | InitDone);
                    break;
                case 0x04: // re-init: calibrations are needed again
                    status = (ushort)((status & ~(CalDly1Done | CalDly2Done)) | InitDone);
                    break;
                case 0x05: status |= AverageCleared; break;
                case 0x06: status &= unchecked((ushort)~Measuring); break;
                case 0x07: status |= Measuring; break;
                case 0x08: status |= CalDly1Done; break;
                case 0x09: status |= CalDly2Done; break;
                case 0x10: config = Fit(data, ConfigSize); break;
                case 0x11: analog = Fit(data, AnalogSize); break;
                case 0x12: test = Fit(data, TestSize); break;
                case 0x20: answer = config; break;
                case 0x21: answer = analog; break;
                case 0x22: answer = test; break;
                case 0x23: answer = new[] { (byte)(status >> 8), (byte)status }; break;
                case 0x24: answer = BigEndian(fifoRaw); break;
                case 0x25:
                    if ((status & Measuring) != 0)
                        Measure();
                    answer = results.SelectMany(BigEndian);
                    break;
                case 0x26: answer = new[] { chipId }; break;
                default:
                    throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.CommunicationFailed, "Unknown opcode " + tx[0]);
            }

            return Fit(answer.ToArray(), rxLength);
        }

        /// <summary>
        /// Computes one new sample: 2 channels x 8 hits in picoseconds, then the pulse widths. The
        /// hit spacing follows config byte 0, and both series drift slowly from sample to sample.
        /// </summary>
        private void Measure()
        {
            sample++;
            double spacing = 1000 + 10 * config[0];
            for (int channel = 0; channel < 2; channel++)
            {
                for (int hit = 0; hit < 8; hit++)
                {
                    double phase = sample * 0.05 + channel + hit;
                    results[channel * 8 + hit] = (uint)(2000 + channel * 500 + (hit + 1) * spacing + 150 * Math.Sin(phase));
                    results[16 + channel * 8 + hit] = (uint)(300 + 20 * hit + 50 * Math.Cos(phase));
                }
            }
            fifoRaw = (sample << 16) | (results[0] & 0xFFFF);
            status = (ushort)((status & ~AverageCleared) | ResultValid);
        }

        private void ClearResults()
        {
            Array.Clear(results, 0, ResultCount);
            sample = 0;
            fifoRaw = 0;
        }

        private static byte[] Fit(byte[] data, int length)
        {
            Array.Resize(ref data, length);
            return data;
        }

        private static IEnumerable<byte> BigEndian(uint value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }
}
