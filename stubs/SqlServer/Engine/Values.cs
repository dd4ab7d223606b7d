// Stand-in for SQL Server (a host program): values as T-SQL types hold them, as SQLite stores them,
// and the conversions between the two. SQLite stores integers and bits as INTEGER, float, real,
// decimal and money as REAL, dates as TEXT 'yyyy-MM-dd HH:mm:ss.fff' (so they sort and compare as
// text), strings as TEXT, uniqueidentifier as upper-case TEXT, varbinary as BLOB.
using System.Globalization;
using System.Text;

namespace SqlServerStandIn.Engine;

public static class Values
{
    public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
    public static readonly DateTime BaseDate = new(1900, 1, 1);
    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>A datetime rounded to SQL Server's 1/300 second.</summary>
    public static DateTime RoundDateTime(DateTime d)
    {
        long ticks300 = (long)Math.Round((d.Ticks % TimeSpan.TicksPerDay) * 300.0 / TimeSpan.TicksPerSecond, MidpointRounding.AwayFromZero);
        return d.Date.AddTicks((long)Math.Round(ticks300 * (double)TimeSpan.TicksPerSecond / 300.0 / TimeSpan.TicksPerMillisecond) * TimeSpan.TicksPerMillisecond);
    }

    /// <summary>A .NET value of the type given, as SQLite stores it.</summary>
    public static object ToStorage(object value, SqlType type = null)
    {
        switch (value)
        {
            case null: case DBNull: return null;
            case bool b: return b ? 1L : 0L;
            case byte or short or int or long: return Convert.ToInt64(value);
            case float f: return (double)f;
            case double: return value;
            case decimal m: return (double)m;
            case DateTime d: return (type?.Kind == SqlTypeKind.Date ? d.Date : RoundDateTime(d)).ToString(DateFormat, Inv);
            case Guid g: return g.ToString("D").ToUpperInvariant();
            case string or byte[]: return value;
            default: return value.ToString();
        }
    }

    /// <summary>
    /// A stored (or computed) SQLite value as the T-SQL type gives it, converting as SQL Server
    /// converts: float to int truncates, strings are parsed, and a failed conversion is error 245 or 241.
    /// </summary>
    public static object FromStorage(object v, SqlType type)
    {
        if (v == null || v is DBNull) return null;
        try
        {
            switch (type.Kind)
            {
                case SqlTypeKind.Bit:
                    return v switch
                    {
                        long l => l != 0,
                        double d => d != 0,
                        bool b => b,
                        string s => ParseBit(s),
                        _ => Convert.ToBoolean(v, Inv),
                    };
                case SqlTypeKind.TinyInt: return checked((byte)ToInt64(v, type));
                case SqlTypeKind.SmallInt: return checked((short)ToInt64(v, type));
                case SqlTypeKind.Int: return checked((int)ToInt64(v, type));
                case SqlTypeKind.BigInt: return ToInt64(v, type);
                case SqlTypeKind.Float: return ToDouble(v, type);
                case SqlTypeKind.Real: return (float)ToDouble(v, type);
                // Decimal goes through double here, so only about 15 to 17 significant digits
                // survive and the type's precision is never checked; SQL Server's decimal keeps up
                // to 38 digits and raises an arithmetic overflow when a value exceeds the declared
                // precision.
                case SqlTypeKind.Decimal: return Math.Round((decimal)ToDouble(v, type), type.Scale, MidpointRounding.AwayFromZero);
                case SqlTypeKind.Money: return Math.Round((decimal)ToDouble(v, type), 4, MidpointRounding.AwayFromZero);
                case SqlTypeKind.DateTime:
                case SqlTypeKind.Date:
                    DateTime dt = ToDateTime(v);
                    return type.Kind == SqlTypeKind.Date ? dt.Date : dt;
                case SqlTypeKind.UniqueIdentifier:
                    if (v is byte[] bytes) return new Guid(bytes);
                    if (Guid.TryParse(v.ToString(), out Guid g)) return g;
                    throw new SqlError(8169, "Conversion failed when converting from a character string to uniqueidentifier.");
                case SqlTypeKind.VarBinary:
                    // In this stub, a number becomes the eight bytes of a long in the host's byte
                    // order, whatever its T-SQL type. SQL Server gives bytes of the value's own
                    // size in big-endian order, so an int 1 converts to 0x00000001 there.
                    return v is byte[] bb ? bb : v is string bs ? Encoding.Unicode.GetBytes(bs) : BitConverter.GetBytes(Convert.ToInt64(v, Inv));
                default:
                    string text = ToText(v);
                    return type.Length > 0 && text.Length > type.Length ? text.Substring(0, type.Length) : text;
            }
        }
        catch (OverflowException)
        {
            throw new SqlError(8115, $"Arithmetic overflow error converting expression to data type {type.Kind.ToString().ToLowerInvariant()}.");
        }
    }

    private static bool ParseBit(string s)
    {
        s = s.Trim();
        if (s.Equals("true", StringComparison.OrdinalIgnoreCase)) return true;
        if (s.Equals("false", StringComparison.OrdinalIgnoreCase)) return false;
        return ToInt64(s, SqlType.Bit) != 0;
    }

