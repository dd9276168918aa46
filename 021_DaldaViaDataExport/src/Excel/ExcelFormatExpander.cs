using System;
using System.Globalization;
using System.Text;

namespace DaldaVia.Data.Export.Excel
{
    /// <summary>
    /// Util for expanding format strings to Excel style.
    /// </summary>
    public static class ExcelFormatExpander
    {
        /// <summary>
        /// Provides a format preparation which does not affect the datetime formatting.
        /// This means, the <paramref name="dateTime"/> will be passed on to excel without any kind of modification (even maintaining its <see cref="DateTimeKind"/>).
        /// </summary>
        /// <param name="dateTime">The date to format.</param>
        /// <returns>The unaffected <paramref name="dateTime"/>.</returns>
        public static DateTime PrepareNoOperation(DateTime dateTime) => dateTime;

        /// <summary>
        /// Provides a format preparation function which converts the <paramref name="dateTime"/> to an UTC representation before giving it to excel, to ensure correct display.
        /// </summary>
        /// <param name="dateTime">The date to format.</param>
        /// <returns>The ToUniversalTime() version of the <paramref name="dateTime"/>.</returns>
        public static DateTime ToUtcFirst(DateTime dateTime) => dateTime.ToUniversalTime();

        /// <summary>
        /// Expands a codeded date/time <see cref="CultureInfo"/> formatted string to Excel style.
        /// </summary>
        /// <param name="format">The <see cref="CultureInfo"/>-format string to expand.</param>
        /// <param name="cultureInfo">The <see cref="CultureInfo"/> used.</param>
        /// <param name="excelDateFormatId">One of the offical Excel date format IDs (separator and decimal place specific), or '-1' if not possible.</param>
        /// <returns>The expanded format string, or <see langword="null"/> if <paramref name="excelDateFormatId"/> is set.</returns>
        public static string GetExpandedDateTimeFormat(string format, CultureInfo cultureInfo, out int excelDateFormatId)
        {
            // Null or empty is rejected before the Length switch, so a single character always
            // reaches the switch.
            if (string.IsNullOrEmpty(format)) throw new ArgumentException(nameof(format));
            excelDateFormatId = -1;
            // Only one-character standard specifiers are mapped; any longer string is treated as a
            // custom pattern and returned unchanged with id -1.
            if (format.Length == 1)
            {
                switch (format)
                {
                    case "d":
                    case "D":
                        // please note that there are dynamic, regional depdending formats available for 'd' and 'D'
                        excelDateFormatId = 14;
                        // Returning null signals that the caller should use excelDateFormatId
                        // rather than a format string.
                        return null;
                    case "t":
                        excelDateFormatId = 20;
                        return null;
                    case "T":
                        excelDateFormatId = 21;
                        return null;
                    case "f":
                    case "F":
                    case "g":
                    case "G":
                        // "f" and "F" are the same as they are differently seperated with whitespace vs. coma.
                        // They represent a combination of both single dates and time spans ('d/'D' and 't/'T)
                        // As data time format ids have not been compatible/added in the past, choosing 22 for legacy support.
                        // It was decided by the team that using "d/D + t/T" is the better option but would break backwards compat.
                        excelDateFormatId = 22;
                        return null;
                    case "m":
                    case "M":
                        excelDateFormatId = 16;
                        return null;
                    case "r":
                    case "R":
                        // 'r', 'R', 'u' and 'U' throw instead of falling back, so callers must
                        // handle NotSupportedException as well as ArgumentException.
                        throw new NotSupportedException("format specified 'r'/'R' is not supported.");
                    case "s":
                        // it appears that there is no official(?) no fixed Excel format id
                        return cultureInfo.DateTimeFormat.SortableDateTimePattern;
                    case "u":
                    case "U":
                        throw new NotSupportedException("format specified 'u'/'U' is not supported.");
                    case "y":
                    case "Y":
                        excelDateFormatId = 17;
                        return null;
                    default:
                        // Other single characters, including lowercase 'o', reach this and throw
                        // rather than passing through.
                        throw new ArgumentException("Unknown format");

                }
            }
            else return format;
        }

