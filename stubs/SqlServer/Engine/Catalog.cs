// Stand-in for SQL Server (a host program): what a database holds besides its rows. Tables keep
// their T-SQL definitions (column types, nullability, identity, defaults, key constraints);
// procedures and functions keep their text and are parsed when first run.
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn.Engine;

public sealed class ColumnDef
{
    public string Name;
    public SqlType Type;
    public bool Nullable = true;
    public bool Identity;
    /// <summary>The DEFAULT expression as written, or null.</summary>
    public ScalarExpression Default;
}

public sealed class TableDef
{
    public int ObjectId;
    public string Name;
    /// <summary>Its name in SQLite: the table's own, "#t" for a temporary table, "p_X@t" for a table variable.</summary>
    public string StoreName;
    public bool IsTemp;
    /// <summary>How SQL refers to it in SQLite.</summary>
    public string SqliteName => IsTemp ? "temp." + Sql.Quote(StoreName) : Sql.Quote(StoreName);
    public List<ColumnDef> Columns = new();
    public string PrimaryKeyName;
    public List<string> PrimaryKey = new();
    public List<(string Name, List<string> Columns)> Uniques = new();

    public ColumnDef Column(string name) => Columns.Find(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
    public ColumnDef IdentityColumn => Columns.Find(c => c.Identity);

    /// <summary>The T-SQL that makes this table again; the catalog keeps it as the table's definition.</summary>
    public string Script()
    {
        // A declared seed and increment are lost: ColumnFrom keeps only that IDENTITY was given,
        // and this writes IDENTITY(1,1), while SQL Server uses the values declared.
        var parts = Columns.Select(c => $"[{c.Name}] {c.Type}{(c.Identity ? " IDENTITY(1,1)" : "")} {(c.Nullable ? "NULL" : "NOT NULL")}"
            + (c.Default != null ? $" DEFAULT ({Sql.Text(c.Default)})" : "")).ToList();
        if (PrimaryKey.Count > 0)
            parts.Add($"CONSTRAINT [{PrimaryKeyName}] PRIMARY KEY ({string.Join(", ", PrimaryKey.Select(k => "[" + k + "]"))})");
        foreach (var u in Uniques)
            parts.Add($"CONSTRAINT [{u.Name}] UNIQUE ({string.Join(", ", u.Columns.Select(k => "[" + k + "]"))})");
        return $"CREATE TABLE dbo.[{Name}] (\n    {string.Join(",\n    ", parts)}\n)";
    }

    /// <summary>
    /// SQLite's CREATE TABLE: integers and bits INTEGER, approximate and exact numbers REAL, dates,
    /// strings and GUIDs TEXT (strings and GUIDs compare case-insensitively, as SQL Server's default
    /// collation does), varbinary BLOB. An identity column is SQLite's INTEGER PRIMARY KEY
    /// AUTOINCREMENT; a primary key on other columns then becomes a UNIQUE constraint.
    /// </summary>
    public string SqliteCreate()
    {
        var identity = IdentityColumn;
        var parts = new List<string>();
        foreach (var c in Columns)
        {
            string decl = $"{Sql.Quote(c.Name)} {StorageType(c.Type)}";
            if (c == identity) decl += " PRIMARY KEY AUTOINCREMENT";
            else if (!c.Nullable) decl += " NOT NULL";
            // SQLite's NOCASE folds only ASCII letters, so 'É' and 'é' differ here, though SQL
            // Server's case-insensitive collations match them.
            if (c.Type.IsString || c.Type.Kind == SqlTypeKind.UniqueIdentifier) decl += " COLLATE NOCASE";
            parts.Add(decl);
        }
        bool keyIsIdentity = identity != null && PrimaryKey.Count == 1 && string.Equals(PrimaryKey[0], identity.Name, StringComparison.OrdinalIgnoreCase);
        if (PrimaryKey.Count > 0 && !keyIsIdentity)
            parts.Add($"{(identity == null ? "PRIMARY KEY" : "UNIQUE")} ({string.Join(", ", PrimaryKey.Select(Sql.Quote))})");
        foreach (var u in Uniques)
            parts.Add($"UNIQUE ({string.Join(", ", u.Columns.Select(Sql.Quote))})");
        return $"CREATE {(IsTemp ? "TEMP " : "")}TABLE {Sql.Quote(StoreName)} ({string.Join(", ", parts)})";
    }

    /// <summary>
    /// decimal and money are kept as REAL, an 8-byte float, so they are not exact as they are in
    /// SQL Server: past about 15 digits, precision is lost.
    /// </summary>
    public static string StorageType(SqlType t) =>
        t.IsInteger ? "INTEGER" : t.IsNumeric ? "REAL" : t.Kind == SqlTypeKind.VarBinary ? "BLOB" : "TEXT";

    /// <summary>A table definition from CREATE TABLE or DECLARE @t TABLE.</summary>
    public static TableDef From(string name, TableDefinition definition)
    {
        var t = new TableDef { Name = name, StoreName = name };
        foreach (var cd in definition.ColumnDefinitions) t.Columns.Add(ColumnFrom(cd, t));
        // A FOREIGN KEY, CHECK or other table constraint casts to null and AddConstraint drops it,
        // whereas SQL Server enforces it.
        foreach (var constraint in definition.TableConstraints)
            AddConstraint(t, constraint as UniqueConstraintDefinition, null);
        return t;
    }

    public static ColumnDef ColumnFrom(ColumnDefinition cd, TableDef table)
    {
        var c = new ColumnDef
        {
            Name = cd.ColumnIdentifier.Value,
            Type = Types.From(cd.DataType),
            Identity = cd.IdentityOptions != null,
            Default = cd.DefaultConstraint?.Expression,
        };
        // Column CHECK and FOREIGN KEY constraints are passed over here, unlike in SQL Server.
        foreach (var constraint in cd.Constraints)
        {
            if (constraint is NullableConstraintDefinition n) c.Nullable = n.Nullable;
            else if (constraint is UniqueConstraintDefinition u && table != null) AddConstraint(table, u, c.Name);
        }
        if (c.Identity) c.Nullable = false;
        return c;
    }

    private static void AddConstraint(TableDef t, UniqueConstraintDefinition u, string column)
    {
        if (u == null) return;
        var columns = column != null ? new List<string> { column }
            : u.Columns.Select(c => c.Column.MultiPartIdentifier.Identifiers.Last().Value).ToList();
        if (u.IsPrimaryKey)
        {
            t.PrimaryKeyName = u.ConstraintIdentifier?.Value ?? $"PK__{t.Name}";
            t.PrimaryKey = columns;
            foreach (var k in columns) { var c = t.Column(k); if (c != null) c.Nullable = false; }
        }
        else t.Uniques.Add((u.ConstraintIdentifier?.Value ?? $"UQ__{t.Name}_{t.Uniques.Count + 1}", columns));
    }
}

public sealed class IndexDef
{
    public int ObjectId;
    public string Name;
    public string Table;
    public bool Unique;
}

public sealed class ParamDef
{
    public string Name;
    public SqlType Type;
    public ScalarExpression Default;
    public bool IsOutput;
}

/// <summary>A procedure (P) or a scalar (FN), inline table-valued (IF) or multi-statement table-valued (TF) function.</summary>
public sealed class Routine
{
    public int ObjectId;
    public string Name;
    public string Type;
    public string Definition;
    public DateTime Created, Modified;

