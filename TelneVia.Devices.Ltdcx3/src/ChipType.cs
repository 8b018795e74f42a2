namespace TelneVia.Devices.Ltdcx3
{
    /// <summary>
    /// The chip variants; the value is the id that the chip reports.
    /// </summary>
    public enum ChipType
    {
        LtdcX3A = 1,
        LtdcX3B = 2,
    }
}
