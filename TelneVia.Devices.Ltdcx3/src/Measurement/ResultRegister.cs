using TelviTia.Data;

namespace TelneVia.Devices.Ltdcx3.Measurement
{
    /// <summary>
    /// The chip's result register as last read: hits (time of flight) and pulse widths in ns for
    /// 2 channels x 8 hits. Each read raises PropertyChanged with an empty name.
    /// </summary>
    public class ResultRegister : BindableBase
    {
        private double[] values = new double[32];

        public double CH1_TOF1 => values[0];
        public double CH1_TOF2 => values[1];
        public double CH1_TOF3 => values[2];
        public double CH1_TOF4 => values[3];
        public double CH1_TOF5 => values[4];
        public double CH1_TOF6 => values[5];
        public double CH1_TOF7 => values[6];
        public double CH1_TOF8 => values[7];
        public double CH2_TOF1 => values[8];
        public double CH2_TOF2 => values[9];
        public double CH2_TOF3 => values[10];
        public double CH2_TOF4 => values[11];
        public double CH2_TOF5 => values[12];
        public double CH2_TOF6 => values[13];
        public double CH2_TOF7 => values[14];
        public double CH2_TOF8 => values[15];
        public double CH1_PW1 => values[16];
        public double CH1_PW2 => values[17];
        public double CH1_PW3 => values[18];
        public double CH1_PW4 => values[19];
        public double CH1_PW5 => values[20];
        public double CH1_PW6 => values[21];
        public double CH1_PW7 => values[22];
        public double CH1_PW8 => values[23];
        public double CH2_PW1 => values[24];
        public double CH2_PW2 => values[25];
        public double CH2_PW3 => values[26];
        public double CH2_PW4 => values[27];
        public double CH2_PW5 => values[28];
        public double CH2_PW6 => values[29];
        public double CH2_PW7 => values[30];
        public double CH2_PW8 => values[31];

        /// <summary>
        /// Takes the 32 values of one read: the hits of channel 1 and 2, then their pulse widths.
        /// </summary>
        internal void Update(double[] newValues)
        {
            values = newValues;
            OnPropertyChanged("");
        }
    }
}
