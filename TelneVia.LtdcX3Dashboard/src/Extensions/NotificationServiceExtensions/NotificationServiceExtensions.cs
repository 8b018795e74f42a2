/*
 * Reports a USB exception through the notification service as an error, with text localized under
 * a key built from the exception code's type and value, in the same key format as
 * EnumItemToLocalizedTextConverter.
 */
namespace TelneVia.LtdcX3Dashboard.Extensions.NotificationServiceExtensions
{
    using System;
    using System.Linq;
    using TelneVia.Common.Localization;
    using TelneVia.Common.Services.Interfaces;
    using TelneVia.Usb;

    internal static class NotificationServiceExtensions
    {
        public static void UsbException(this INotificationService service, TelneViaUsbException usbEx, string caption = "Error")
        {
            // The code's enum type is nested, which ToString marks with '+'; it becomes '.' to
            // match the key format.
            string typeName = usbEx.Code.GetType().ToString().Replace('+', '.');

            if (typeName.Contains("."))
            {
                var items = typeName.Split('.');
                if (items.Length > 2)
                {
                    typeName = items[items.Length - 2] + "." + items.Last();
                }
            }

            string message = LocalizationProvider.Localize($"{typeName}.{usbEx.Code}");

            // The exception's own message is added after a blank line only when it is not blank
            // and not just the code's name, which would repeat the code.
            if (!string.IsNullOrWhiteSpace(usbEx.Message) && usbEx.Message != usbEx.Code.ToString())
            {
                message = message + Environment.NewLine + Environment.NewLine + usbEx.Message;
            }

            service.Error(message, caption);
        }
    }
}
