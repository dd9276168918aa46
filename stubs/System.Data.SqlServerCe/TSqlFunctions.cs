// Part of the SQL Server Compact stand-in: the T-SQL functions, as SQLite functions, and the value conversions.
namespace System.Data.SqlServerCe
{
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using Microsoft.Data.Sqlite;

    /// <summary>
    /// The T-SQL functions the data layer's SQL calls, registered on every SQLite connection.
    /// Dates are stored as text in <see cref="TSqlValues.DateFormat"/>, so they compare in order.
    /// </summary>
    internal static class TSqlFunctions
    {
        private static readonly DateTime Zero = new DateTime(1900, 1, 1);

        public static void Register(SqliteConnection connection)
        {
            connection.CreateFunction("newid", () => Guid.NewGuid().ToString());
            connection.CreateFunction("getdate", () => TSqlValues.FormatDate(DateTime.Now));
            connection.CreateFunction("getutcdate", () => TSqlValues.FormatDate(DateTime.UtcNow));
            connection.CreateFunction<object, object, object>("tsql_add", (a, b) => Add(Null(a), Null(b)));
            connection.CreateFunction("tsql_convert", (object[] a) => TSqlValues.Convert((string)a[0], a[1], a.Length > 2 && a[2] != null ? System.Convert.ToInt32(a[2]) : (int?)null));
            connection.CreateFunction<object, object>("len", s => s == null ? null : (object)(long)Str(s).TrimEnd(' ').Length);
            connection.CreateFunction("charindex", (object[] a) => a[0] == null || a[1] == null ? null : (object)(long)(Str(a[1]).IndexOf(Str(a[0]), a.Length > 2 ? Math.Max(0, System.Convert.ToInt32(a[2]) - 1) : 0, StringComparison.OrdinalIgnoreCase) + 1));
            connection.CreateFunction<object, object>("soundex", s => s == null ? null : Soundex(Str(s)));
            // The count goes through Convert.ToInt32 on a double, which rounds to the nearest
            // whole number with ties going to even. So 1.5 days adds 2 here, while SQL Server
            // drops the fraction and adds 1.
            connection.CreateFunction<string, object, object, object>("dateadd", (part, n, d) => n == null || d == null ? null : TSqlValues.FormatDate(DateAdd(part, System.Convert.ToInt32(System.Convert.ToDouble(n, CultureInfo.InvariantCulture)), TSqlValues.ToDate(d))));
            connection.CreateFunction<string, object, object, object>("datediff", (part, a, b) => a == null || b == null ? null : (object)DateDiff(part, TSqlValues.ToDate(a), TSqlValues.ToDate(b)));
            connection.CreateFunction<string, object, object>("datepart", (part, d) => d == null ? null : (object)DatePart(part, TSqlValues.ToDate(d)));
        }

        private static object Null(object value) => value is DBNull ? null : value;

        private static string Str(object value) => System.Convert.ToString(value, CultureInfo.InvariantCulture);

        /// <summary>T-SQL '+': strings (and binaries) are joined, numbers added.</summary>
        private static object Add(object a, object b)
        {
            if (a == null || b == null)
            {
                return null;
            }

            if (a is string && b is string)
            {
                return (string)a + (string)b;
            }

            if (a is byte[] && b is byte[])
            {
                return ((byte[])a).Concat((byte[])b).ToArray();
            }

            if (a is long && b is long)
            {
                return (long)a + (long)b;
            }

            return System.Convert.ToDouble(a, CultureInfo.InvariantCulture) + System.Convert.ToDouble(b, CultureInfo.InvariantCulture);
        }

        private static string Part(string part)
        {
            switch (part.ToLowerInvariant())
            {
                case "yy": case "yyyy": return "year";
                case "qq": case "q": return "quarter";
                case "mm": case "m": return "month";
                case "dy": case "y": return "dayofyear";
                case "dd": case "d": return "day";
                case "wk": case "ww": return "week";
                case "dw": case "w": return "weekday";
                case "hh": return "hour";
                case "mi": case "n": return "minute";
                case "ss": case "s": return "second";
                case "ms": return "millisecond";
                default: return part.ToLowerInvariant();
            }
        }

