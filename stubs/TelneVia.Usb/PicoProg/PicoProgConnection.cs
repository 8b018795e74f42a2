// Stand-in for the maker's USB library (TelneVia.Usb): the connection to one PicoProg programmer.
// Here the programmer leads to a SimulatedBoard instead of the hardware.
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TelneVia.Usb.PicoProg
{
    public class PicoProgConnection
    {
        private readonly SimulatedBoard board;

        public PicoProgInfo Info => board.Info;

        private PicoProgConnection(SimulatedBoard board)
        {
            this.board = board;
        }

        /// <summary>
        /// One connection per board attached to the bus.
        /// </summary>
        public static IList<PicoProgConnection> Enumerate()
        {
            lock (SimulatedBoard.Attached)
                return SimulatedBoard.Attached.Select(b => new PicoProgConnection(b)).ToList();
        }

        /// <summary>
        /// One frame to the chip: sends tx (an opcode and its data) and returns the rxLength bytes
        /// that the chip answers. Like a USB frame, it takes a millisecond.
        /// </summary>
        public byte[] Transfer(byte[] tx, int rxLength)
        {
            Thread.Sleep(1);
            lock (board)
                return board.Exchange(tx, rxLength);
        }
    }
}
