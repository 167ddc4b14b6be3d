/*
 * Converts numbers, booleans, GUIDs, dates and time spans to culture-independent text and back, so
 * stored or exchanged values do not depend on the user's regional settings. Most types come in
 * pairs: a formatter whose nullable overload turns null into an empty string, and a parser whose
 * nullable variant turns null or empty text back into null. The plain parsers built on Parse throw
 * on malformed text. A second group uses XmlConvert for XML Schema forms. A few helpers reject NaN
 * or infinite doubles and strip milliseconds from dates.
 */
using System.Globalization;
using System.Text;
using System.Xml;
using Microsoft.Extensions.DependencyInjection;
using CyveLia.Service;

namespace CyveLia.Extensions.PririzoDesktop;

public static class ConvertExtensions
{
    /// <summary>
    /// Invariant formatting means the text reads back with ToByteFromInvariant on any machine,
    /// whatever its culture.
    /// </summary>
    public static string ToInvariantString(this byte value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this byte value, string format)
    {
        return value.ToString(format, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Null becomes an empty string, which ToByteNullableFromInvariant turns back into null, so a
    /// missing value survives the round trip.
    /// </summary>
    public static string ToInvariantString(this byte? value)
    {
        if (value.HasValue)
            return value.Value.ToString(CultureInfo.InvariantCulture);
        return string.Empty;
    }

    public static string ToInvariantString(this byte? value, string format)
    {
        if (value.HasValue)
            return value.Value.ToString(format, CultureInfo.InvariantCulture);
        return string.Empty;
    }

    /// <summary>
    /// Throws on null, empty, non-numeric or out-of-range text such as "256"; use the nullable
    /// variant where empty input is allowed.
    /// </summary>
    public static byte ToByteFromInvariant(this string value)
    {
        return byte.Parse(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Only null or empty text maps to null; whitespace-only text still reaches byte.Parse and
    /// throws.
    /// </summary>
    public static byte? ToByteNullableFromInvariant(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : byte.Parse(value, CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this int value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this int value, string format)
    {
        return value.ToString(format, CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this int? value)
    {
        if (value.HasValue)
            return value.Value.ToString(CultureInfo.InvariantCulture);
        return string.Empty;
    }

    public static string ToInvariantString(this int? value, string format)
    {
        if (value.HasValue)
            return value.Value.ToString(format, CultureInfo.InvariantCulture);
        return string.Empty;
    }

    /// <summary>
    /// Overflow throws, e.g. "2147483648" is one more than int.MaxValue.
    /// </summary>
    public static int ToIntFromInvariant(this string value)
    {
        return int.Parse(value, CultureInfo.InvariantCulture);
    }

    public static int? ToIntNullableFromInvariant(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : int.Parse(value, CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this short value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this short value, string format)
    {
        return value.ToString(format, CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this short? value)
    {
        if (value.HasValue)
            return value.Value.ToString(CultureInfo.InvariantCulture);
        return string.Empty;
    }

    public static string ToInvariantString(this short? value, string format)
    {
        if (value.HasValue)
            return value.Value.ToString(format, CultureInfo.InvariantCulture);
        return string.Empty;
    }

    public static short ToShortFromInvariant(this string value)
    {
        // short covers -32768 to 32767, so "40000" throws an OverflowException.
        return short.Parse(value, CultureInfo.InvariantCulture);
    }

    public static short? ToShortNullableFromInvariant(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : short.Parse(value, CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this uint value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this uint value, string format)
    {
        return value.ToString(format, CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this uint? value)
    {
        if (value.HasValue)
            return value.Value.ToString(CultureInfo.InvariantCulture);
        return string.Empty;
    }

    public static string ToInvariantString(this uint? value, string format)
    {
        if (value.HasValue)
            return value.Value.ToString(format, CultureInfo.InvariantCulture);
        return string.Empty;
    }

    /// <summary>
    /// A leading sign is accepted by the default integer style, but "-1" cannot fit a uint and
    /// throws.
    /// </summary>
    public static uint ToUIntFromInvariant(this string value)
    {
        return uint.Parse(value, CultureInfo.InvariantCulture);
    }

    public static uint? ToUIntNullableFromInvariant(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : uint.Parse(value, CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this long value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this long value, string format)
    {
        return value.ToString(format, CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this long? value)
    {
        if (value.HasValue)
            return value.Value.ToString(CultureInfo.InvariantCulture);
        return string.Empty;
    }

    public static string ToInvariantString(this long? value, string format)
    {
        if (value.HasValue)
            return value.Value.ToString(format, CultureInfo.InvariantCulture);
        return string.Empty;
    }
    
    public static long ToLongFromInvariant(this string value)
    {
        return long.Parse(value, CultureInfo.InvariantCulture);
    }

    public static long? ToLongNullableFromInvariant(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : long.Parse(value, CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this ulong value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this ulong value, string format)
    {
        return value.ToString(format, CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this ulong? value)
    {
        if (value.HasValue)
            return value.Value.ToString(CultureInfo.InvariantCulture);
        return string.Empty;
    }

    public static string ToInvariantString(this ulong? value, string format)
    {
        if (value.HasValue)
            return value.Value.ToString(format, CultureInfo.InvariantCulture);
        return string.Empty;
    }
    
    /// <summary>
    /// ulong reaches 18446744073709551615, beyond long.MaxValue, so larger counts need this parser
    /// instead of ToLongFromInvariant.
    /// </summary>
    public static ulong ToULongFromInvariant(this string value)
    {
        return ulong.Parse(value, CultureInfo.InvariantCulture);
    }

    public static ulong? ToULongNullableFromInvariant(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : ulong.Parse(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The invariant culture always writes '.' as the decimal separator, so 1.5 becomes "1.5" even
    /// where the user's culture writes "1,5".
    /// </summary>
    public static string ToInvariantString(this double value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A format such as "N2" renders 1234.5 as "1,234.50", with invariant group and decimal
    /// separators.
    /// </summary>
    public static string ToInvariantString(this double value, string format)
    {
        return value.ToString(format, CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this double? value)
    {
        if (value.HasValue)
            return value.Value.ToString(CultureInfo.InvariantCulture);
        return string.Empty;
    }

    public static string ToInvariantString(this double? value, string format)
    {
        if (value.HasValue)
            return value.Value.ToString(format, CultureInfo.InvariantCulture);
        return string.Empty;
    }
    
    public static double ToDoubleFromInvariant(this string value)
    {
        // Default double parsing allows thousands separators, so "1,5" yields 15 here, not 1.5,
        // because the comma is read as a group separator.
        return double.Parse(value, CultureInfo.InvariantCulture);
    }

    public static bool TryParseToDoubleFromInvariant(this string value, out double result)
    {
        // These flags equal the Float style plus AllowThousands: surrounding spaces, a sign, a '.'
        // decimal point, ',' group separators and exponents like "1e3" are accepted. On failure,
        // including null input, it returns false with result set to 0 instead of throwing.
        return double.TryParse(value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out result);
    }

    public static double? ToDoubleNullableFromInvariant(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : double.Parse(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Parses a number based on the invariant culture but but with the system decimal seperator as fallback
    /// </summary>
    /// <param name="value">The string value to be parsed</param>
    /// <param name="result">The parsed double value</param>
    /// <returns>true if parsed successfully</returns>
    public static bool TryParseToDoubleFromSystem(this string value, out double result)
    {
        // check if system decimal seperator doesn't match invariant culture
        var systemDecimalSeparator = DependencyRegistry.Services.GetService<ILocalize>().SystemDecimalSeperator;
        // Rewriting happens only when the two separators differ. With ',' as the system separator,
        // "1,5" becomes "1.5" and parses to 1.5; every comma is replaced, so "1,234.5" becomes
        // "1.234.5" and parsing returns false. With '.' as the system separator, text goes
        // straight to the invariant parser unchanged.
        if (systemDecimalSeparator != CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator)
        {
            // check if the string contains at least one system decimal seperator (was entered manually)
            if (value.Contains(systemDecimalSeparator))
                value = value.Replace(systemDecimalSeparator, CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
        }

        // parse string
        return TryParseToDoubleFromInvariant(value, out result);
    }
    
    public static string ToInvariantString(this float value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this float value, string format)
    {
        return value.ToString(format, CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this float? value)
    {
        if (value.HasValue)
            return value.Value.ToString(CultureInfo.InvariantCulture);
        return string.Empty;
    }

    public static string ToInvariantString(this float? value, string format)
    {
        if (value.HasValue)
            return value.Value.ToString(format, CultureInfo.InvariantCulture);
        return string.Empty;
    }

    /// <summary>
    /// The default float style accepts exponents, so "1e-3" gives 0.001f.
    /// </summary>
    public static float ToFloatFromInvariant(this string value)
    {
        return float.Parse(value, CultureInfo.InvariantCulture);
    }

    public static float? ToFloatNullableFromInvariant(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : float.Parse(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// bool.ToString ignores the provider and yields "True" or "False".
    /// </summary>
    public static string ToInvariantString(this bool value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this bool? value)
    {
        return value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
    }

    /// <summary>
    /// Any text other than "true" in any letter case, including null, empty or "1", yields false
    /// rather than throwing.
    /// </summary>
    public static bool ToBoolFromInvariant(this string value)
    {
        return string.Compare(bool.TrueString, value, StringComparison.OrdinalIgnoreCase) == 0;
    }

    public static bool? ToBoolNullableFromInvariant(this string value)
    {
        // Only empty or null maps to null; every other text that is not "true" maps to false, so
        // invalid text never yields null.
        return string.IsNullOrEmpty(value) ? null : ToBoolFromInvariant(value);
    }

    /// <summary>
    /// "D" gives 32 lowercase hex digits in 8-4-4-4-12 groups joined by dashes, without braces.
    /// </summary>
    public static string ToInvariantString(this Guid value)
    {
        return ToInvariantString(value, "D");
    }

    public static string ToInvariantString(this Guid value, string format)
    {
        return value.ToString(format, CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this Guid? value)
    {
        return ToInvariantString(value, "D");
    }

    public static string ToInvariantString(this Guid? value, string format)
    {
        if (value.HasValue)
            return value.Value.ToString(format, CultureInfo.InvariantCulture);
        return string.Empty;
    }

    /// <summary>
    /// The Guid constructor accepts the N, D, B, P and X text layouts and throws on anything else.
    /// </summary>
    public static Guid ToGuidFromInvariant(this string value)
    {
        return new Guid(value);
    }

    public static Guid? ToGuidNullableFromInvariant(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : new Guid(value);
    }

    /// <summary>
    /// DebuggerStepThrough stops the debugger from stepping into this check, whose caught
    /// exceptions are expected.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public static bool IsValidGuidInvariant(this string value)
    {
        // Every accepted Guid layout holds 32 hex digits, so shorter text is rejected without
        // parsing.
        if (value == null || value.Length < 32)
            return false;

        foreach (var c in value)
        {
            // This pre-filter keeps most bad input away from the exception below. It allows
            // whitespace, braces, parentheses, dashes, 'x' and commas (for the hex-list form) and
            // hex digits. Any other character fails at once.
            if (!char.IsWhiteSpace(c) && (c != '{') && (c != '}') && (c != '(') && (c != ')') && (c != '-') && (c != 'x') && (c != ',') && !char.IsDigit(c))
            {
                // 'A'-'F'
                if (char.ToUpperInvariant(c) < 'A' || char.ToUpperInvariant(c) > 'F')
                    return false;
            }
        }

        // Passing the character filter does not prove the layout, e.g. forty dashes pass it but
        // the constructor throws, which the catch turns into false.
        try
        {
            new Guid(value);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Without a format, the invariant culture gives month/day/year order, a 24-hour clock and the
    /// offset.
    /// </summary>
    public static string ToInvariantString(this DateTimeOffset value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this DateTimeOffset? value)
    {
        if (value.HasValue)
            return value.Value.ToString(CultureInfo.InvariantCulture);
        return string.Empty;
    }

    public static string ToInvariantString(this DateTimeOffset value, string format)
    {
        return value.ToString(format, CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this DateTimeOffset? value, string format)
    {
        if (value.HasValue)
            return value.Value.ToString(format, CultureInfo.InvariantCulture);
        return string.Empty;
    }

    /// <summary>
    /// AssumeUniversal applies only when the text has no offset; text carrying its own offset keeps
    /// it, so the result is not always at offset zero.
    /// </summary>
    public static DateTimeOffset ToDateTimeOffsetFromInvariantUtc(this string value)
    {
        return DateTimeOffset.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
    }

    public static DateTimeOffset? ToDateTimeOffsetNullableFromInvariant(this string value)
    {
        // Unlike the parser above, text lacking an offset gets the local time zone's offset here.
        return string.IsNullOrEmpty(value) ? null : DateTimeOffset.Parse(value, CultureInfo.InvariantCulture);
    }

    private static string ToInvariantStringInternal(TimeSpan value, bool ignoreSeconds, bool ignoreMilliSeconds, bool daysAsHours)
    {
        var text = new StringBuilder();
        // The sign is taken once from Ticks; each component below is written as an absolute value
        // because all components of a negative span are negative, e.g. minus 90 minutes gives
        // "-01:30:00".
        if (value.Ticks < 0)
            text.Append("-");

        if (daysAsHours)
        {
            // Days fold into hours, e.g. 1 day 2 hours gives "26"; "00" only sets a minimum width,
            // so 100 or more hours simply widens the field.
            text.Append((Math.Abs(value.Hours + 24 * value.Days)).ToInvariantString("00"));
        }
        else
        {
            // Days appear only when nonzero, e.g. "1.02:03:04" versus "02:03:04".
            if (value.Days != 0)
            {
                text.Append((Math.Abs(value.Days)).ToInvariantString());
                text.Append(".");
            }

            text.Append((Math.Abs(value.Hours)).ToInvariantString("00"));
        }

        text.Append(":");
        text.Append((Math.Abs(value.Minutes)).ToInvariantString("00"));

        if (!ignoreSeconds)
        {
            // exact seconds are included
            text.Append(":");
            text.Append((Math.Abs(value.Seconds)).ToInvariantString("00"));
        }

        if (!ignoreMilliSeconds)
        {
            // exact milliseconds are included
            var fractionTicks = Math.Abs(value.Ticks - new TimeSpan(value.Days, value.Hours, value.Minutes, value.Seconds).Ticks);
            if (fractionTicks != 0)
            {
                text.Append(".");
                // Seven digits cover one second of 100 ns ticks. When the last four are zero the
                // value is whole milliseconds, so 5,000,000 prints as ".500" while 5,000,001
                // prints as ".5000001".
                var fraction = fractionTicks.ToInvariantString("0000000");
                if (fraction.Substring(3, 4) == "0000")
                {
                    text.Append(fraction.Substring(0, 3));
                }
                else
                    text.Append(fraction);
            }
        }

        return text.ToString();
    }

    /// <summary>
    /// Keeps seconds and fractions and shows days as a prefix, e.g. 1 day 2 h 3 min 4.25 s gives
    /// "1.02:03:04.250".
    /// </summary>
    public static string ToInvariantString(this TimeSpan value)
    {
        return ToInvariantStringInternal(value, false, false, false);
    }

    /// <summary>
    /// Converts the given value to a string, with the given parameters
    /// </summary>
    /// <param name="ignoreSeconds">true if the seconds should be left out</param>
    /// <param name="ignoreMilliSeconds">true if the fractional seconds should be left out</param>
    /// <param name="daysAsHours">true if days should be converted to hours (e.g. 24:00:00 instead of 1.00:00:00)</param>
    public static string ToInvariantString(this TimeSpan value, bool ignoreSeconds, bool ignoreMilliSeconds, bool daysAsHours)
    {
        // With ignoreSeconds and ignoreMilliSeconds both true, 90 minutes gives "01:30".
        return ToInvariantStringInternal(value, ignoreSeconds, ignoreMilliSeconds, daysAsHours);
    }

    public static string ToInvariantString(this TimeSpan? value)
    {
        if (value.HasValue)
            return ToInvariantStringInternal(value.Value, false, false, false);
        return string.Empty;
    }

    public static TimeSpan ToTimeSpanFromInvariant(this string value)
    {
        // TimeSpan.Parse reads forms like "1.02:03:04.5" but not daysAsHours output beyond 23
        // hours; "26:00" throws an OverflowException.
        return TimeSpan.Parse(value, CultureInfo.InvariantCulture);
    }

    public static TimeSpan? ToTimeSpanNullableFromInvariant(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : TimeSpan.Parse(value, CultureInfo.InvariantCulture);
    }
    
    /// <summary>
    /// "u" writes yyyy-MM-dd HH:mm:ssZ; it does not convert local time, it only appends the Z.
    /// </summary>
    public static string ToInvariantString(this DateTime value)
    {
        return ToInvariantString(value, "u");
    }

    public static string ToInvariantString(this DateTime value, string format)
    {
        return value.ToString(format, CultureInfo.InvariantCulture);
    }

    public static string ToInvariantString(this DateTime? value)
    {
        return ToInvariantString(value, "u");
    }

    public static string ToInvariantString(this DateTime? value, string format)
    {
        return value.HasValue ? ToInvariantString(value.Value, format) : string.Empty;
    }

    public static DateTime ToDateTimeFromInvariant(this string value)
    {
        return ToDateTimeFromInvariant(value, "u");
    }

    /// <summary>
    /// AssumeUniversal with AdjustToUniversal returns a DateTime of kind Utc. Any mismatch with the
    /// format, including null input, throws ArgumentOutOfRangeException rather than
    /// FormatException.
    /// </summary>
    public static DateTime ToDateTimeFromInvariant(this string value, string format)
    {
        if (!DateTime.TryParseExact(value, format, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var dateValue))
            throw new ArgumentOutOfRangeException(nameof(value), string.Format(CultureInfo.InvariantCulture, "The value is not a valid UTC date in '{0}' format", format));
        return dateValue;
    }

    public static DateTime? ToDateTimeNullableFromInvariant(this string value)
    {
        // Empty gives null; any other text must match "u" exactly or the exception above
        // propagates.
        return string.IsNullOrEmpty(value) ? null : ToDateTimeFromInvariant(value);
    }

    #region Xmlstring

    /// <summary>
    /// XmlConvert writes XML Schema lexical forms, which do not vary with culture.
    /// </summary>
    public static string ToXmlString(this int value)
    {
        return XmlConvert.ToString(value);
    }

    public static string ToXmlString(this int? value)
    {
        return value.HasValue ? XmlConvert.ToString(value.Value) : string.Empty;
    }

    public static int ToIntFromXml(this string value)
    {
        return XmlConvert.ToInt32(value);
    }

    public static int? ToIntNullableFromXml(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : XmlConvert.ToInt32(value);
    }

    public static string ToXmlString(this uint value)
    {
        return XmlConvert.ToString(value);
    }

    public static string ToXmlString(this uint? value)
    {
        return value.HasValue ? XmlConvert.ToString(value.Value) : string.Empty;
    }

    public static uint ToUIntFromXml(this string value)
    {
        return XmlConvert.ToUInt32(value);
    }

    public static uint? ToUIntNullableFromXml(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : XmlConvert.ToUInt32(value);
    }

    public static string ToXmlString(this long value)
    {
        return XmlConvert.ToString(value);
    }

    public static string ToXmlString(this long? value)
    {
        return value.HasValue ? XmlConvert.ToString(value.Value) : string.Empty;
    }
    
    public static long ToLongFromXml(this string value)
    {
        return XmlConvert.ToInt64(value);
    }

    public static long? ToLongNullableFromXml(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : XmlConvert.ToInt64(value);
    }

    public static string ToXmlString(this double value)
    {
        return XmlConvert.ToString(value);
    }

    public static string ToXmlString(this double? value)
    {
        return value.HasValue ? XmlConvert.ToString(value.Value) : string.Empty;
    }

    public static double ToDoubleFromXml(this string value)
    {
        return XmlConvert.ToDouble(value);
    }

    public static double? ToDoubleNullableFromXml(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : XmlConvert.ToDouble(value);
    }

    /// <summary>
    /// XML booleans are lowercase "true" or "false", unlike the capitalized output of
    /// bool.ToString.
    /// </summary>
    public static string ToXmlString(this bool value)
    {
        return XmlConvert.ToString(value);
    }

    public static string ToXmlString(this bool? value)
    {
        return value.HasValue ? XmlConvert.ToString(value.Value) : string.Empty;
    }

    public static bool ToBoolFromXml(this string value)
    {
        // Null or empty gives false. XmlConvert.ToBoolean accepts "true", "false", "1" and "0"
        // with surrounding whitespace and throws on anything else, such as "True".
        return !string.IsNullOrEmpty(value) && XmlConvert.ToBoolean(value);
    }

    public static bool? ToBoolNullableFromXml(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : XmlConvert.ToBoolean(value);
    }

    public static string ToXmlString(this Guid value)
    {
        return XmlConvert.ToString(value);
    }

    public static string ToXmlString(this Guid? value)
    {
        return value.HasValue ? XmlConvert.ToString(value.Value) : string.Empty;
    }

    public static Guid ToGuidFromXml(this string value)
    {
        return XmlConvert.ToGuid(value);
    }

    public static Guid? ToGuidNullableFromXml(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : XmlConvert.ToGuid(value);
    }

    /// <summary>
    /// T is unconstrained, so the enum check happens at run time and any non-enum type throws.
    /// </summary>
    public static string ToEnumXmlString<T>(this T value)
    {
        if (!typeof(T).IsEnum)
            throw new Exception("Type must be enum");
        return value.ToString();
    }

    public static string ToEnumXmlString<T>(this T? value) where T : struct
    {
        if (!typeof(T).IsEnum)
            throw new Exception("Type must be enum");
        return value.HasValue ? value.ToString() : string.Empty;
    }

    /// <summary>
    /// Enum.Parse is case-sensitive here and also accepts numeric text, so "3" parses even if no
    /// member has that value.
    /// </summary>
    public static T ToEnumFromXml<T>(this string value)
    {
        if (!typeof(T).IsEnum)
            throw new Exception("Type must be enum");
        return (T) Enum.Parse(typeof(T), value);
    }

    public static T? ToEnumNullableFromXml<T>(this string value) where T : struct
    {
        if (!typeof(T).IsEnum)
            throw new Exception("Type must be enum");

        return string.IsNullOrEmpty(value) ? null : (T) Enum.Parse(typeof(T), value);
    }

    /// <summary>
    /// Utc mode converts a Local value to UTC before writing and treats Unspecified as already UTC;
    /// the text ends with Z.
    /// </summary>
    public static string ToXmlString(this DateTime value)
    {
        return XmlConvert.ToString(value, XmlDateTimeSerializationMode.Utc);
    }

    public static string ToXmlString(this DateTime? value)
    {
        return value.HasValue ? XmlConvert.ToString(value.Value, XmlDateTimeSerializationMode.Utc) : string.Empty;
    }

    /// <summary>
    /// Text with an offset is converted to UTC, and the result has kind Utc.
    /// </summary>
    public static DateTime ToDateTimeFromXml(this string value)
    {
        return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Utc);
    }

    public static DateTime? ToDateTimeNullableFromXml(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Utc);
    }

    /// <summary>
    /// Null is written as an empty string, since an empty array encodes to ""; ToBlobFromXml then
    /// returns an empty array, not null.
    /// </summary>
    public static string ToXmlString(this byte[] value)
    {
        return Convert.ToBase64String(value ?? new byte[0]);
    }

    public static byte[] ToBlobFromXml(this string value)
    {
        return Convert.FromBase64String(value);
    }

    /// <summary>
    /// Keeps the offset in the text instead of converting to UTC.
    /// </summary>
    public static string ToXmlString(this DateTimeOffset value)
    {
        return XmlConvert.ToString(value);
    }

    public static string ToXmlString(this DateTimeOffset? value)
    {
        return value.HasValue ? XmlConvert.ToString(value.Value) : string.Empty;
    }

    public static DateTimeOffset ToDateTimeOffsetFromXml(this string value)
    {
        return XmlConvert.ToDateTimeOffset(value);
    }

    public static DateTimeOffset? ToDateTimeOffsetNullableFromXml(this string value)
    {
        return string.IsNullOrEmpty(value) ? null : XmlConvert.ToDateTimeOffset(value);
    }
    #endregion

    /// <summary>
    /// Rejects NaN and both infinities; any finite double, zero and negatives included, counts as
    /// valid.
    /// </summary>
    public static bool IsValidNumber(this double value)
    {
        return !(double.IsInfinity(value) || double.IsNaN(value));
    }

    /// <summary>
    /// A null array or no arguments counts as valid, so IsValidNumber() returns true.
    /// </summary>
    public static bool IsValidNumber(params double[] values)
    {
        if (values == null || values.Length == 0)
            return true;
        return values.All(x => x.IsValidNumber());
    }

    public static bool IsValidNumberNotNull(this double? value)
    {
        if (!value.HasValue)
            return false;
        return value.Value.IsValidNumber();
    }

    /// <summary>
    /// An int cannot be NaN or infinite, so only null fails.
    /// </summary>
    public static bool IsValidNumberNotNull(this int? value)
    {
        if (!value.HasValue)
            return false;
        return true;
    }

    /// <summary>
    /// Only the millisecond field is removed; sub-millisecond ticks stay, e.g. 10:00:00.0005 has
    /// Millisecond 0 and returns unchanged.
    /// </summary>
    public static DateTime RoundToWithoutMilliseconds(this DateTime dateTime, bool roundUp)
    {
        if (dateTime.Millisecond == 0)
            return dateTime;

        // Rounding up moves to the next whole second, e.g. 10:00:59.250 becomes 10:01:00.
        if (roundUp)
            return dateTime.AddMilliseconds(-dateTime.Millisecond).AddSeconds(1);

        return dateTime.AddMilliseconds(-dateTime.Millisecond);
    }
}