    private TSqlFragment body;
    public List<ParamDef> Params { get; private set; }
    public IList<TSqlStatement> Statements { get; private set; }
    /// <summary>FN: the return type. IF: the SELECT it returns. TF: the table it fills.</summary>
    public SqlType ReturnType { get; private set; }
    public SelectStatement InlineSelect { get; private set; }
    public DeclareTableVariableBody ReturnTable { get; private set; }

    /// <summary>Parses the definition the first time the routine is needed.</summary>
    public Routine Parse()
    {
        lock (this)
        {
            if (body != null) return this;
            var statement = Sql.ParseSingle(Definition);
            Params = new List<ParamDef>();
            IList<ProcedureParameter> parameters;
            if (statement is ProcedureStatementBody p)
            {
                parameters = p.Parameters;
                Statements = p.StatementList?.Statements ?? new List<TSqlStatement>();
            }
            else if (statement is FunctionStatementBody f)
            {
                parameters = f.Parameters;
                Statements = f.StatementList?.Statements ?? new List<TSqlStatement>();
                switch (f.ReturnType)
                {
                    case ScalarFunctionReturnType s: ReturnType = Types.From(s.DataType); break;
                    case SelectFunctionReturnType s: InlineSelect = s.SelectStatement; break;
                    case TableValuedFunctionReturnType t: ReturnTable = t.DeclareTableVariableBody; break;
                }
            }
            else throw new SqlError(50000, $"The definition of {Name} is not a procedure or function.");
            foreach (var pp in parameters)
                Params.Add(new ParamDef
                {
                    Name = pp.VariableName.Value,
                    Type = Types.From(pp.DataType),
                    Default = pp.Value,
                    IsOutput = pp.Modifier == ParameterModifier.Output,
                });
            body = statement;
            return this;
        }
    }