        private static DateTime DateAdd(string part, int n, DateTime d)
        {
            switch (Part(part))
            {
                case "year": return d.AddYears(n);
                case "quarter": return d.AddMonths(3 * n);
                case "month": return d.AddMonths(n);
                case "week": return d.AddDays(7 * n);
                case "hour": return d.AddHours(n);
                case "minute": return d.AddMinutes(n);
                case "second": return d.AddSeconds(n);
                case "millisecond": return d.AddMilliseconds(n);
                // Any part name not matched above adds days, including one that is not a date part
                // at all, whereas SQL Server rejects an unrecognized date part.
                default: return d.AddDays(n);
            }
        }

        /// <summary>Counts the boundaries of the date part crossed between the two dates.</summary>
        private static long DateDiff(string part, DateTime a, DateTime b)
        {
            switch (Part(part))
            {
                case "year": return b.Year - a.Year;
                case "quarter": return (b.Year * 4) + ((b.Month - 1) / 3) - (a.Year * 4) - ((a.Month - 1) / 3);
                case "month": return (b.Year * 12) + b.Month - (a.Year * 12) - a.Month;
                case "week": return Weeks(b) - Weeks(a);
                case "hour": return Ticks(b, TimeSpan.TicksPerHour) - Ticks(a, TimeSpan.TicksPerHour);
                case "minute": return Ticks(b, TimeSpan.TicksPerMinute) - Ticks(a, TimeSpan.TicksPerMinute);
                case "second": return Ticks(b, TimeSpan.TicksPerSecond) - Ticks(a, TimeSpan.TicksPerSecond);
                case "millisecond": return Ticks(b, TimeSpan.TicksPerMillisecond) - Ticks(a, TimeSpan.TicksPerMillisecond);
                // Unmatched part names, unknown ones included, count days here instead of raising
                // the error SQL Server gives.
                default: return (long)(b.Date - a.Date).TotalDays;
            }
        }

        private static long DatePart(string part, DateTime d)
        {
            switch (Part(part))
            {
                case "year": return d.Year;
                case "quarter": return ((d.Month - 1) / 3) + 1;
                case "month": return d.Month;
                case "dayofyear": return d.DayOfYear;
                case "week": return ((d.DayOfYear + (int)new DateTime(d.Year, 1, 1).DayOfWeek - 1) / 7) + 1;
                case "weekday": return (int)d.DayOfWeek + 1;
                case "hour": return d.Hour;
                case "minute": return d.Minute;
                case "second": return d.Second;
                case "millisecond": return d.Millisecond;
                // An unknown part name gives the day of the month, where SQL Server raises an
                // error.
                default: return d.Day;
            }
        }

        /// <summary>Weeks start on Sunday; 1899-12-31 was one.</summary>
        private static long Weeks(DateTime d) => (long)Math.Floor((d.Date - Zero.AddDays(-1)).TotalDays / 7);

        private static long Ticks(DateTime d, long unit) => d.Ticks / unit;

        private static string Soundex(string s)
        {
            const string Codes = "01230120022455012623010202";
            var letters = s.ToUpperInvariant().Where(c => c >= 'A' && c <= 'Z').ToArray();
            if (letters.Length == 0)
            {
                return string.Empty;
            }

            var result = new StringBuilder().Append(letters[0]);
            char last = Codes[letters[0] - 'A'];
            foreach (var c in letters.Skip(1))
            {
                char code = Codes[c - 'A'];
                if (code != '0' && code != last)
                {
                    result.Append(code);
                }

                if (c != 'H' && c != 'W')
                {
                    last = code;
                }
            }

            return result.ToString().PadRight(4, '0').Substring(0, 4);
        }
    }

    /// <summary>How T-SQL values are stored in SQLite and read back as the column's type.</summary>
    internal static class TSqlValues
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        private static readonly Regex GuidText = new Regex("^[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}$");

        private static readonly Regex DateText = new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$");

        private static readonly DateTime Zero = new DateTime(1900, 1, 1);

        public static string BaseType(string type)
        {
            var name = type.Split('(')[0].Trim().Trim('[', ']', ' ', '\t', '\r', '\n').ToLowerInvariant();
            return name;
        }

