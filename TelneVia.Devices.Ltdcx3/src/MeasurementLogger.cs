/*
 * Turns readings from an Ltdcx3 device into CSV log rows, relying on the CsvLogger base for the
 * delimiter, text qualifier, newline and flush interval. GenHead builds the file start: three "#"
 * metadata lines, then one header row. Each call to Row samples the device's ContinuousReadPackage
 * once. The columns in Row must stay in the same order as the header in GenHead: two time columns,
 * then a TOF/PW pair for each of groups 1 to 8, channel 1 before channel 2.
 */
using TelviTia.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace TelneVia.Devices.Ltdcx3
{
    public class MeasurementLogger : CsvLogger
    {

        private Ltdcx3 device = null;

        /// <summary>
        /// The base constructor runs before device is assigned, so a GenUuid call made there sees a
        /// null device and takes the base path; uuid is generated again here once the device is
        /// set.
        /// </summary>
        public MeasurementLogger(Ltdcx3 device, int flushTime = 10000, string delimiter = ";", string textQualifier = "", string newline = "\n") : base(flushTime, delimiter, textQualifier, newline)
        {
            this.device = device;
            Name = "Ltdcx3";
            uuid = GenUuid();
        }

        /// <summary>
        /// Builds the id from the device serial and the current tick count, so serial "X1" with
        /// ticks 5 gives "X1_5". If the device is null or reading Serial throws, the base id is
        /// used instead.
        /// </summary>
        protected override string GenUuid()
        {
            if (device != null)
            {
                try
                {
                    return device.Serial + "_" + DateTime.Now.Ticks.ToString();
                }
                catch
                {
                    return base.GenUuid();
                }
            }
            else
            {
                return base.GenUuid();
            }

        }
        protected override string GenHead()
        {
            var content = new StringBuilder();
            // Title and version come from the entry assembly, meaning the running application
            // rather than this library.
            string assemblyTitle = ((AssemblyTitleAttribute)Assembly.GetEntryAssembly().GetCustomAttribute(typeof(AssemblyTitleAttribute))).Title;
            string version = Assembly.GetEntryAssembly().GetName().Version.ToString();
            DateTime now = DateTime.Now;

            // The date pattern gives tenths of a second plus the UTC offset. Unlike Row, no Locale
            // is passed here.
            content.Append("# DATE=" + now.ToString("yyyy-MM-ddTHH:mm:ss.fzzz") + this.newline);
            content.Append("# SOFTWARE=" + assemblyTitle + this.newline);
            content.Append("# SOFTWARE_VERSION=" + version + this.newline);


            // The header has 34 names in total, 2 time columns plus 8 groups × 2 channels × 2
            // values. Every measurement name starts with a space.
            var header = new List<string>();
            header.Add("Timestamp [Unix]");
            header.Add("Datetime [ISO8601]");

            header.Add(" TOF_1_CH_1");
            header.Add(" PW_1_CH_1");

            header.Add(" TOF_1_CH_2");
            header.Add(" PW_1_CH_2");

            header.Add(" TOF_2_CH_1");
            header.Add(" PW_2_CH_1");

            header.Add(" TOF_2_CH_2");
            header.Add(" PW_2_CH_2");

            header.Add(" TOF_3_CH_1");
            header.Add(" PW_3_CH_1");

            header.Add(" TOF_3_CH_2");
            header.Add(" PW_3_CH_2");

            header.Add(" TOF_4_CH_1");
            header.Add(" PW_4_CH_1");

            header.Add(" TOF_4_CH_2");
            header.Add(" PW_4_CH_2");

            header.Add(" TOF_5_CH_1");
            header.Add(" PW_5_CH_1");

            header.Add(" TOF_5_CH_2");
            header.Add(" PW_5_CH_2");

            header.Add(" TOF_6_CH_1");
            header.Add(" PW_6_CH_1");

            header.Add(" TOF_6_CH_2");
            header.Add(" PW_6_CH_2");

            header.Add(" TOF_7_CH_1");
            header.Add(" PW_7_CH_1");

            header.Add(" TOF_7_CH_2");
            header.Add(" PW_7_CH_2");

            header.Add(" TOF_8_CH_1");
            header.Add(" PW_8_CH_1");

            header.Add(" TOF_8_CH_2");
            header.Add(" PW_8_CH_2");

            // The base Format writes the header array into the same builder that holds the
            // metadata lines, so the header comes after them.
            Format(header.ToArray(), content);

            return content.ToString();
        }

        public override string[] Row()
        {
            var row = new List<string>();
            DateTime now = DateTime.Now;
            // Milliseconds are divided by 1000 to give seconds with a fractional part, so 123456
            // ms becomes 123.456. The decimal separator follows Locale.
            row.Add((new DateTimeOffset(now).ToUnixTimeMilliseconds() / 1000d).ToString("G", Locale));
            row.Add(now.ToString("yyyy-MM-ddTHH:mm:ss.fzzz ", Locale));

            // Each value is read straight from device.ContinuousReadPackage in the same order as
            // the header, pair by pair: TOF then PW, channel 1 then channel 2.
            row.Add(device.ContinuousReadPackage.TOF1_CH1.ToString(Locale));
            row.Add(device.ContinuousReadPackage.PW1_CH1.ToString(Locale));
            row.Add(device.ContinuousReadPackage.TOF1_CH2.ToString(Locale));
            row.Add(device.ContinuousReadPackage.PW1_CH2.ToString(Locale));
            row.Add(device.ContinuousReadPackage.TOF2_CH1.ToString(Locale));
            row.Add(device.ContinuousReadPackage.PW2_CH1.ToString(Locale));
            row.Add(device.ContinuousReadPackage.TOF2_CH2.ToString(Locale));
            row.Add(device.ContinuousReadPackage.PW2_CH2.ToString(Locale));
            row.Add(device.ContinuousReadPackage.TOF3_CH1.ToString(Locale));
            row.Add(device.ContinuousReadPackage.PW3_CH1.ToString(Locale));
            row.Add(device.ContinuousReadPackage.TOF3_CH2.ToString(Locale));
            row.Add(device.ContinuousReadPackage.PW3_CH2.ToString(Locale));
            row.Add(device.ContinuousReadPackage.TOF4_CH1.ToString(Locale));
            row.Add(device.ContinuousReadPackage.PW4_CH1.ToString(Locale));
            row.Add(device.ContinuousReadPackage.TOF4_CH2.ToString(Locale));
            row.Add(device.ContinuousReadPackage.PW4_CH2.ToString(Locale));

            // Groups 5 to 8 follow the same pattern as groups 1 to 4 above.
            row.Add(device.ContinuousReadPackage.TOF5_CH1.ToString(Locale));
            row.Add(device.ContinuousReadPackage.PW5_CH1.ToString(Locale));
            row.Add(device.ContinuousReadPackage.TOF5_CH2.ToString(Locale));
            row.Add(device.ContinuousReadPackage.PW5_CH2.ToString(Locale));
            row.Add(device.ContinuousReadPackage.TOF6_CH1.ToString(Locale));
            row.Add(device.ContinuousReadPackage.PW6_CH1.ToString(Locale));
            row.Add(device.ContinuousReadPackage.TOF6_CH2.ToString(Locale));
            row.Add(device.ContinuousReadPackage.PW6_CH2.ToString(Locale));
            row.Add(device.ContinuousReadPackage.TOF7_CH1.ToString(Locale));
            row.Add(device.ContinuousReadPackage.PW7_CH1.ToString(Locale));
            row.Add(device.ContinuousReadPackage.TOF7_CH2.ToString(Locale));
            row.Add(device.ContinuousReadPackage.PW7_CH2.ToString(Locale));
            row.Add(device.ContinuousReadPackage.TOF8_CH1.ToString(Locale));
            row.Add(device.ContinuousReadPackage.PW8_CH1.ToString(Locale));
            row.Add(device.ContinuousReadPackage.TOF8_CH2.ToString(Locale));
            row.Add(device.ContinuousReadPackage.PW8_CH2.ToString(Locale));

            // Returns 34 strings, one for each header column.
            return row.ToArray();
        }
    }
}