    public static string TypeOf(TSqlStatement statement) => statement switch
    {
        ProcedureStatementBody => "P",
        FunctionStatementBody { ReturnType: ScalarFunctionReturnType } => "FN",
        FunctionStatementBody { ReturnType: SelectFunctionReturnType } => "IF",
        _ => "TF",
    };
}

public static class Types
{
    /// <summary>The SqlType of a T-SQL data type reference (sysname is nvarchar(128)).</summary>
    public static SqlType From(DataTypeReference reference)
    {
        if (reference is UserDataTypeReference u)
        {
            if (u.Name.BaseIdentifier.Value.Equals("sysname", StringComparison.OrdinalIgnoreCase)) return SqlType.NVarChar(128);
            throw new SqlError(2715, $"Column, parameter, or variable: Cannot find data type {u.Name.BaseIdentifier.Value}.");
        }
        if (reference is not SqlDataTypeReference r)
            throw new SqlError(2715, $"Column, parameter, or variable: Cannot find data type {Sql.Text(reference)}.");
        int Arg(int i, int dflt)
        {
            if (r.Parameters.Count <= i) return dflt;
            return r.Parameters[i] is MaxLiteral ? -1 : int.Parse(r.Parameters[i].Value);
        }
        // smalldatetime and datetime2 become datetime, smallmoney becomes money, text and ntext
        // become varchar(max) and nvarchar(max), and binary and image become varbinary, so the
        // ranges and precisions SQL Server keeps for those types are lost.
        return r.SqlDataTypeOption switch
        {
            SqlDataTypeOption.Bit => SqlType.Bit,
            SqlDataTypeOption.TinyInt => SqlType.TinyInt,
            SqlDataTypeOption.SmallInt => SqlType.SmallInt,
            SqlDataTypeOption.Int => SqlType.Int,
            SqlDataTypeOption.BigInt => SqlType.BigInt,
            SqlDataTypeOption.Real => SqlType.Real,
            SqlDataTypeOption.Float => SqlType.Float,
            SqlDataTypeOption.Decimal or SqlDataTypeOption.Numeric => SqlType.Decimal((byte)Arg(0, 18), (byte)Arg(1, 0)),
            SqlDataTypeOption.Money or SqlDataTypeOption.SmallMoney => SqlType.Money,
            SqlDataTypeOption.DateTime or SqlDataTypeOption.SmallDateTime or SqlDataTypeOption.DateTime2 => SqlType.DateTime,
            SqlDataTypeOption.Date => SqlType.Date,
            SqlDataTypeOption.NVarChar => new SqlType(SqlTypeKind.NVarChar, Arg(0, 1)),
            SqlDataTypeOption.VarChar => new SqlType(SqlTypeKind.VarChar, Arg(0, 1)),
            SqlDataTypeOption.NChar => new SqlType(SqlTypeKind.NChar, Arg(0, 1)),
            SqlDataTypeOption.Char => new SqlType(SqlTypeKind.Char, Arg(0, 1)),
            SqlDataTypeOption.NText => new SqlType(SqlTypeKind.NVarChar, -1),
            SqlDataTypeOption.Text => new SqlType(SqlTypeKind.VarChar, -1),
            SqlDataTypeOption.UniqueIdentifier => SqlType.UniqueIdentifier,
            SqlDataTypeOption.VarBinary or SqlDataTypeOption.Binary or SqlDataTypeOption.Image => SqlType.VarBinary(Arg(0, -1)),
            _ => throw new SqlError(2715, $"The SQL Server stand-in has no data type {r.SqlDataTypeOption}."),
        };
    }

    /// <summary>SQL Server's data type precedence: of two types, the one an expression of both takes.</summary>
    public static SqlType Wider(SqlType a, SqlType b)
    {
        if (a == null) return b;
        if (b == null) return a;
        int ra = Rank(a), rb = Rank(b);
        if (ra != rb) return ra > rb ? a : b;
        if (a.IsString) return a.Length < 0 || (b.Length >= 0 && a.Length >= b.Length) ? a : b;
        // Two decimals take the larger precision and the larger scale, so decimal(5,0) and
        // decimal(5,4) give decimal(5,4), which cannot hold 99999; SQL Server gives decimal(9,4).
        if (a.Kind == SqlTypeKind.Decimal) return SqlType.Decimal(Math.Max(a.Precision, b.Precision), Math.Max(a.Scale, b.Scale));
        return a;
    }

    private static int Rank(SqlType t) => t.Kind switch
    {
        SqlTypeKind.DateTime => 20, SqlTypeKind.Date => 19, SqlTypeKind.Float => 18, SqlTypeKind.Real => 17,
        SqlTypeKind.Decimal => 16, SqlTypeKind.Money => 15, SqlTypeKind.BigInt => 14, SqlTypeKind.Int => 13,
        SqlTypeKind.SmallInt => 12, SqlTypeKind.TinyInt => 11, SqlTypeKind.Bit => 10, SqlTypeKind.UniqueIdentifier => 9,
        SqlTypeKind.NVarChar => 8, SqlTypeKind.NChar => 7, SqlTypeKind.VarChar => 6, SqlTypeKind.Char => 5, _ => 1,
    };
}
