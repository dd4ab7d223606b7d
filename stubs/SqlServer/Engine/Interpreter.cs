// Stand-in for SQL Server (a host program): runs T-SQL statements. Control flow, variables,
// procedure and function calls, cursors and errors run here; every query, and every expression a
// statement needs, runs in SQLite as the Translator writes it.
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn.Engine;

public sealed class Variable
{
    public SqlType Type;
    public object Value;
}

/// <summary>An argument of a procedure call: by name or position, its value, and whether it is an output.</summary>
public sealed class Argument
{
    public string Name;
    public object Value;
    public SqlType Type;
    public bool IsOutput;
    public int Ordinal;

    public Argument(string name, object value, bool isOutput, int ordinal)
    {
        Name = name; Value = value; IsOutput = isOutput; Ordinal = ordinal;
    }
}

/// <summary>The variables, table variables and cursors of a batch or of one call of a routine.</summary>
public sealed class Frame
{
    public readonly Session Session;
    public readonly Routine Routine;
    public readonly int Depth;
    /// <summary>Names this frame's table variables in SQLite: the routine's name, or the batch's.</summary>
    public readonly string ScopeName;
    private readonly Dictionary<string, Variable> variables = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, TableDef> tables = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, Cursor> Cursors = new(StringComparer.OrdinalIgnoreCase);
    public readonly List<TableDef> Owned = new();
    public object ReturnValue;
    public decimal? ScopeIdentity;

    public Frame(Session session, Routine routine, int depth, string scopeName)
    {
        if (depth > 32) throw new SqlError(217, "Maximum stored procedure, function, trigger, or view nesting level exceeded (limit 32).");
        Session = session; Routine = routine; Depth = depth; ScopeName = scopeName;
    }

    public bool IsFunction => Routine != null && Routine.Type != "P";

    public Variable Variable(string name) =>
        variables.TryGetValue(name, out var v) ? v : throw new SqlError(137, $"Must declare the scalar variable \"{name}\".");

    public void Declare(string name, SqlType type, object value = null) => variables[name] = new Variable { Type = type, Value = value };

    /// <summary>A T-SQL variable exists from the start of its batch or routine, wherever its DECLARE stands.</summary>
    public void DeclareAll(TSqlFragment body)
    {
        var finder = new DeclarationFinder();
        body.Accept(finder);
        foreach (var d in finder.Found)
            if (!variables.ContainsKey(d.VariableName.Value)) Declare(d.VariableName.Value, Types.From(d.DataType));
    }

    private sealed class DeclarationFinder : TSqlFragmentVisitor
    {
        public readonly List<DeclareVariableElement> Found = new();
        public override void Visit(DeclareVariableElement node) => Found.Add(node);
    }

    public TableDef TableVariable(string name) =>
        tables.TryGetValue(name, out var t) ? t : throw new SqlError(1087, $"Must declare the table variable \"{name}\".");

    public void AddTableVariable(string name, TableDef table) => tables[name] = table;
}

/// <summary>A cursor's query and, once open, its rows.</summary>
public sealed class Cursor
{
    public SelectStatement Select;
    public List<object[]> Rows;
    public List<ColumnInfo> Columns;
    public int Position;
}

public sealed partial class Session
{
    private enum Flow { Next, Return, Break, Continue }

    private Flow ExecuteList(IEnumerable<TSqlStatement> statements, Frame f)
    {
        foreach (var s in statements)
        {
            Flow flow;
            try { flow = Execute(s, f); }
            catch (Exception e) when (e is SqlError || e is SqliteException)
            {
                var error = AsSqlError(e);
                if (error.LineNumber == 0)
                {
                    error.LineNumber = s.StartLine;
                    error.Procedure = f.Routine?.Name ?? "";
                }
                if (error != e) throw error;
                throw;
            }
            if (flow != Flow.Next) return flow;
        }
        return Flow.Next;
    }

    private void Done(Frame f, ushort command, long count)
    {
        if (f.IsFunction) return;
        results.Done(f.Depth == 0 ? DoneKind.Done : DoneKind.DoneInProc, command, NoCount ? null : count);
    }