        /// <summary>The numbers in a type's parentheses: length, or precision and scale.</summary>
        public static int[] TypeSize(string type)
        {
            int open = type.IndexOf('(');
            if (open < 0)
            {
                switch (BaseType(type))
                {
                    case "ntext": return new[] { 536870911 };
                    case "image": return new[] { 1073741823 };
                    case "nvarchar": case "nchar": case "binary": case "varbinary": return new[] { 1 };
                    default: return null;
                }
            }

            return type.Substring(open + 1).TrimEnd(')', ' ').Split(',').Select(n => n.Trim().Equals("max", StringComparison.OrdinalIgnoreCase) ? int.MaxValue : int.Parse(n, CultureInfo.InvariantCulture)).ToArray();
        }

        public static bool IsText(string baseType) => baseType == "nvarchar" || baseType == "nchar" || baseType == "ntext" || baseType == "varchar" || baseType == "char" || baseType == "text";

        public static bool IsBinary(string baseType) => baseType == "binary" || baseType == "varbinary" || baseType == "image" || baseType == "rowversion" || baseType == "timestamp";

        public static bool IsDate(string baseType) => baseType == "datetime" || baseType == "smalldatetime" || baseType == "date" || baseType == "datetime2";

        public static string FormatDate(DateTime value) => value.ToString(DateFormat, CultureInfo.InvariantCulture);

        /// <summary>A parameter value as SQLite stores it.</summary>
        public static object ToSqlite(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case Guid g: return g.ToString();
                case bool b: return b ? 1L : 0L;
                case DateTime d: return FormatDate(d);
                case DateTimeOffset d: return FormatDate(d.DateTime);
                case decimal m: return (double)m;
                case Enum e: return System.Convert.ToInt64(e, CultureInfo.InvariantCulture);
                case char c: return c.ToString();
                case TimeSpan t: return t.ToString();
            }

