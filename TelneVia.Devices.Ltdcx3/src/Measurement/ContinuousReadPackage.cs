namespace TelneVia.Devices.Ltdcx3.Measurement
{
    /// <summary>
    /// The values of one result read, kept as they were; the device makes a new package per read.
    /// </summary>
    public class ContinuousReadPackage
    {
        private readonly double[] values;

        /// <summary>
        /// The 32 values in the order of the chip: the hits of channel 1 and 2, then their pulse
        /// widths.
        /// </summary>
        public ContinuousReadPackage(double[] values)
        {
            this.values = values;
        }

        public double TOF1_CH1 => values[0];
        public double TOF1_CH2 => values[8];
        public double PW1_CH1 => values[16];
        public double PW1_CH2 => values[24];
        public double TOF2_CH1 => values[1];
        public double TOF2_CH2 => values[9];
        public double PW2_CH1 => values[17];
        public double PW2_CH2 => values[25];
        public double TOF3_CH1 => values[2];
        public double TOF3_CH2 => values[10];
        public double PW3_CH1 => values[18];
        public double PW3_CH2 => values[26];
        public double TOF4_CH1 => values[3];
        public double TOF4_CH2 => values[11];
        public double PW4_CH1 => values[19];
        public double PW4_CH2 => values[27];
        public double TOF5_CH1 => values[4];
        public double TOF5_CH2 => values[12];
        public double PW5_CH1 => values[20];
        public double PW5_CH2 => values[28];
        public double TOF6_CH1 => values[5];
        public double TOF6_CH2 => values[13];
        public double PW6_CH1 => values[21];
        public double PW6_CH2 => values[29];
        public double TOF7_CH1 => values[6];
        public double TOF7_CH2 => values[14];
        public double PW7_CH1 => values[22];
        public double PW7_CH2 => values[30];
        public double TOF8_CH1 => values[7];
        public double TOF8_CH2 => values[15];
        public double PW8_CH1 => values[23];
        public double PW8_CH2 => values[31];
    }
}