    private Flow Execute(TSqlStatement statement, Frame f)
    {
        switch (statement)
        {
            case SelectStatement s:
                Select(s, f);
                return Flow.Next;
            case InsertStatement s:
                Insert(s, f);
                return Flow.Next;
            case UpdateStatement s:
            {
                statementVerb = "UPDATE";
                var t = new Translator(this, f);
                Change(t.Update(s.UpdateSpecification, s.WithCtesAndXmlNamespaces), t, f, 0xC5);
                return Flow.Next;
            }
            case DeleteStatement s:
            {
                var t = new Translator(this, f);
                Change(t.Delete(s.DeleteSpecification, s.WithCtesAndXmlNamespaces), t, f, 0xC4);
                return Flow.Next;
            }
            case DeclareVariableStatement d:
                foreach (var v in d.Declarations)
                {
                    var type = Types.From(v.DataType);
                    // Each run of DECLARE sets the variable again, to NULL when it has no
                    // initializer, so a DECLARE inside a WHILE loop clears the value on every
                    // pass; in SQL Server such a DECLARE does not reset the variable.
                    f.Declare(v.VariableName.Value, type, v.Value != null ? Evaluate(v.Value, f, type) : null);
                }
                return Flow.Next;
            case DeclareTableVariableStatement d:
            {
                var table = TableDef.From(d.Body.VariableName.Value, d.Body.Definition);
                CreateTableVariable(f, d.Body.VariableName.Value, table);
                return Flow.Next;
            }
            case SetVariableStatement s:
                SetVariable(s, f);
                return Flow.Next;
            case IfStatement s:
                if (Test(s.Predicate, f)) return Execute(s.ThenStatement, f);
                return s.ElseStatement != null ? Execute(s.ElseStatement, f) : Flow.Next;
            case WhileStatement s:
                while (Test(s.Predicate, f))
                {
                    var flow = Execute(s.Statement, f);
                    if (flow == Flow.Break) break;
                    if (flow == Flow.Return) return flow;
                }
                return Flow.Next;
            case BeginEndBlockStatement b:
                return ExecuteList(b.StatementList.Statements, f);
            case BreakStatement:
                return Flow.Break;
            case ContinueStatement:
                return Flow.Continue;
            case ReturnStatement r:
                if (f.IsFunction)
                    f.ReturnValue = r.Expression != null ? Evaluate(r.Expression, f, f.Routine.ReturnType) : null;
                else if (r.Expression != null)
                    f.ReturnValue = Evaluate(r.Expression, f, SqlType.Int) ?? 0;
                return Flow.Return;
            case ExecuteStatement e:
                Exec(e.ExecuteSpecification, f);
                return Flow.Next;
            case RaiseErrorStatement r:
                RaiseError(r, f);
                return Flow.Next;
            case PredicateSetStatement p:
                // Of the SET options only NOCOUNT has an effect, and others such as ANSI_NULLS or
                // XACT_ABORT are accepted and ignored, while SQL Server applies them.
                if ((p.Options & SetOptions.NoCount) != 0) NoCount = p.IsOn;
                return Flow.Next;
            case TryCatchStatement tc:
                tryDepth++;
                try
                {
                    var flow = ExecuteList(tc.TryStatements.Statements, f);
                    tryDepth--;
                    return flow;
                }
                catch (Exception e) when (e is SqlError || e is SqliteException)
                {
                    tryDepth--;
                    PendingError = null;
                    return ExecuteList(tc.CatchStatements.Statements, f);
                }
            case DeclareCursorStatement d:
                // The cursor lives in this frame only, and a second DECLARE of the same name
                // replaces it; SQL Server's cursors are global by default and outlive the
                // procedure that made them, and a duplicate DECLARE is an error there.
                f.Cursors[d.Name.Value] = new Cursor { Select = d.CursorDefinition.Select };
                return Flow.Next;
            case OpenCursorStatement o:
            {
                var cursor = CursorOf(o.Cursor, f);
                var t = new Translator(this, f);
                var q = t.Query(cursor.Select.QueryExpression, cursor.Select.WithCtesAndXmlNamespaces);
                cursor.Columns = q.Columns;
                // All rows are read when the cursor opens, so later changes to the tables are not
                // seen, as with a STATIC cursor; a SQL Server cursor declared without options is
                // dynamic and sees them.
                cursor.Rows = Read(q.Sql, t, f, q.Columns);
                cursor.Position = 0;
                return Flow.Next;
            }
            case FetchCursorStatement fc:
            {
                var cursor = CursorOf(fc.Cursor, f);
                if (cursor.Rows == null) throw new SqlError(16917, "Cursor is not open.");
                // Only FETCH NEXT is run, while SQL Server also fetches PRIOR, FIRST, LAST,
                // ABSOLUTE and RELATIVE on scrollable cursors.
                if (fc.FetchType != null && fc.FetchType.Orientation is not (FetchOrientation.Next or FetchOrientation.None)) throw new SqlError(50000, "The SQL Server stand-in fetches cursors forward only.");
                if (cursor.Position >= cursor.Rows.Count) { FetchStatus = -1; return Flow.Next; }
                var row = cursor.Rows[cursor.Position++];
                for (int i = 0; i < fc.IntoVariables.Count; i++)
                {
                    var v = f.Variable(fc.IntoVariables[i].Name);
                    v.Value = Values.FromStorage(Values.ToStorage(row[i], cursor.Columns[i].Type), v.Type);
                }
                FetchStatus = 0;
                return Flow.Next;
            }
            case CloseCursorStatement c:
                // Closing a cursor that is not open is no error here, whereas SQL Server raises
                // 16917.
                CursorOf(c.Cursor, f).Rows = null;
                return Flow.Next;
            case DeallocateCursorStatement d:
                f.Cursors.Remove(d.Cursor.Name.Value);
                return Flow.Next;
            case CreateTableStatement c:
                CreateTable(c, f);
                return Flow.Next;
            case CreateIndexStatement c:
                db.CreateIndex(conn, new IndexDef { Name = c.Name.Value, Table = Sql.Name(c.OnName), Unique = c.Unique },
                    c.Columns.Select(col => col.Column.MultiPartIdentifier.Identifiers.Last().Value));
                catalogChanged = true;
                return Flow.Next;
            case ProcedureStatementBody or FunctionStatementBody:
                SaveRoutine(statement);
                return Flow.Next;
            case CreateDatabaseStatement c:
                Server.CreateDatabase(c.DatabaseName.Value);
                return Flow.Next;
            case AlterTableAddTableElementStatement a:
                AddColumns(a, f);
                return Flow.Next;
            case DropTableStatement d:
                foreach (var o in d.Objects)
                {
                    string name = Sql.Name(o);
                    if (d.IsIfExists && FindTable(name) == null) continue;
                    if (name.StartsWith('#'))
                    {
                        var t = FindTable(name) ?? throw new SqlError(3701, $"Cannot drop the table '{name}', because it does not exist or you do not have permission.");
                        Sql.Run(conn, $"DROP TABLE {t.SqliteName}");
                        temps.Remove(name);
                    }
                    else { db.DropTable(conn, name); catalogChanged = true; }
                }
                return Flow.Next;
            default:
                throw new SqlError(50000, $"The SQL Server stand-in does not run {statement.GetType().Name}: {Sql.Text(statement)}");
        }
    }

