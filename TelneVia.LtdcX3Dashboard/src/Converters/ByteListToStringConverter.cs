/*
 * Renders the first bound value, if it is a byte sequence, as space-separated hex bytes,
 * optionally cut by Skip and Take; any other or missing input returns Binding.DoNothing.
 */
namespace TelneVia.LtdcX3Dashboard.Converters
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class ByteListToStringConverter : IMultiValueConverter
    {
        public int Skip { get; set; }

        public int Take { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null && values.Count() > 0)
            {
                if (values[0] is IEnumerable<byte> bytes)
                {
                    // Skip acts only when it is positive and smaller than the count, so 3 bytes
                    // with Skip 3 are all kept rather than emptied.
                    if (Skip > 0 && bytes.Count() > Skip)
                    {
                        bytes = bytes.Skip(Skip);
                    }
                    // Take counts from after the skip, and zero means no limit.
                    if (Take > 0 && bytes.Count() > Take)
                    {
                        bytes = bytes.Take(Take);
                    }

                    // BitConverter yields text like 0A-FF, which is shown here as 0A FF.
                    return BitConverter.ToString(bytes.ToArray()).Replace("-", " ");
                }
            }
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
