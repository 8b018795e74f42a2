using System.IO;
using TelneVia.Usb;

namespace TelneVia.Devices.Ltdcx3
{
    /// <summary>
    /// Saves and restores the state of a device. A session file is plain text: the line
    /// "ChipType=LtdcX3A", then the lines of a .cfg file.
    /// </summary>
    public class DeviceSession
    {
        private readonly Ltdcx3 device;
        private readonly string path;
        private bool typeMismatchReported;

        public DeviceSession(Ltdcx3 device, string path)
        {
            this.device = device;
            this.path = path;
        }

        public void Save()
        {
            File.WriteAllText(path, "ChipType=" + device.ChipType + "\n" + device.FormatConfig());
        }

        /// <summary>
        /// Returns false when the file is no session. A session of another chip type throws
        /// DeviceTypeMismatch once; loading again with the same object then restores it.
        /// </summary>
        public bool Load()
        {
            var values = Ltdcx3.ReadKeyValues(File.ReadAllText(path));
            if (!values.TryGetValue("ChipType", out string type) || !System.Enum.TryParse(type, out ChipType chipType))
                return false;

            if (chipType != device.ChipType && !typeMismatchReported)
            {
                typeMismatchReported = true;
                throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.DeviceTypeMismatch,
                    "The session is of chip type " + chipType + ", the device is of chip type " + device.ChipType + ".");
            }

            device.ApplyConfig(values);
            return true;
        }
    }
}