    /// <summary>Runs an UPDATE or DELETE: its count is @@ROWCOUNT and goes to the client.</summary>
    private void Change(string sql, Translator t, Frame f, ushort command)
    {
        RowCount = NonQuery(sql, t, f);
        Done(f, command, RowCount);
    }

    private static Cursor CursorOf(CursorId id, Frame f) =>
        f.Cursors.TryGetValue(id.Name.Value, out var c) ? c : throw new SqlError(16916, $"A cursor with the name '{id.Name.Value}' does not exist.");

    // ---- running SQL ----

    private SqliteCommand Command(string sql, Translator t, Frame f)
    {
        var cmd = conn.CreateCommand();
        cmd.CommandText = sql;
        foreach (var p in t.Parameters)
            cmd.Parameters.AddWithValue(p, Values.ToStorage(ParameterValue(p, f)) ?? DBNull.Value);
        return cmd;
    }

    private object ParameterValue(string name, Frame f)
    {
        if (!name.StartsWith("@__")) { var v = f.Variable(name); return v.Value; }
        return name.Substring(3) switch
        {
            "rowcount" => RowCount,
            "fetch_status" => FetchStatus,
            "scope_identity" => f.ScopeIdentity,
            _ => null,
        };
    }

    /// <summary>Runs the multi-statement table functions a statement reads into their temporary tables.</summary>
    private void RunPreSteps(Translator t, Frame f)
    {
        foreach (var step in t.PreSteps)
        {
            var args = step.Arguments.Count == 0 ? Array.Empty<object>()
                : Rows("SELECT " + string.Join(", ", step.Arguments.Select(a => a.Sql)), t, f,
                    step.Arguments.Select(a => new ColumnInfo("", a.Type ?? SqlType.Int)).ToList())[0];
            var table = CallTableFunction(step.Function, args, f);
            Sql.Run(conn, $"DROP TABLE IF EXISTS temp.{Sql.Quote(step.Table)}");
            Sql.Run(conn, $"ALTER TABLE {table.SqliteName} RENAME TO {Sql.Quote(step.Table)}");
        }
    }