        /// <summary>
        /// Expands a codeded number <see cref="CultureInfo"/> formatted string to Excel style.
        /// </summary>
        /// <param name="format">The <see cref="CultureInfo"/>-format string to expand.</param>
        /// <param name="cultureInfo">The <see cref="CultureInfo"/> used.</param>
        /// <param name="excelNumberFormatId">One of the offical Excel number format IDs (separator and decimal place specific), or '-1' if not possible.</param>
        /// <returns>The expanded format string, or <see langword="null"/> if <paramref name="excelNumberFormatId"/> is set.</returns>
        public static string GetExpandedNumberFormat(string format, CultureInfo cultureInfo, out int excelNumberFormatId)
        {
            if (string.IsNullOrEmpty(format)) throw new ArgumentException(nameof(format));
            // Prefix checks run in this order and the first match wins, so the letter alone
            // decides the family; the remainder is only read as a decimal count.
            if (format.StartsWith("c") || format.StartsWith("C") || format.StartsWith("n") || format.StartsWith("N"))
            {
                if (format.Length > 1)
                {
                    // "N3" gives decimals 3; "N-1" parses to -1 and is handled like zero decimals;
                    // a non-numeric suffix returns the format unchanged.
                    if (int.TryParse(format.Substring(1), out var decimals))
                    {
                        // Zero or negative decimals map to id 3 (thousands, no decimals); exactly
                        // 2, or no digits at all, map to id 4.
                        if (decimals > 0)
                        {
                            if (decimals == 2)
                            {
                                excelNumberFormatId = 4;
                                return null;
                            }
                            else
                            {
                                // For other counts a pattern is built, e.g. "N3" gives
                                // "#,##0.000".
                                var excelFormat = new StringBuilder("#,##0.");
                                // A very large count produces an equally long string of zeros, as
                                // nothing caps decimals.
                                for (var iDecimal = 0; iDecimal < decimals; iDecimal++)
                                {
                                    excelFormat.Append('0');
                                }
                                excelNumberFormatId = -1;
                                return excelFormat.ToString();
                            }
                        }
                        else
                        {
                            excelNumberFormatId = 3;
                            return null;
                        }
                    }
                    else
                    {
                        excelNumberFormatId = -1;
                        return format;
                    }
                }
                else
                {
                    excelNumberFormatId = 4;
                    return null;
                }
            }
            // Reached only when no earlier prefix matched; every 'd'/'D' format throws regardless
            // of suffix.
            if (format.StartsWith("d") || format.StartsWith("D"))
                // Note that the fact the below is not supported is also true for NumberFormatInfo.CurrencyDecimalSeparator,
                // because .ToString("D2") is also not supported and therefore still has unsupported behavior.
                throw new NotSupportedException("the format specified 'd'/'D' is not support");
            // Any 'e'/'E' format maps to id 11; a precision suffix such as "E5" is ignored.
            if (format.StartsWith("e") || format.StartsWith("E"))
            {
                excelNumberFormatId = 11;
                return null;
            }
            // Same shape as the 'c'/'n' branch without thousands separators: "F3" gives "0.000",
            // "F0" id 1, "F" and "F2" id 2.
            if (format.StartsWith("f") || format.StartsWith("F"))
            {
                if (format.Length > 1)
                {
                    if (int.TryParse(format.Substring(1), out var decimals))
                    {
                        if (decimals > 0)
                        {
                            if (decimals == 2)
                            {
                                excelNumberFormatId = 2;
                                return null;
                            }
                            else
                            {
                                var excelFormat = new StringBuilder("0.");
                                for (var iDecimal = 0; iDecimal < decimals; iDecimal++)
                                {
                                    excelFormat.Append('0');
                                }
                                excelNumberFormatId = -1;
                                return excelFormat.ToString();
                            }
                        }
                        else
                        {
                            excelNumberFormatId = 1;
                            return null;
                        }
                    }
                    else
                    {
                        excelNumberFormatId = -1;
                        return format;
                    }
                }
                else
                {
                    excelNumberFormatId = 2;
                    return null;
                }
            }
            // Any 'g'/'G' format, with or without a suffix, becomes id 2, i.e. two fixed decimals.
            if (format.StartsWith("g") || format.StartsWith("G"))
            {
                // has to be handled as it is not properly supported during FormatService
                // formatting is actually es-ES: "#.00"
                excelNumberFormatId = 2;
                return null;
            }
            // "P3" gives "0.000 %"; "P0" maps to id 9, and "P" or "P2" to id 10.
            if (format.StartsWith("p") || format.StartsWith("P"))
            {
                if (format.Length > 1)
                {
                    if (int.TryParse(format.Substring(1), out var decimals))
                    {
                        if (decimals > 0)
                        {
                            if (decimals == 2)
                            {
                                excelNumberFormatId = 10;
                                return null;
                            }
                            else
                            {
                                var excelFormat = new StringBuilder("0.");
                                for (var iDecimal = 0; iDecimal < decimals; iDecimal++)
                                {
                                    excelFormat.Append('0');
                                }
                                excelFormat.Append(" %");
                                excelNumberFormatId = -1;
                                return excelFormat.ToString();
                            }
                        }
                        else
                        {
                            excelNumberFormatId = 9;
                            return null;
                        }
                    }
                    else
                    {
                        excelNumberFormatId = -1;
                        return format;
                    }
                }
                else
                {
                    excelNumberFormatId = 10;
                    return null;
                }
            }
            if (format.StartsWith("r") || format.StartsWith("R"))
                // Note that the fact the below is not supported is also true for NumberFormatInfo.NaNSymbol,
                // because .ToString("R") is also not supported and therefore still has unsupported behavior.
                throw new NotSupportedException("the format specified 'r'/'R' is not supported");
            if (format.StartsWith("x") || format.StartsWith("X"))
                throw new NotSupportedException("the format specified 'x'/'X' is not supported"); // hex printing generally not supported
            // Anything unmatched is returned as a custom pattern, including strings the caller may
            // not have meant as one.
            excelNumberFormatId = -1;
            return format;
        }
    }
}
