// Stand-in for the maker's USB library (TelneVia.Usb): the list of the devices found on the bus.
using System;
using System.Collections.ObjectModel;
using TelneVia.Usb.PicoProg;

namespace TelneVia.Usb
{
    public class DeviceManager<T>
    {
        private readonly Func<PicoProgConnection, T> factory;

        public ObservableCollection<T> Devices { get; } = new ObservableCollection<T>();

        /// <summary>
        /// The factory makes the device object for the connection to one board.
        /// </summary>
        public DeviceManager(Func<PicoProgConnection, T> factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// Scans the bus; Devices then holds one device per board found.
        /// </summary>
        public void Scan()
        {
            Devices.Clear();
            foreach (PicoProgConnection connection in PicoProgConnection.Enumerate())
                Devices.Add(factory(connection));
        }
    }
}
