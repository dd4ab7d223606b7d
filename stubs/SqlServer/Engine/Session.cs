// Stand-in for SQL Server (a host program): one client connection. It runs each request on its own
// SQLite connection to the database, holding the database's lock for the request (or from BEGIN
// TRANSACTION to its end), and answers the RPC requests SqlClient makes: procedures, sp_executesql
// and the parameter discovery sp_procedure_params_100_managed.
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn.Engine;

public sealed partial class Session : ISqlSession
{
    public readonly Server Server;
    private readonly Database loginDatabase;
    private Database db;
    private SqliteConnection conn;
    private bool explicitTransaction, catalogChanged;
    private readonly Dictionary<string, TableDef> temps = new(StringComparer.OrdinalIgnoreCase);
    private IResults results;

    public bool NoCount;
    public int RowCount;
    public int FetchStatus = -1;
    /// <summary>An error raised inside a function SQLite called, reported when SQLite's statement fails.</summary>
    public SqlError PendingError;
    private int tryDepth;

    public Session(Server server, Database database)
    {
        Server = server;
        loginDatabase = db = database;
        conn = Connect(db);
    }

    private SqliteConnection Connect(Database database)
    {
        var c = database.Open();
        Functions.Register(this, c);
        return c;
    }

    public string Database => db.Name;
    public Database CurrentDatabase => db;
    public SqliteConnection Connection => conn;
    public bool InTransaction => explicitTransaction;

    public TableDef FindTable(string name) => name.StartsWith('#') ? (temps.TryGetValue(name, out var t) ? t : null) : db.Table(name);
    public Routine FindRoutine(string name) => db.Routine(name);

    // ---- requests ----

    public void ExecuteBatch(string text, IResults results) => Request(results, () =>
    {
        var script = Sql.Parse(text);
        var frame = new Frame(this, null, 0, "batch");
        foreach (var batch in script.Batches)
        {
            frame.DeclareAll(batch);
            ExecuteList(batch.Statements, frame);
        }
    });

    public void ExecuteRpc(string procedure, IReadOnlyList<RpcParameter> parameters, IResults results) => Request(results, () =>
    {
        string name = Sql.SplitName(procedure).Last();
        var args = parameters.Select((p, i) => new Argument(p.Name, p.Value, p.IsOutput, i)).ToList();
        int status;
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            status = ExecuteSql(args, null);
        else if (name.Equals("sp_procedure_params_100_managed", StringComparison.OrdinalIgnoreCase))
            status = ProcedureParameters(args);
        else
        {
            var routine = db.Routine(name);
            if (routine == null || routine.Type != "P")
                throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
            status = CallProcedure(routine, args, null);
        }
        results.ReturnStatus(status);
        foreach (var a in args.Where(a => a.IsOutput))
            results.OutputParameter(a.Ordinal, a.Name, a.Type, a.Value);
        results.Done(DoneKind.DoneProc, 0, null);
    }, locks: !Sql.SplitName(procedure).Last().Equals("sp_procedure_params_100_managed", StringComparison.OrdinalIgnoreCase));

    /// <summary>Runs a request under the database's lock; parameter discovery reads the catalog alone and, as on SQL Server, waits for no other session's transaction.</summary>
    private void Request(IResults results, Action action, bool locks = true)
    {
        this.results = results;
        // Each request holds the whole database's lock for its length, so sessions run one at a
        // time; SQL Server locks rows, pages or tables and lets other sessions work alongside.
        bool own = locks && !explicitTransaction;
        if (own) Begin();
        try
        {
            action();
        }
        catch (Exception e)
        {
            var error = AsSqlError(e);
            results.Error(error);
            results.Done(DoneKind.Done, 0, null, error: true);
        }
        finally
        {
            PendingError = null;
            tryDepth = 0;
            if (own) End(commit: true);
        }
    }

    private void Begin()
    {
        // The lock is waited for 60 seconds before error 1222 is raised, whereas SQL Server's
        // default lock timeout waits without limit.
        if (!db.Lock.Wait(TimeSpan.FromSeconds(60)))
            throw new SqlError(1222, "Lock request time out period exceeded.");
        try { Sql.Run(conn, "BEGIN"); }
        catch { db.Lock.Release(); throw; }
    }

