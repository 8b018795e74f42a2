/*
 * Lists kinds of numeric comparison, from equality to ordered bounds, plus None.
 */
namespace TelviTia.Converters
{
    public enum NumericComparisonType { None, IsEqualTo, IsNotEqualTo, IsGreaterThan, IsLessThan, IsGreaterThanOrEqual, IsLessThanOrEqual }
}
