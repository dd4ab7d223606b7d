// Stand-in for SQL Server (a host program): the T-SQL built-ins SQLite lacks, registered on each
// session's SQLite connection as tsql_* functions; LIKE is T-SQL's (case-insensitive, [] classes).
// Values come and go as SQLite stores them (see Values.cs).
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn.Engine;

public static class Functions
{
    public static void Register(Session session, SqliteConnection c)
    {
        // An error inside a function fails SQLite's statement; the session reports the SqlError itself.
        Func<object[], object> Guard(Func<object[], object> f) => args =>
        {
            try { return f(args); }
            catch (SqlError e) { session.PendingError = e; throw; }
        };
        void Add(string name, Func<object[], object> f, bool deterministic = true) => c.CreateFunction(name, Guard(f), deterministic);

        Add("like", a => Values.Like(Text(a[1]), Text(a[0]), a.Length > 2 && Text(a[2]) is { Length: > 0 } e ? e[0] : null) ? 1L : 0L);
        Add("tsql_getdate", _ => Values.ToStorage(DateTime.Now), false);
        Add("tsql_getutcdate", _ => Values.ToStorage(DateTime.UtcNow), false);
        Add("tsql_newid", _ => Values.ToStorage(Guid.NewGuid()), false);
        Add("tsql_dateadd", a => a[1] == null || a[2] == null ? null : Values.ToStorage(DateAdd(Text(a[0]), Convert.ToDouble(a[1]), Values.ToDateTime(a[2]))));
        Add("tsql_datediff", a => a[1] == null || a[2] == null ? null : DateDiff(Text(a[0]), Values.ToDateTime(a[1]), Values.ToDateTime(a[2])));
        Add("tsql_cast", a => Values.ToStorage(Values.FromStorage(a[0], ParseType(Text(a[1])))));
        Add("tsql_nonzero", a => a[0] is long l && l == 0 || a[0] is double d && d == 0
            ? throw new SqlError(8134, "Divide by zero error encountered.") : a[0]);
        Add("tsql_charindex", a =>
        {
            if (a[0] == null || a[1] == null) return null;
            int start = a.Length > 2 && a[2] != null ? Math.Max(Convert.ToInt32(a[2]) - 1, 0) : 0;
            string s = Text(a[1]);
            // An empty search string is found at once at the start, so CHARINDEX('', 'abc') gives
            // 1 here, where SQL Server gives 0.
            return start > s.Length ? 0L : (long)(s.IndexOf(Text(a[0]), start, StringComparison.OrdinalIgnoreCase) + 1);
        });
        Add("tsql_quotename", a =>
        {
            string s = Text(a[0]);
            string q = a.Length > 1 && a[1] != null ? Text(a[1]) : "[";
            if (s == null || s.Length > 128) return null;
            return q switch
            {
                "[" or "]" => "[" + s.Replace("]", "]]") + "]",
                "'" => "'" + s.Replace("'", "''") + "'",
                "\"" => "\"" + s.Replace("\"", "\"\"") + "\"",
                _ => null,
            };
        });
        // Only ServerName is answered and every other property gives NULL, while SQL Server
        // returns values for properties such as Edition or ProductVersion.
        Add("tsql_serverproperty", a => string.Equals(Text(a[0]), "ServerName", StringComparison.OrdinalIgnoreCase) ? session.Server.ServerName : null);
        Add("tsql_db_id", a => (long?)(a[0] == null ? session.CurrentDatabase : session.Server.Find(Text(a[0])))?.Id, false);
        Add("tsql_object_id", a => ObjectId(session, Text(a[0]), Text(a[1])), false);
        Add("tsql_object_name", a => a[0] == null ? null : session.CurrentDatabase.ObjectName(Convert.ToInt32(a[0])), false);
        // Only IsUserTable is answered, and any other property gives NULL, unlike SQL Server's
        // OBJECTPROPERTY.
        Add("tsql_objectproperty", a => a[0] == null || !string.Equals(Text(a[1]), "IsUserTable", StringComparison.OrdinalIgnoreCase) ? null
            : session.CurrentDatabase.ObjectName(Convert.ToInt32(a[0])) is string n && session.CurrentDatabase.Table(n) != null ? 1L : 0L, false);
        Add("tsql_col_length", a =>
        {
            string[] name = Sql.SplitName(Text(a[0]) ?? "");
            var column = session.FindTable(name.Last())?.Column(Text(a[1]) ?? "");
            return column == null ? null : (long?)ByteLength(column.Type);
        }, false);
        Add("tsql_udf", a => session.CallScalarFunction(Text(a[0]), a.Skip(1).ToArray()), false);

        c.CreateAggregate("tsql_stdevp", (0L, 0.0, 0.0),
            ((long, double, double) acc, object v) => v == null ? acc : (acc.Item1 + 1, acc.Item2 + Convert.ToDouble(v), acc.Item3 + Convert.ToDouble(v) * Convert.ToDouble(v)),
            acc =>
            {
                if (acc.Item1 == 0) return (object)null;
                double mean = acc.Item2 / acc.Item1;
                return Math.Sqrt(Math.Max(acc.Item3 / acc.Item1 - mean * mean, 0));
            });
    }