    private void DropPreSteps(Translator t)
    {
        foreach (var step in t.PreSteps) Sql.Run(conn, $"DROP TABLE IF EXISTS temp.{Sql.Quote(step.Table)}");
    }

    private List<object[]> Read(string sql, Translator t, Frame f, List<ColumnInfo> columns)
    {
        RunPreSteps(t, f);
        try { return Rows(sql, t, f, columns); }
        finally { DropPreSteps(t); }
    }

    private List<object[]> Rows(string sql, Translator t, Frame f, List<ColumnInfo> columns)
    {
        using var cmd = Command(sql, t, f);
        using var r = cmd.ExecuteReader();
        var rows = new List<object[]>();
        while (r.Read())
        {
            var row = new object[columns.Count];
            for (int i = 0; i < row.Length; i++) row[i] = Values.FromStorage(r.GetValue(i), columns[i].Type);
            rows.Add(row);
        }
        return rows;
    }

    private int NonQuery(string sql, Translator t, Frame f)
    {
        RunPreSteps(t, f);
        try
        {
            using var cmd = Command(sql, t, f);
            return cmd.ExecuteNonQuery();
        }
        finally { DropPreSteps(t); }
    }

    /// <summary>An expression's value, converted to the type given (or its own).</summary>
    private object Evaluate(ScalarExpression e, Frame f, SqlType type = null)
    {
        var t = new Translator(this, f);
        var x = t.Scalar(e);
        if (type != null) x = t.Coerce(x, type);
        return Read("SELECT " + x.Sql, t, f, new List<ColumnInfo> { new("", type ?? x.Type ?? SqlType.Int) })[0][0];
    }

    private bool Test(BooleanExpression b, Frame f)
    {
        var t = new Translator(this, f);
        string sql = $"SELECT CASE WHEN {t.Predicate(b)} THEN 1 ELSE 0 END";
        return (bool)Read(sql, t, f, new List<ColumnInfo> { new("", SqlType.Bit) })[0][0];
    }

    // ---- statements ----

    private void Select(SelectStatement s, Frame f)
    {
        var t = new Translator(this, f);
        var assign = new List<VariableReference>();
        var q = t.Query(s.QueryExpression, s.WithCtesAndXmlNamespaces, null, assign);
        if (s.Into != null) throw new SqlError(50000, $"The SQL Server stand-in does not run SELECT ... INTO: {Sql.Text(s)}");
        var rows = Read(q.Sql, t, f, q.Columns);
        RowCount = rows.Count;
        if (assign.Count > 0)
        {
            foreach (var row in rows)
                for (int i = 0; i < assign.Count; i++)
                {
                    var v = f.Variable(assign[i].Name);
                    v.Value = Values.FromStorage(Values.ToStorage(row[i], q.Columns[i].Type), v.Type);
                }
        }
        else if (!f.IsFunction)
        {
            results.Columns(q.Columns);
            foreach (var row in rows) results.Row(row);
        }
        else throw new SqlError(444, "Select statements included within a function cannot return data to a client.");
        Done(f, 0xC1, rows.Count);
    }

    private void SetVariable(SetVariableStatement s, Frame f)
    {
        var v = f.Variable(s.Variable.Name);
        // Only SET @v = is run, and compound forms such as SET @v += 1, which SQL Server supports,
        // raise an error here.
        if (s.AssignmentKind != AssignmentKind.Equals)
            throw new SqlError(50000, $"The SQL Server stand-in does not run {s.AssignmentKind}: {Sql.Text(s)}");
        v.Value = Evaluate(s.Expression, f, v.Type);
        RowCount = 1;
    }

    private void Insert(InsertStatement s, Frame f)
    {
        statementVerb = "INSERT";
        var t = new Translator(this, f);
        var (sql, table, output) = t.Insert(s.InsertSpecification, s.WithCtesAndXmlNamespaces);
        int count;
        if (output == null)
            count = NonQuery(sql, t, f);
        else
        {
            var rows = Read(sql, t, f, output.Columns);
            count = rows.Count;
            var into = output.Target;
            foreach (var row in rows)
                Sql.Run(conn, $"INSERT INTO {into.SqliteName} ({string.Join(", ", output.TargetColumns.Select(Sql.Quote))}) VALUES ({string.Join(", ", row.Select((_, i) => "@p" + i))})",
                    row.Select((v, i) => ("@p" + i, Values.ToStorage(v))).ToArray());
        }
        if (count > 0 && table.IdentityColumn != null)
        {
            using var cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT last_insert_rowid()";
            f.ScopeIdentity = Convert.ToDecimal(cmd.ExecuteScalar());
        }
        RowCount = count;
        Done(f, 0xC3, count);
    }

