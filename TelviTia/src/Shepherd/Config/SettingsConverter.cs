/*
 * Turns a raw settings string into a typed value: a SettingsConverter holds the input and later
 * the output, and the Convert overload matching its type argument parses the input.
 * SettingsManager builds the converter for a property's type by reflection and picks the overload
 * through dynamic dispatch, so a property type with no overload here fails at that call. Parse
 * failures are logged and replaced by a fallback value instead of being thrown.
 */
using System;
using System.Windows;
using System.Globalization;

using TelviTia.Shepherd.Logging;


namespace TelviTia.Shepherd.Config
{
    public class SettingsConverter<T>
    {

        public string input;
        public T output;

        public SettingsConverter(string _input)
        {
            input = _input;
        }
    }

    public static class SettingsConverterExtensions
    {
        public static void Convert(this SettingsConverter<Thickness> convert)
        {
            try
            {
                string[] vals = convert.input.Split(new char[] { ',' });
                // Exactly four comma-separated numbers are required, in the order Left, Top,
                // Right, Bottom; "1, 2, 3, 4" gives Left 1 and Bottom 4, while three values fall
                // back to a zero Thickness.
                if (vals.Length != 4)
                {
                    Log.Error("Invalid settings input for type " + convert.output.GetType().Name + ": " + convert.input);
                    convert.output = new Thickness();
                    return;
                }
                convert.output = new Thickness
                {
                    Left = double.Parse(vals[0].Trim(), CultureInfo.InvariantCulture),
                    Top = double.Parse(vals[1].Trim(), CultureInfo.InvariantCulture),
                    Right = double.Parse(vals[2].Trim(), CultureInfo.InvariantCulture),
                    Bottom = double.Parse(vals[3].Trim(), CultureInfo.InvariantCulture)
                };
            }
            catch (Exception x)
            {
                convert.output = new Thickness();
                Log.Exception(x);
                Log.Error("Invalid settings input for type " + convert.output.GetType().Name + ": " + convert.input);

            }
        }
        public static void Convert(this SettingsConverter<uint> convert)
        {
            try
            {
                convert.output = uint.Parse(convert.input, CultureInfo.InvariantCulture);

            }
            catch (Exception x)
            {
                // Negative or out-of-range text such as "-1" makes uint.Parse throw and ends up as
                // 0.
                convert.output = 0;
                Log.Exception(x);
            }
        }

        public static void Convert(this SettingsConverter<int> convert)
        {
            try
            {
                convert.output = int.Parse(convert.input, CultureInfo.InvariantCulture);

            }
            catch (Exception x)
            {
                // -1 is the fallback for unparsable text, the same value a literal "-1" would
                // produce.
                convert.output = -1;
                Log.Exception(x);
            }
        }

        public static void Convert(this SettingsConverter<double> convert)
        {
            try
            {
                convert.output = double.Parse(convert.input, CultureInfo.InvariantCulture);

            }
            catch (Exception x)
            {
                convert.output = -1;
                Log.Exception(x);
            }
        }

        public static void Convert(this SettingsConverter<string> convert)
        {
            convert.output = convert.input;
        }


        public static void Convert(this SettingsConverter<bool> convert)
        {

            string lower = convert.input.ToLower();
            // Only "1" or "true", in any letter case, yields true; any other text, including
            // "yes", yields false.
            convert.output = lower == "1" || lower == "true";
        }

        public static void Convert(this SettingsConverter<float> convert)
        {
            try
            {
                convert.output = float.Parse(convert.input, CultureInfo.InvariantCulture);

            }
            catch (Exception x)
            {
                convert.output = -1;
                Log.Exception(x);
            }
        }
    }
}