            return value;
        }

        /// <summary>
        /// A stored value as the type the column was declared with; the value of an expression
        /// (no declared type) comes back as T-SQL gives it: whole numbers as int where they fit,
        /// Guid-shaped text as Guid, dates in the stored form as DateTime.
        /// </summary>
        public static object FromSqlite(string declaredType, object value)
        {
            var type = BaseType(declaredType ?? string.Empty);
            switch (type)
            {
                case "uniqueidentifier": return ToGuid(value);
                case "bit": return ToBool(value);
                case "int": return System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case "smallint": return System.Convert.ToInt16(value, CultureInfo.InvariantCulture);
                case "tinyint": return System.Convert.ToByte(value, CultureInfo.InvariantCulture);
                case "bigint": return System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case "numeric": case "decimal": case "money": case "smallmoney": return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                case "float": return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case "real": return value is double ? (object)System.Convert.ToSingle(value, CultureInfo.InvariantCulture) : value;
                case "integer": case "text": case "blob": case "": break;
                default:
                    if (IsDate(type))
                    {
                        return ToDate(value);
                    }

                    if (IsBinary(type))
                    {
                        return value is long ? ToBytes((long)value, 8) : value;
                    }

                    return IsText(type) && !(value is string) ? System.Convert.ToString(value, CultureInfo.InvariantCulture) : value;
            }

            if (value is long l && l >= int.MinValue && l <= int.MaxValue)
            {
                return (int)l;
            }

            if (value is string s && GuidText.IsMatch(s))
            {
                return Guid.Parse(s);
            }

            return value is string d && DateText.IsMatch(d) ? (object)ToDate(d) : value;
        }

        public static Type FieldType(string declaredType)
        {
            var type = BaseType(declaredType ?? string.Empty);
            switch (type)
            {
                case "uniqueidentifier": return typeof(Guid);
                case "bit": return typeof(bool);
                case "int": return typeof(int);
                case "smallint": return typeof(short);
                case "tinyint": return typeof(byte);
                case "bigint": return typeof(long);
                case "numeric": case "decimal": case "money": case "smallmoney": return typeof(decimal);
                case "float": return typeof(double);
            }

            return IsDate(type) ? typeof(DateTime) : IsBinary(type) ? typeof(byte[]) : IsText(type) ? typeof(string) : null;
        }

        /// <summary>CONVERT(type, value, style) and CAST(value AS type), giving SQLite's stored form.</summary>
        public static object Convert(string type, object value, int? style)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }

            var baseType = BaseType(type);
            var size = TypeSize(type);
            switch (baseType)
            {
                case "uniqueidentifier": return ToGuid(value).ToString();
                case "bit": return ToBool(value) ? 1L : 0L;
                // The value goes through double and is truncated toward zero, with no range check
                // for the target type. So '1.5' gives 1 and 3000000000 passes as an int, where SQL
                // Server raises a conversion or overflow error.
                case "int": case "smallint": case "tinyint": case "bigint": return (long)System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case "float": case "real": return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case "numeric": case "decimal": case "money": case "smallmoney":
                    // The arithmetic is in double and keeps at most 15 decimals. A value needing
                    // more digits than a double holds loses some, unlike SQL Server's decimal,
                    // which keeps up to 38.
                    return Math.Round(System.Convert.ToDouble(value, CultureInfo.InvariantCulture), Math.Min(15, size?.ElementAtOrDefault(1) ?? (baseType == "money" ? 4 : 0)), MidpointRounding.AwayFromZero);
                case "time": return ToDate(value, style).ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            }

            if (IsDate(baseType))
            {
                return FormatDate(ToDate(value, style));
            }

            if (IsBinary(baseType))
            {
                // A byte array comes back at its own length. SQL Server would cut it to the
                // declared size, and pad it with zeros for binary(n).
                return value is byte[] ? value : value is long ? ToBytes((long)value, size?[0] ?? 8) : (object)Encoding.Unicode.GetBytes(System.Convert.ToString(value, CultureInfo.InvariantCulture));
            }

            var text = value is string s && style != null && IsDateText(s) ? FormatStyle(ToDate(s), style.Value) : value is double dbl ? dbl.ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(value, CultureInfo.InvariantCulture);
            int length = type.Contains("(") ? size[0] : 30;
            return text.Length > length ? text.Substring(0, length) : text;
        }

        public static Guid ToGuid(object value) => value is Guid g ? g : value is byte[] b ? new Guid(b) : Guid.Parse(System.Convert.ToString(value, CultureInfo.InvariantCulture));

        public static DateTime ToDate(object value) => ToDate(value, null);

        public static byte[] ToBytes(long value, int length)
        {
            var bytes = new byte[length];
            for (int i = length - 1; i >= 0 && i >= length - 8; i--, value >>= 8)
            {
                bytes[i] = (byte)value;
            }

            return bytes;
        }

        private static bool ToBool(object value)
        {
            if (value is string s)
            {
                return bool.TryParse(s, out var b) ? b : double.Parse(s, CultureInfo.InvariantCulture) != 0;
            }

            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
        }

        private static bool IsDateText(string s) => s.Length >= 10 && s[4] == '-' && s[7] == '-' && char.IsDigit(s[0]);

        /// <summary>A date from stored text, a T-SQL style, or a number of days since 1900-01-01.</summary>
        private static DateTime ToDate(object value, int? style)
        {
            switch (value)
            {
                case DateTime d: return d;
                case long l: return Zero.AddDays(l);
                case double d: return Zero.AddDays(d);
            }

            var text = System.Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            string[] formats;
            switch (style % 100)
            {
                case 1: formats = new[] { "MM/dd/yyyy", "MM/dd/yy" }; break;
                case 3: formats = new[] { "dd/MM/yyyy", "dd/MM/yy" }; break;
                case 4: formats = new[] { "dd.MM.yyyy", "dd.MM.yy", "dd.MM.yyyy HH:mm:ss", "dd.MM.yyyy HH:mm" }; break;
                case 11: formats = new[] { "yyyy/MM/dd" }; break;
                case 8: formats = new[] { "HH:mm:ss", "HH:mm" }; break;
                default: formats = new string[0]; break;
            }

            if (DateTime.TryParseExact(text, formats.Concat(new[] { "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd", "yyyyMMdd", "yyyyMMdd HH:mm:ss" }).ToArray(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
            {
                return result;
            }

            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        private static string FormatStyle(DateTime d, int style)
        {
            switch (style)
            {
                case 101: return d.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                case 103: return d.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                case 104: return d.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
                case 108: return d.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                case 111: return d.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                case 112: return d.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                case 126: return d.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
                case 120: return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                default: return d.ToString(DateFormat, CultureInfo.InvariantCulture);
            }
        }
    }
}