    private void CreateTable(CreateTableStatement c, Frame f)
    {
        string name = Sql.Name(c.SchemaObjectName);
        var table = TableDef.From(name, c.Definition);
        AddTable(table);
    }

    private void AddTable(TableDef table)
    {
        // A #table stays in the session until it is dropped, even when a procedure or an EXEC
        // string made it, since only table variables go into a frame's Owned list; SQL Server
        // drops a local temporary table when the procedure or dynamic batch that made it ends.
        if (table.Name.StartsWith('#'))
        {
            if (temps.ContainsKey(table.Name)) throw new SqlError(2714, $"There is already an object named '{table.Name}' in the database.");
            table.IsTemp = true;
            Sql.Run(conn, table.SqliteCreate());
            temps[table.Name] = table;
        }
        else
        {
            db.CreateTable(conn, table);
            catalogChanged = true;
        }
    }

    private void CreateTableVariable(Frame f, string name, TableDef table)
    {
        table.IsTemp = true;
        table.StoreName = $"{f.ScopeName}{name}";
        Sql.Run(conn, $"DROP TABLE IF EXISTS {table.SqliteName}");
        Sql.Run(conn, table.SqliteCreate());
        f.AddTableVariable(name, table);
        f.Owned.Add(table);
    }

    private void AddColumns(AlterTableAddTableElementStatement a, Frame f)
    {
        var table = FindTable(Sql.Name(a.SchemaObjectName)) ?? throw new SqlError(4902, $"Cannot find the object \"{Sql.Name(a.SchemaObjectName)}\" because it does not exist or you do not have permissions.");
        foreach (var cd in a.Definition.ColumnDefinitions)
        {
            var column = TableDef.ColumnFrom(cd, null);
            object dflt = column.Default != null ? Values.ToStorage(Evaluate(column.Default, new Frame(this, null, f.Depth, f.ScopeName), column.Type), column.Type) : null;
            db.AddColumn(conn, table, column, dflt);
            catalogChanged = true;
        }
    }

    private void SaveRoutine(TSqlStatement statement)
    {
        var name = statement switch
        {
            ProcedureStatementBody p => p.ProcedureReference.Name,
            FunctionStatementBody fn => fn.Name,
            _ => throw new InvalidOperationException(),
        };
        bool alter = statement is AlterProcedureStatement or AlterFunctionStatement;
        db.SaveRoutine(conn, Sql.Name(name), Routine.TypeOf(statement), Sql.Text(statement), alter);
        catalogChanged = true;
    }

    private void RaiseError(RaiseErrorStatement r, Frame f)
    {
        object first = Evaluate(r.FirstParameter, f);
        int severity = Convert.ToInt32(Evaluate(r.SecondParameter, f, SqlType.Int));
        int state = Convert.ToInt32(Evaluate(r.ThirdParameter, f, SqlType.Int));
        var args = r.OptionalParameters.Select(p => Evaluate(p, f)).ToList();
        // A numeric message id gives the text Error followed by the number, where SQL Server reads
        // the message for that id from sys.messages.
        string message = first is string format ? FormatMessage(format, args) : $"Error {first}";
        var error = new SqlError(first is string ? 50000 : Convert.ToInt32(first), message, (byte)Math.Clamp(severity, 0, 25), (byte)Math.Clamp(state, 0, 255))
        {
            Procedure = f.Routine?.Name ?? "",
            LineNumber = r.StartLine,
        };
        if (severity <= 10) results.Info(error.Number, message);
        else if (tryDepth > 0) throw error;
        else results.Error(error);
    }

    /// <summary>RAISERROR's message: %s, %d, %i and %u take the arguments in turn; %% is a percent sign.</summary>
    private static string FormatMessage(string format, List<object> args)
    {
        var sb = new System.Text.StringBuilder();
        int next = 0;
        for (int i = 0; i < format.Length; i++)
        {
            if (format[i] != '%' || i + 1 >= format.Length) { sb.Append(format[i]); continue; }
            int j = i + 1;
            while (j < format.Length && "-+ #0123456789.".IndexOf(format[j]) >= 0) j++;
            if (j < format.Length && format[j] == '%') { sb.Append('%'); i = j; continue; }
            if (j < format.Length && "sdiuxXo".IndexOf(format[j]) >= 0)
            {
                sb.Append(next < args.Count ? Values.ToText(args[next++]) ?? "(null)" : "(null)");
                i = j;
            }
            else sb.Append(format[i]);
        }
        return sb.ToString();
    }