    private void End(bool commit)
    {
        try
        {
            if (conn.State == System.Data.ConnectionState.Open && SQLitePCL.raw.sqlite3_get_autocommit(conn.Handle) == 0)
                Sql.Run(conn, commit ? "COMMIT" : "ROLLBACK");
            if (!commit && catalogChanged)
            {
                db.Load(conn);
                foreach (var name in temps.Keys.ToList())
                    if (!TempExists(name)) temps.Remove(name);
            }
        }
        finally
        {
            catalogChanged = false;
            db.Lock.Release();
        }
    }

    private bool TempExists(string name)
    {
        using var cmd = conn.CreateCommand();
        cmd.CommandText = "SELECT count(*) FROM sqlite_temp_master WHERE type = 'table' AND name = @n";
        cmd.Parameters.AddWithValue("@n", name);
        return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
    }

    public void BeginTransaction()
    {
        // A nested BEGIN TRANSACTION fails here, whereas SQL Server accepts it and raises
        // @@TRANCOUNT.
        if (explicitTransaction) throw new SqlError(3902, "The stand-in runs no nested transactions.");
        Begin();
        explicitTransaction = true;
    }

    public void CommitTransaction()
    {
        if (!explicitTransaction) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        explicitTransaction = false;
        End(commit: true);
    }

    public void RollbackTransaction()
    {
        if (!explicitTransaction) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        explicitTransaction = false;
        End(commit: false);
    }

    public void Reset()
    {
        if (explicitTransaction) RollbackTransaction();
        foreach (var t in temps.Values) Sql.Run(conn, $"DROP TABLE IF EXISTS {t.SqliteName}");
        temps.Clear();
        NoCount = false;
        if (db != loginDatabase)
        {
            conn.Dispose();
            db = loginDatabase;
            conn = Connect(db);
        }
    }

    public void Dispose()
    {
        if (explicitTransaction) RollbackTransaction();
        conn.Dispose();
    }

    /// <summary>SQLite's errors as SQL Server reports the same faults.</summary>
    public SqlError AsSqlError(Exception e)
    {
        if (e is SqlError s) return s;
        if (PendingError != null) { var p = PendingError; PendingError = null; return p; }
        if (e is not SqliteException se) return new SqlError(50000, e.Message);
        string m = se.Message;
        var match = System.Text.RegularExpressions.Regex.Match(m, @"(?:failed|such \w+): ([^']+)'");
        string detail = match.Success ? match.Groups[1].Value.Trim() : m;
        if (m.Contains("UNIQUE constraint failed:") || m.Contains("PRIMARY KEY constraint failed"))
        {
            var columns = detail.Split(", ").Select(c => c.Trim()).ToList();
            string tableName = columns[0].Split('.')[0];
            var cols = columns.Select(c => c.Substring(c.IndexOf('.') + 1)).ToList();
            var table = FindTable(tableName);
            bool Same(List<string> k) => k.Count == cols.Count && k.All(x => cols.Contains(x, StringComparer.OrdinalIgnoreCase));
            if (table != null && Same(table.PrimaryKey))
                return new SqlError(2627, $"Violation of PRIMARY KEY constraint '{table.PrimaryKeyName}'. Cannot insert duplicate key in object 'dbo.{table.Name}'.", 14);
            var unique = table?.Uniques.FirstOrDefault(u => Same(u.Columns));
            if (unique?.Name != null)
                return new SqlError(2627, $"Violation of UNIQUE KEY constraint '{unique.Value.Name}'. Cannot insert duplicate key in object 'dbo.{table.Name}'.", 14);
            return new SqlError(2601, $"Cannot insert duplicate key row in object 'dbo.{tableName}' with unique index.", 14);
        }
        if (m.Contains("NOT NULL constraint failed:"))
        {
            var parts = detail.Split('.');
            return new SqlError(515, $"Cannot insert the value NULL into column '{parts.Last()}', table '{db.Name}.dbo.{parts[0]}'; column does not allow nulls. {statementVerb} fails.");
        }
        if (m.Contains("no such column:")) return new SqlError(207, $"Invalid column name '{detail}'.");
        if (m.Contains("no such table:")) return new SqlError(208, $"Invalid object name '{detail}'.");
        // A SQLite error with no mapping comes back as error 50000 carrying SQLite's own message,
        // which SQL Server itself never reports.
        return new SqlError(50000, "SQLite: " + m);
    }

    /// <summary>
    /// This verb is never changed, so error 515 always says the INSERT fails, whereas SQL Server
    /// names the statement that failed, such as UPDATE.
    /// </summary>
    private string statementVerb = "INSERT";
}