    private static long ToInt64(object v, SqlType type)
    {
        switch (v)
        {
            case long l: return l;
            case double d: return checked((long)Math.Truncate(d));
            case string s when long.TryParse(s.Trim(), NumberStyles.Integer, Inv, out long parsed): return parsed;
            case string s:
                throw new SqlError(245, $"Conversion failed when converting the nvarchar value '{s}' to data type {type.Kind.ToString().ToLowerInvariant()}.");
            default: return Convert.ToInt64(v, Inv);
        }
    }

    private static double ToDouble(object v, SqlType type)
    {
        switch (v)
        {
            case double d: return d;
            case long l: return l;
            case string s when double.TryParse(s.Trim(), NumberStyles.Float, Inv, out double parsed): return parsed;
            case string:
                throw new SqlError(8114, $"Error converting data type nvarchar to {type.Kind.ToString().ToLowerInvariant()}.");
            default: return Convert.ToDouble(v, Inv);
        }
    }

    /// <summary>A stored value as datetime: text in one of SQL Server's formats, or days since 1900-01-01.</summary>
    public static DateTime ToDateTime(object v)
    {
        switch (v)
        {
            case DateTime d: return d;
            case long l: return BaseDate.AddDays(l);
            case double d: return RoundDateTime(BaseDate.AddDays(d));
            case string s:
                if (TryParseDateTime(s, out DateTime parsed)) return parsed;
                throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
            default: throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
        }
    }

    private static readonly string[] DateFormats =
    {
        DateFormat, "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyyMMdd HH:mm:ss.fff",
        "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.fff", "yyyy-MM-ddTHH:mm:ss.FFFFFFF",
    };

    public static bool TryParseDateTime(string s, out DateTime value)
    {
        s = s.Trim();
        if (DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.None, out value)
            || DateTime.TryParse(s, Inv, DateTimeStyles.None, out value))
        {
            value = RoundDateTime(value);
            return true;
        }
        return false;
    }

    /// <summary>A value as T-SQL converts it to nvarchar.</summary>
    public static string ToText(object v) => v switch
    {
        null => null,
        string s => s,
        double d => d.ToString("R", Inv),
        float f => f.ToString("R", Inv),
        decimal m => m.ToString(Inv),
        bool b => b ? "1" : "0",
        DateTime dt => $"{dt.ToString("MMM", Inv)} {dt.Day,2} {dt.Year} {(dt.Hour % 12 == 0 ? 12 : dt.Hour % 12),2}:{dt:mm}{(dt.Hour < 12 ? "AM" : "PM")}",
        Guid g => g.ToString("D").ToUpperInvariant(),
        byte[] bytes => Encoding.Unicode.GetString(bytes),
        IFormattable f => f.ToString(null, Inv),
        _ => v.ToString(),
    };

    /// <summary>The type SQL Server would give a value of the .NET type; used where no type was inferred.</summary>
    public static SqlType TypeOfStored(object v) => v switch
    {
        long l when l >= int.MinValue && l <= int.MaxValue => SqlType.Int,
        long => SqlType.BigInt,
        double => SqlType.Float,
        string s => SqlType.NVarChar(s.Length > 4000 ? -1 : 4000),
        byte[] => SqlType.VarBinary(-1),
        _ => SqlType.Int,
    };

    /// <summary>T-SQL's LIKE: case-insensitive, % and _ wildcards, [abc], [a-z] and [^...] classes, an optional escape.</summary>
    public static bool Like(string text, string pattern, char? escape = null)
    {
        if (text == null || pattern == null) return false;
        text = text.TrimEnd();
        return LikeAt(text, 0, pattern.TrimEnd(' '), 0, escape);
    }

    private static bool LikeAt(string t, int ti, string p, int pi, char? escape)
    {
        while (pi < p.Length)
        {
            char c = p[pi];
            if (escape.HasValue && c == escape.Value && pi + 1 < p.Length)
            {
                if (ti >= t.Length || char.ToUpperInvariant(t[ti]) != char.ToUpperInvariant(p[pi + 1])) return false;
                ti++; pi += 2;
                continue;
            }
            if (c == '%')
            {
                for (int k = ti; k <= t.Length; k++)
                    if (LikeAt(t, k, p, pi + 1, escape)) return true;
                return false;
            }
            if (ti >= t.Length) return false;
            if (c == '_') { ti++; pi++; continue; }
            if (c == '[')
            {
                int close = p.IndexOf(']', pi + 1);
                if (close > pi)
                {
                    if (!InClass(t[ti], p.Substring(pi + 1, close - pi - 1))) return false;
                    ti++; pi = close + 1;
                    continue;
                }
            }
            if (char.ToUpperInvariant(t[ti]) != char.ToUpperInvariant(c)) return false;
            ti++; pi++;
        }
        return ti == t.Length;
    }

    private static bool InClass(char ch, string cls)
    {
        bool negate = cls.StartsWith('^');
        if (negate) cls = cls.Substring(1);
        ch = char.ToUpperInvariant(ch);
        bool found = false;
        for (int i = 0; i < cls.Length && !found; i++)
        {
            if (i + 2 < cls.Length && cls[i + 1] == '-')
            {
                found = ch >= char.ToUpperInvariant(cls[i]) && ch <= char.ToUpperInvariant(cls[i + 2]);
                i += 2;
            }
            else found = ch == char.ToUpperInvariant(cls[i]);
        }
        return found != negate;
    }
}
