// Stand-in for the maker's USB library (TelneVia.Usb): the error that its calls throw.
using System;

namespace TelneVia.Usb
{
    public class TelneViaUsbException : Exception
    {
        public enum ErrorCode
        {
            DeviceNotFound,
            CommunicationFailed,
            DeviceTypeMismatch,
        }

        public ErrorCode Code { get; }

        /// <summary>
        /// Without a message, the message is the code's name.
        /// </summary>
        public TelneViaUsbException(ErrorCode code, string message = null)
            : base(message ?? code.ToString())
        {
            Code = code;
        }
    }
}
