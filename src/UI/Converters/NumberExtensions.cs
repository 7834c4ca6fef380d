/*
 * Static string converters for numeric types, one class for each type. Convert formats with the
 * current culture's default format, and ConvertBack parses with TryParse under the current
 * culture, so bad text never throws. Non-nullable versions fall back to zero, nullable versions
 * fall back to null, and a null source converts to a null string.
 */
using System;

namespace WelneLio.UI.Converters
{
    public static class UInt16ToString
    {
        public static string Convert(ushort source) => source.ToString();
        /// <summary>
        /// Text that is empty, not a number or out of range, such as "70000" or "-1", yields 0, the
        /// same result as a typed zero.
        /// </summary>
        public static ushort ConvertBack(string target) => ushort.TryParse(target, out var v) ? v : default;
    }

    public static class Int32ToString
    {
        public static string Convert(int source) => source.ToString();
        /// <summary>
        /// Integer parsing rejects a decimal point or an exponent, so "12.0" and "1e3" both come
        /// back as 0.
        /// </summary>
        public static int ConvertBack(string target) => int.TryParse(target, out var v) ? v : default;
    }

    public static class UInt32ToString
    {
        public static string Convert(uint source) => source.ToString();
        public static uint ConvertBack(string target) => uint.TryParse(target, out var v) ? v : default;
    }

    public static class Int64ToString
    {
        public static string Convert(long source) => source.ToString();
        public static long ConvertBack(string target) => long.TryParse(target, out var v) ? v : default;
    }

    public static class UInt64ToString
    {
        public static string Convert(ulong source) => source.ToString();
        public static ulong ConvertBack(string target) => ulong.TryParse(target, out var v) ? v : default;
    }

    public static class SingleToString
    {
        /// <summary>
        /// Output follows the current culture, so 1.5 becomes "1,5" where the decimal separator is
        /// a comma, and ConvertBack expects the same form.
        /// </summary>
        public static string Convert(Single source) => source.ToString();
        /// <summary>
        /// Floating-point TryParse accepts exponents and thousands separators, so "1e3" returns
        /// 1000.
        /// </summary>
        public static Single ConvertBack(string target) => Single.TryParse(target, out var v) ? v : default;
    }

    public static class DoubleToString
    {
        public static string Convert(Double source) => source.ToString();
        public static Double ConvertBack(string target) => Double.TryParse(target, out var v) ? v : default;
    }

    public static class DecimalToString
    {
        public static string Convert(decimal source) => source.ToString();
        /// <summary>
        /// Decimal parsing keeps the written scale, so "1.50" converts back to the text "1.50".
        /// </summary>
        public static decimal ConvertBack(string target) => decimal.TryParse(target, out var v) ? v : default;
    }

    public static class NullableByteToString
    {
        /// <summary>
        /// A null value yields null rather than an empty string. Any other value is formatted as
        /// its non-nullable counterpart would be.
        /// </summary>
        public static string Convert(byte? source) => source?.ToString();
        /// <summary>
        /// Empty, null or unparsable text becomes null rather than zero, and "300", which is
        /// outside the byte range, also gives null.
        /// </summary>
        public static byte? ConvertBack(string target) => byte.TryParse(target, out var v) ? v : (byte?)null;
    }

    public static class NullableSByteToString
    {
        public static string Convert(sbyte? source) => source?.ToString();
        public static sbyte? ConvertBack(string target) => sbyte.TryParse(target, out var v) ? v : (sbyte?)null;
    }

    public static class NullableInt16ToString
    {
        public static string Convert(short? source) => source?.ToString();
        public static short? ConvertBack(string target) => short.TryParse(target, out var v) ? v : (short?)null;
    }

    public static class NullableUInt16ToString
    {
        public static string Convert(ushort? source) => source?.ToString();
        public static ushort? ConvertBack(string target) => ushort.TryParse(target, out var v) ? v : (ushort?)null;
    }

    public static class NullableInt32ToString
    {
        public static string Convert(int? source) => source?.ToString();
        public static int? ConvertBack(string target) => int.TryParse(target, out var v) ? v : (int?)null;
    }

    public static class NullableUInt32ToString
    {
        public static string Convert(uint? source) => source?.ToString();
        public static uint? ConvertBack(string target) => uint.TryParse(target, out var v) ? v : (uint?)null;
    }

    public static class NullableInt64ToString
    {
        public static string Convert(long? source) => source?.ToString();
        public static long? ConvertBack(string target) => long.TryParse(target, out var v) ? v : (long?)null;
    }

    public static class NullableUInt64ToString
    {
        public static string Convert(ulong? source) => source?.ToString();
        public static ulong? ConvertBack(string target) => ulong.TryParse(target, out var v) ? v : (ulong?)null;
    }

    public static class NullableSingleToString
    {
        public static string Convert(Single? source) => source?.ToString();
        public static Single? ConvertBack(string target) => Single.TryParse(target, out var v) ? v : (Single?)null;
    }

    public static class NullableDoubleToString
    {
        public static string Convert(Double? source) => source?.ToString();
        public static Double? ConvertBack(string target) => Double.TryParse(target, out var v) ? v : (Double?)null;
    }

    public static class NullableDecimalToString
    {
        public static string Convert(decimal? source) => source?.ToString();
        public static decimal? ConvertBack(string target) => decimal.TryParse(target, out var v) ? v : (decimal?)null;
    }
}
