// Stand-in for the maker's USB library (TelneVia.Usb): what a programmer reports about itself.
namespace TelneVia.Usb
{
    public class PicoProgInfo
    {
        public string SerialNumber { get; set; }
        public string FirmwareVersion { get; set; }
    }
}
