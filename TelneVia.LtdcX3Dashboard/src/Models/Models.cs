/*
 * Enums for the dashboard: MeasurementTimerMode is the mode StartMeasurement takes, Manual by
 * default, and NavigationContext types the main window's ActiveContext.
 */
namespace TelneVia.LtdcX3Dashboard.Models
{
    using System;

    public enum MeasurementTimerMode
    {
        Manual,
        InternalHighPerformance,
        InternalEconomic,
    }

    public enum NavigationContext
    {
        Dashboard,
        Refclk,
        Tdc,
        Tdcinternal,
        Communication,
        Trigger,
        Stopmask,
        TestParam
    }

    public enum NumericInputFormat
    {
        Hexadecimal,
        Decimal,
    }
}