    private static string Text(object v) => Values.ToText(v);

    /// <summary>Parses a type as SqlType.ToString writes it, e.g. nvarchar(max) or decimal(18,2).</summary>
    public static SqlType ParseType(string text)
    {
        int open = text.IndexOf('(');
        string name = open < 0 ? text : text.Substring(0, open);
        var kind = Enum.Parse<SqlTypeKind>(name, true);
        if (open < 0) return new SqlType(kind);
        var args = text.Substring(open + 1, text.Length - open - 2).Split(',');
        if (kind == SqlTypeKind.Decimal) return SqlType.Decimal(byte.Parse(args[0]), byte.Parse(args[1]));
        return new SqlType(kind, args[0] == "max" ? -1 : int.Parse(args[0]));
    }

    private static long? ObjectId(Session session, string name, string type)
    {
        if (name == null) return null;
        string baseName = Sql.SplitName(name).Last();
        // A #table's id is a negative hash of its name, which .NET randomizes per process, and the
        // type argument is ignored; SQL Server returns the table's object id in tempdb.
        if (baseName.StartsWith('#')) return session.FindTable(baseName) is TableDef t ? -Math.Abs((long)baseName.GetHashCode()) : null;
        return session.CurrentDatabase.ObjectId(baseName, type?.Trim().ToUpperInvariant());
    }

    /// <summary>
    /// date counts 4 bytes here, whereas SQL Server's COL_LENGTH gives 3 for a date column.
    /// </summary>
    private static int ByteLength(SqlType t) => t.Kind switch
    {
        SqlTypeKind.NVarChar or SqlTypeKind.NChar => t.Length < 0 ? -1 : t.Length * 2,
        SqlTypeKind.VarChar or SqlTypeKind.Char or SqlTypeKind.VarBinary => t.Length,
        SqlTypeKind.Bit or SqlTypeKind.TinyInt => 1,
        SqlTypeKind.SmallInt => 2,
        SqlTypeKind.Int or SqlTypeKind.Real or SqlTypeKind.Date => 4,
        SqlTypeKind.UniqueIdentifier => 16,
        SqlTypeKind.Decimal => t.Precision <= 9 ? 5 : t.Precision <= 19 ? 9 : t.Precision <= 28 ? 13 : 17,
        _ => 8,
    };

    private static string Part(string part) => part switch
    {
        "yy" or "yyyy" => "year", "qq" or "q" => "quarter", "mm" or "m" => "month", "dd" or "d" => "day",
        "wk" or "ww" => "week", "hh" => "hour", "mi" or "n" => "minute", "ss" or "s" => "second", "ms" => "millisecond",
        "dy" or "y" => "dayofyear", "dw" => "weekday", _ => part,
    };

    private static DateTime DateAdd(string part, double n, DateTime d)
    {
        int i = (int)Math.Truncate(n);
        return Values.RoundDateTime(Part(part) switch
        {
            "year" => d.AddYears(i),
            "quarter" => d.AddMonths(3 * i),
            "month" => d.AddMonths(i),
            "day" or "dayofyear" or "weekday" => d.AddDays(i),
            "week" => d.AddDays(7 * i),
            "hour" => d.AddHours(i),
            "minute" => d.AddMinutes(i),
            "second" => d.AddSeconds(i),
            "millisecond" => d.AddMilliseconds(i),
            _ => throw new SqlError(155, $"'{part}' is not a recognized dateadd option."),
        });
    }

    /// <summary>DATEDIFF counts the boundaries of the part crossed between the two times.</summary>
    private static long DateDiff(string part, DateTime a, DateTime b) => Part(part) switch
    {
        "year" => b.Year - a.Year,
        "quarter" => (b.Year * 4 + (b.Month - 1) / 3) - (a.Year * 4 + (a.Month - 1) / 3),
        "month" => (b.Year * 12 + b.Month) - (a.Year * 12 + a.Month),
        "day" or "dayofyear" or "weekday" => (long)(b.Date - a.Date).TotalDays,
        "week" => (long)((b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).TotalDays / 7),
        "hour" => (long)(Trunc(b, TimeSpan.TicksPerHour) - Trunc(a, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour,
        "minute" => (long)(Trunc(b, TimeSpan.TicksPerMinute) - Trunc(a, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute,
        "second" => (long)(Trunc(b, TimeSpan.TicksPerSecond) - Trunc(a, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond,
        "millisecond" => (long)(b - a).TotalMilliseconds,
        _ => throw new SqlError(155, $"'{part}' is not a recognized datediff option."),
    };

    private static long Trunc(DateTime d, long unit) => d.Ticks - d.Ticks % unit;
}