    // ---- calls ----

    private void Exec(ExecuteSpecification spec, Frame f)
    {
        int status;
        switch (spec.ExecutableEntity)
        {
            case ExecutableProcedureReference p when p.ProcedureReference?.ProcedureReference != null:
            {
                string name = Sql.Name(p.ProcedureReference.ProcedureReference.Name);
                var args = new List<Argument>();
                foreach (var (a, i) in p.Parameters.Select((a, i) => (a, i)))
                {
                    object value = a.ParameterValue is DefaultLiteral ? DefaultMarker : Evaluate(a.ParameterValue, f);
                    args.Add(new Argument(a.Variable?.Name, value, a.IsOutput, i));
                }
                if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                    status = ExecuteSql(args, f);
                else
                {
                    var routine = db.Routine(name);
                    if (routine == null || routine.Type != "P") throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
                    status = CallProcedure(routine, args, f);
                }
                foreach (var (a, arg) in p.Parameters.Zip(args))
                    if (a.IsOutput && a.ParameterValue is VariableReference target)
                    {
                        var v = f.Variable(target.Name);
                        v.Value = Values.FromStorage(Values.ToStorage(arg.Value, arg.Type), v.Type);
                    }
                break;
            }
            case ExecutableStringList list:
            {
                string text = string.Concat(list.Strings.Select(s => Values.ToText(Evaluate(s, f))));
                var script = Sql.Parse(text);
                var frame = new Frame(this, null, f.Depth + 1, $"dynamic{f.Depth + 1}");
                try
                {
                    foreach (var batch in script.Batches)
                    {
                        frame.DeclareAll(batch);
                        ExecuteList(batch.Statements, frame);
                    }
                }
                finally { EndFrame(frame); }
                status = 0;
                break;
            }
            default:
                throw new SqlError(50000, $"The SQL Server stand-in does not run this EXECUTE: {Sql.Text(spec)}");
        }
        if (spec.Variable != null) f.Variable(spec.Variable.Name).Value = status;
        Done(f, 0xE0, 0);
    }

    private static readonly object DefaultMarker = new();

