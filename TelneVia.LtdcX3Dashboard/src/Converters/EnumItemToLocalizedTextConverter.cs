/*
 * Looks up localized text for a bound value, usually an enum item, under a key made of the last
 * two segments of its type name plus its text; null input and converting back both return
 * Binding.DoNothing.
 */
namespace TelneVia.LtdcX3Dashboard.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using TelneVia.Common.Localization;
    using System.Linq;

    public class EnumItemToLocalizedTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                string typeName = value.GetType().ToString().Replace('+', '.');

                if (typeName.Contains("."))
                {
                    var items = typeName.Split('.');
                    if (items.Length > 2)
                    {
                        // For a value Fast of nested type A.B.C+Mode, the name becomes A.B.C.Mode
                        // and the key C.Mode.Fast.
                        typeName = items[items.Length - 2] + "." + items.Last();
                    }
                }

                return LocalizationProvider.Localize($"{typeName}.{value}");
            }
            else
            {
                return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
