// Stand-in for SQL Server (a host program): what the TDS front end (Tds/) and the T-SQL engine
// (Engine/) hand each other. Values travel as .NET objects: int, long, short, byte, bool, double,
// float, decimal, DateTime, string, Guid, byte[]; null is SQL NULL.
namespace SqlServerStandIn.Engine;

public enum SqlTypeKind
{
    Bit, TinyInt, SmallInt, Int, BigInt, Real, Float, Decimal, Money,
    DateTime, Date, NVarChar, VarChar, NChar, Char, UniqueIdentifier, VarBinary,
}

/// <summary>A column's or parameter's type. Length is in characters (bytes for VarBinary); -1 is max.</summary>
public sealed record SqlType(SqlTypeKind Kind, int Length = 0, byte Precision = 0, byte Scale = 0)
{
    public static readonly SqlType Bit = new(SqlTypeKind.Bit);
    public static readonly SqlType TinyInt = new(SqlTypeKind.TinyInt);
    public static readonly SqlType SmallInt = new(SqlTypeKind.SmallInt);
    public static readonly SqlType Int = new(SqlTypeKind.Int);
    public static readonly SqlType BigInt = new(SqlTypeKind.BigInt);
    public static readonly SqlType Real = new(SqlTypeKind.Real);
    public static readonly SqlType Float = new(SqlTypeKind.Float);
    public static readonly SqlType Money = new(SqlTypeKind.Money);
    public static readonly SqlType DateTime = new(SqlTypeKind.DateTime);
    public static readonly SqlType Date = new(SqlTypeKind.Date);
    public static readonly SqlType UniqueIdentifier = new(SqlTypeKind.UniqueIdentifier);
    public static SqlType NVarChar(int length) => new(SqlTypeKind.NVarChar, length);
    public static SqlType VarBinary(int length) => new(SqlTypeKind.VarBinary, length);
    public static SqlType Decimal(byte precision, byte scale) => new(SqlTypeKind.Decimal, 0, precision, scale);

    public bool IsString => Kind is SqlTypeKind.NVarChar or SqlTypeKind.VarChar or SqlTypeKind.NChar or SqlTypeKind.Char;
    public bool IsInteger => Kind is SqlTypeKind.Bit or SqlTypeKind.TinyInt or SqlTypeKind.SmallInt or SqlTypeKind.Int or SqlTypeKind.BigInt;
    public bool IsNumeric => IsInteger || Kind is SqlTypeKind.Real or SqlTypeKind.Float or SqlTypeKind.Decimal or SqlTypeKind.Money;
    public bool IsDate => Kind is SqlTypeKind.DateTime or SqlTypeKind.Date;

    public override string ToString() => Kind switch
    {
        SqlTypeKind.NVarChar or SqlTypeKind.VarChar or SqlTypeKind.NChar or SqlTypeKind.Char or SqlTypeKind.VarBinary
            => $"{Kind.ToString().ToLowerInvariant()}({(Length < 0 ? "max" : Length.ToString())})",
        SqlTypeKind.Decimal => $"decimal({Precision},{Scale})",
        _ => Kind.ToString().ToLowerInvariant(),
    };
}

public sealed record ColumnInfo(string Name, SqlType Type, bool Nullable = true);

/// <summary>A parameter of an RPC request as the client sent it.</summary>
public sealed record RpcParameter(string Name, SqlType Type, object Value, bool IsOutput);

/// <summary>
/// An error as SQL Server reports it: number, state, class (severity; 11 and above are errors),
/// message, and the procedure and line it arose in.
/// </summary>
public sealed class SqlError : Exception
{
    public int Number { get; }
    public byte State { get; }
    public byte Class { get; }
    public string Procedure { get; set; } = "";
    public int LineNumber { get; set; }

    public SqlError(int number, string message, byte @class = 16, byte state = 1) : base(message)
    {
        Number = number; Class = @class; State = state;
    }
}

/// <summary>The TDS tokens a request's execution produces, in order.</summary>
public enum DoneKind { Done, DoneProc, DoneInProc }

/// <summary>
/// Receives what a request produces. The front end writes each call as TDS tokens and sets the
/// "more" flag of every DONE but the last itself.
/// </summary>
public interface IResults
{
    /// <summary>A result set begins.</summary>
    void Columns(IReadOnlyList<ColumnInfo> columns);
    void Row(object[] values);
    /// <summary>
    /// A statement or procedure ended. curCmd is SQL Server's statement token (0xC1 SELECT,
    /// 0xC3 INSERT, 0xC4 DELETE, 0xC5 UPDATE, 0xE0 EXECUTE, 0 other); rowCount is null when no
    /// count is given (SET NOCOUNT ON, or no rows concerned).
    /// </summary>
    void Done(DoneKind kind, ushort curCmd, long? rowCount, bool error = false);
    void ReturnStatus(int status);
    /// <summary>The value of an output parameter of the RPC, in the order of the request's parameters.</summary>
    void OutputParameter(int ordinal, string name, SqlType type, object value);
    void Error(SqlError error);
    void Info(int number, string message);
}

/// <summary>The server: its databases under one data folder, and the one SQL login it accepts.</summary>
public interface ISqlEngine
{
    string ServerName { get; }
    /// <summary>The version LOGINACK reports, e.g. 10.50.1600.</summary>
    Version Version { get; }
    /// <summary>False when the login or password is not the server's (error 18456 follows).</summary>
    bool CheckLogin(string user, string password);
    /// <summary>A session in the database given (master when empty); throws SqlError 4060 when it does not exist.</summary>
    ISqlSession OpenSession(string database);
}

/// <summary>One client connection's state. Not thread-safe: one request at a time.</summary>
public interface ISqlSession : IDisposable
{
    string Database { get; }
    bool InTransaction { get; }
    /// <summary>Runs a SQL batch (SQLBatch packet).</summary>
    void ExecuteBatch(string text, IResults results);
    /// <summary>
    /// Runs an RPC request: a procedure by (possibly multi-part, bracketed) name, or
    /// sp_executesql (the front end passes that name for the well-known procedure id 10).
    /// </summary>
    void ExecuteRpc(string procedure, IReadOnlyList<RpcParameter> parameters, IResults results);
    /// <summary>Transaction manager requests; each throws SqlError when it cannot be done.</summary>
    void BeginTransaction();
    void CommitTransaction();
    void RollbackTransaction();
    /// <summary>The RESETCONNECTION flag: rolls back, drops temporary tables, returns to the login's database.</summary>
    void Reset();
}