    /// <summary>
    /// Calls a procedure: arguments by position, then by name; a missing one takes its parameter's
    /// default. The output arguments get the parameters' values back. Returns the return status.
    /// </summary>
    private int CallProcedure(Routine routine, List<Argument> args, Frame caller)
    {
        routine.Parse();
        var frame = new Frame(this, routine, (caller?.Depth ?? 0) + 1, routine.Name);
        BindArguments(routine, args, frame);
        bool noCount = NoCount;
        try
        {
            foreach (var s in routine.Statements) frame.DeclareAll(s);
            ExecuteList(routine.Statements, frame);
        }
        finally
        {
            NoCount = noCount;
            EndFrame(frame);
        }
        foreach (var a in args.Where(a => a.IsOutput))
        {
            var p = routine.Params.First(x => x.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase));
            a.Value = frame.Variable(p.Name).Value;
            a.Type = p.Type;
        }
        return frame.ReturnValue is int status ? status : 0;
    }

    private void BindArguments(Routine routine, List<Argument> args, Frame frame)
    {
        bool named = false;
        var given = new Dictionary<string, Argument>(StringComparer.OrdinalIgnoreCase);
        foreach (var a in args)
        {
            if (string.IsNullOrEmpty(a.Name))
            {
                if (named) throw new SqlError(119, $"Must pass parameter number {a.Ordinal + 1} and subsequent parameters as '@name = value'. After the form '@name = value' has been used, all subsequent parameters must be passed in the form '@name = value'.");
                if (a.Ordinal >= routine.Params.Count) throw new SqlError(8144, $"Procedure or function {routine.Name} has too many arguments specified.");
                a.Name = routine.Params[a.Ordinal].Name;
            }
            else named = true;
            var p = routine.Params.Find(x => x.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase))
                ?? throw new SqlError(8145, $"{a.Name} is not a parameter for procedure {routine.Name}.");
            if (a.IsOutput && !p.IsOutput)
                throw new SqlError(8162, $"The formal parameter \"{p.Name}\" was not declared as an OUTPUT parameter, but the actual parameter passed in requested output.");
            given[p.Name] = a;
        }
        foreach (var p in routine.Params)
        {
            object value;
            if (given.TryGetValue(p.Name, out var a) && a.Value != DefaultMarker)
                value = Values.FromStorage(Values.ToStorage(a.Value, p.Type), p.Type);
            else if (p.Default != null)
                value = Evaluate(p.Default, new Frame(this, null, frame.Depth, frame.ScopeName), p.Type);
            else if (p.IsOutput && a != null)
                value = null;
            else
                throw new SqlError(201, $"Procedure or function '{routine.Name}' expects parameter '{p.Name}', which was not supplied.");
            frame.Declare(p.Name, p.Type, value);
        }
    }

    /// <summary>Drops a frame's table variables and temporary tables made in a procedure.</summary>
    private void EndFrame(Frame frame)
    {
        foreach (var t in frame.Owned) Sql.Run(conn, $"DROP TABLE IF EXISTS {t.SqliteName}");
    }

    /// <summary>sp_executesql: the statement, the declaration of its parameters, then their values by name.</summary>
    private int ExecuteSql(List<Argument> args, Frame caller)
    {
        if (args.Count == 0) throw new SqlError(201, "Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied.");
        string text = Values.ToText(args[0].Value);
        var frame = new Frame(this, null, (caller?.Depth ?? 0) + 1, $"dynamic{(caller?.Depth ?? 0) + 1}");
        var declared = new List<ParamDef>();
        if (args.Count > 1 && args[1].Value is string declaration && declaration.Trim().Length > 0)
        {
            var parsed = Sql.ParseSingle("CREATE PROCEDURE sp_executesql_parameters " + declaration + " AS RETURN");
            foreach (var p in ((ProcedureStatementBody)parsed).Parameters)
                declared.Add(new ParamDef { Name = p.VariableName.Value, Type = Types.From(p.DataType), IsOutput = p.Modifier == ParameterModifier.Output });
        }
        var values = args.Skip(2).Select((a, i) => new Argument(a.Name, a.Value, a.IsOutput, i) { Type = a.Type }).ToList();
        foreach (var p in declared)
        {
            var a = values.Find(x => string.Equals(x.Name, p.Name, StringComparison.OrdinalIgnoreCase))
                ?? (values.Count > declared.IndexOf(p) && string.IsNullOrEmpty(values[declared.IndexOf(p)].Name) ? values[declared.IndexOf(p)] : null);
            if (a == null) throw new SqlError(8178, $"The parameterized query '({args[1].Value})' expects the parameter '{p.Name}', which was not supplied.");
            frame.Declare(p.Name, p.Type, Values.FromStorage(Values.ToStorage(a.Value, p.Type), p.Type));
        }
        try
        {
            var script = Sql.Parse(text);
            foreach (var batch in script.Batches)
            {
                frame.DeclareAll(batch);
                ExecuteList(batch.Statements, frame);
            }
        }
        finally { EndFrame(frame); }
        foreach (var p in declared.Where(p => p.IsOutput))
        {
            var outer = args.Skip(2).FirstOrDefault(x => string.Equals(x.Name, p.Name, StringComparison.OrdinalIgnoreCase));
            if (outer != null) { outer.Value = frame.Variable(p.Name).Value; outer.Type = p.Type; }
        }
        return 0;
    }

    /// <summary>
    /// A scalar function SQLite calls (tsql_udf): runs its body with the arguments, which come as
    /// SQLite stores them, and gives back its value the same way.
    /// </summary>
    public object CallScalarFunction(string name, object[] args)
    {
        var routine = db.Routine(name).Parse();
        // Every call starts at depth 1 whatever calls it, so recursion through scalar functions
        // never reaches the 32-level limit Frame enforces; SQL Server counts function calls in the
        // nesting level.
        var frame = new Frame(this, routine, 1, routine.Name);
        // An argument past those given becomes NULL and no parameter default is used, whereas SQL
        // Server requires every argument of a scalar function, with DEFAULT written out for a
        // parameter's default.
        for (int i = 0; i < routine.Params.Count; i++)
            frame.Declare(routine.Params[i].Name, routine.Params[i].Type, Values.FromStorage(i < args.Length ? args[i] : null, routine.Params[i].Type));
        var saved = results;
        try
        {
            foreach (var s in routine.Statements) frame.DeclareAll(s);
            ExecuteList(routine.Statements, frame);
        }
        finally { EndFrame(frame); results = saved; }
        return Values.ToStorage(frame.ReturnValue, routine.ReturnType);
    }

    /// <summary>Runs a multi-statement table function; the table it filled is left for the caller.</summary>
    private TableDef CallTableFunction(Routine routine, object[] args, Frame caller)
    {
        var frame = new Frame(this, routine, caller.Depth + 1, routine.Name);
        for (int i = 0; i < routine.Params.Count; i++)
            frame.Declare(routine.Params[i].Name, routine.Params[i].Type, i < args.Length ? args[i] : null);
        var table = TableDef.From(routine.ReturnTable.VariableName.Value, routine.ReturnTable.Definition);
        CreateTableVariable(frame, routine.ReturnTable.VariableName.Value, table);
        frame.Owned.Remove(table);
        try
        {
            foreach (var s in routine.Statements) frame.DeclareAll(s);
            ExecuteList(routine.Statements, frame);
        }
        finally { EndFrame(frame); }
        return table;
    }

    // ---- system procedures and views ----

    /// <summary>
    /// sp_procedure_params_100_managed, as SqlCommandBuilder.DeriveParameters reads it: the return
    /// value, then each parameter with its direction and SqlDbType.
    /// </summary>
    private int ProcedureParameters(List<Argument> args)
    {
        string name = Values.ToText(args.FirstOrDefault(a => string.Equals(a.Name, "@procedure_name", StringComparison.OrdinalIgnoreCase))?.Value ?? args.FirstOrDefault()?.Value);
        var routine = name == null ? null : db.Routine(Sql.SplitName(name).Last());
        var text = SqlType.NVarChar(128);
        var columns = new List<ColumnInfo>
        {
            new("PARAMETER_NAME", text), new("PARAMETER_TYPE", SqlType.SmallInt), new("MANAGED_DATA_TYPE", SqlType.SmallInt),
            new("CHARACTER_MAXIMUM_LENGTH", SqlType.Int), new("NUMERIC_PRECISION", SqlType.SmallInt), new("NUMERIC_SCALE", SqlType.SmallInt),
            new("TYPE_CATALOG_NAME", text), new("TYPE_SCHEMA_NAME", text), new("TYPE_NAME", text), new("XML_CATALOGNAME", text),
            new("XML_SCHEMANAME", text), new("XML_SCHEMACOLLECTIONNAME", text), new("SS_DATETIME_PRECISION", SqlType.SmallInt),
        };
        results.Columns(columns);
        int count = 0;
        if (routine != null && routine.Type == "P")
        {
            routine.Parse();
            var rows = new List<(string, short, SqlType)> { ("@RETURN_VALUE", 4, SqlType.Int) };
            rows.AddRange(routine.Params.Select(p => (p.Name, (short)(p.IsOutput ? 2 : 1), p.Type)));
            foreach (var (pname, direction, type) in rows)
            {
                // Every integer type reports precision 10, while SQL Server reports 3 for tinyint,
                // 5 for smallint, 10 for int and 19 for bigint.
                results.Row(new object[]
                {
                    pname, direction, ManagedType(type), type.IsString || type.Kind == SqlTypeKind.VarBinary ? Math.Max(type.Length, 0) : null,
                    type.Kind == SqlTypeKind.Decimal ? (short)type.Precision : type.IsInteger ? (short)10 : null,
                    type.Kind == SqlTypeKind.Decimal ? (short)type.Scale : null,
                    null, null, type.Kind.ToString().ToLowerInvariant(), null, null, null, type.IsDate ? (short)3 : null,
                });
                count++;
            }
        }
        results.Done(DoneKind.DoneInProc, 0xC1, count);
        return 0;
    }

    private static short ManagedType(SqlType t) => t.Kind switch
    {
        SqlTypeKind.BigInt => 0, SqlTypeKind.Bit => 2, SqlTypeKind.Char => 3, SqlTypeKind.DateTime => 4, SqlTypeKind.Decimal => 5,
        SqlTypeKind.Float => 6, SqlTypeKind.Int => 8, SqlTypeKind.Money => 9, SqlTypeKind.NChar => 10, SqlTypeKind.NVarChar => 12,
        SqlTypeKind.Real => 13, SqlTypeKind.UniqueIdentifier => 14, SqlTypeKind.SmallInt => 16, SqlTypeKind.TinyInt => 20,
        SqlTypeKind.VarBinary => 21, SqlTypeKind.VarChar => 22, SqlTypeKind.Date => 31, _ => 12,
    };

    /// <summary>sys.dm_db_index_physical_stats: not kept by SQLite.</summary>
    public (string, List<ColumnInfo>) IndexPhysicalStats() =>
        throw new SqlError(50000, "The SQL Server stand-in does not serve sys.dm_db_index_physical_stats.");
}
