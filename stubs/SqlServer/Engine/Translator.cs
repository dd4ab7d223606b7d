// Stand-in for SQL Server (a host program): turns T-SQL expressions and queries into SQLite's SQL,
// working out the T-SQL type of each expression, so that SQLite does the storing, joining,
// grouping and sorting. Variables become SQLite parameters (@name); the T-SQL built-ins that
// SQLite lacks are functions the session registers (tsql_*, see Functions.cs).
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn.Engine;

/// <summary>An expression in SQLite's SQL, with its T-SQL type (null for NULL) and, for a string literal, its value.</summary>
public sealed record SqlExpr(string Sql, SqlType Type, string Literal = null)
{
    public static readonly SqlExpr Null = new("NULL", null);
}

/// <summary>A query in SQLite's SQL and the columns it gives.</summary>
public sealed record SqlQuery(string Sql, List<ColumnInfo> Columns, bool Ordered = false);

/// <summary>A multi-statement table-valued function the statement reads, run into a temporary table first.</summary>
public sealed record PreStep(Routine Function, List<SqlExpr> Arguments, string Table);

public sealed class Translator
{
    private sealed class Source
    {
        public string Alias, Table;
        public List<ColumnInfo> Columns;
        /// <summary>Columns of an APPLY without FROM: each stands for its expression.</summary>
        public Dictionary<string, SqlExpr> Computed;
    }

    private sealed class Scope
    {
        public Scope Outer;
        public List<Source> Sources = new();
        public Dictionary<string, List<ColumnInfo>> Ctes = new(StringComparer.OrdinalIgnoreCase);
        public List<ColumnInfo> Selected;
    }

    private readonly Session session;
    private readonly Frame frame;
    private readonly Stack<Dictionary<string, SqlExpr>> inline = new();
    private Scope scope;
    private int aliases;

    /// <summary>The SQLite parameters the SQL uses: variables (@name) and session values (@__name).</summary>
    public readonly HashSet<string> Parameters = new(StringComparer.OrdinalIgnoreCase);
    public readonly List<PreStep> PreSteps = new();

    public Translator(Session session, Frame frame)
    {
        this.session = session;
        this.frame = frame;
    }

    private static SqlError Unsupported(TSqlFragment f, string what = null) =>
        new(50000, $"The SQL Server stand-in does not run {what ?? f.GetType().Name}: {Sql.Text(f)}");

    // ---- queries ----

    /// <summary>A query; with names, its columns are given those names (a derived table's column list).</summary>
    public SqlQuery Query(QueryExpression q, WithCtesAndXmlNamespaces with = null, IList<string> names = null, List<VariableReference> assign = null)
    {
        var outer = scope;
        scope = new Scope { Outer = outer };
        try
        {
            string prefix = with == null ? "" : Ctes(with);
            var result = QueryBody(q, names, assign);
            return result with { Sql = prefix + result.Sql };
        }
        finally { scope = outer; }
    }

    private string Ctes(WithCtesAndXmlNamespaces with)
    {
        var parts = new List<string>();
        foreach (var cte in with.CommonTableExpressions)
        {
            var names = cte.Columns.Count > 0 ? cte.Columns.Select(c => c.Value).ToList() : null;
            var q = Query(cte.QueryExpression, null, names);
            scope.Ctes[cte.ExpressionName.Value] = q.Columns;
            parts.Add($"{Sql.Quote(cte.ExpressionName.Value)} AS ({q.Sql})");
        }
        return "WITH " + string.Join(", ", parts) + " ";
    }

    private SqlQuery QueryBody(QueryExpression q, IList<string> names, List<VariableReference> assign)
    {
        switch (q)
        {
            case QuerySpecification spec:
                return Specification(spec, names, assign);
            case QueryParenthesisExpression p:
                var inner = Query(p.QueryExpression, null, names);
                return q.OrderByClause == null ? inner : Wrap(inner, q.OrderByClause, null);
            case BinaryQueryExpression b:
                var first = Member(Query(b.FirstQueryExpression, null, names));
                var second = Member(Query(b.SecondQueryExpression));
                string op = b.BinaryQueryExpressionType switch
                {
                    BinaryQueryExpressionType.Union => b.All ? "UNION ALL" : "UNION",
                    BinaryQueryExpressionType.Except => "EXCEPT",
                    _ => "INTERSECT",
                };
                var columns = first.Columns.Select((c, i) => c with
                {
                    Type = i < second.Columns.Count ? Types.Wider(c.Type, second.Columns[i].Type) : c.Type,
                }).ToList();
                var union = new SqlQuery($"{first.Sql} {op} {second.Sql}", columns);
                if (q.OrderByClause == null) return union;
                scope.Selected = columns;
                return union with { Sql = union.Sql + OrderBy(q.OrderByClause), Ordered = true };
            default:
                throw Unsupported(q);
        }
    }

    /// <summary>A member of UNION: SQLite takes no ORDER BY or LIMIT inside one, so such a member is wrapped.</summary>
    private static SqlQuery Member(SqlQuery q) => q.Ordered ? q with { Sql = $"SELECT * FROM ({q.Sql})" } : q;

    private SqlQuery Wrap(SqlQuery inner, OrderByClause order, string limit)
    {
        scope.Selected = inner.Columns;
        return new SqlQuery($"SELECT * FROM ({inner.Sql}){(order != null ? OrderBy(order) : "")}{limit}", inner.Columns, true);
    }

    private SqlQuery Specification(QuerySpecification spec, IList<string> names, List<VariableReference> assign)
    {
        string from = spec.FromClause == null ? "" : " FROM " + string.Join(", ", spec.FromClause.TableReferences.Select(TableRef));
        var columns = new List<ColumnInfo>();
        var select = new List<string>();
        void Add(string name, SqlExpr e)
        {
            int i = columns.Count;
            if (names != null && i < names.Count) name = names[i];
            columns.Add(new ColumnInfo(name ?? "", e.Type ?? SqlType.Int));
            select.Add($"{e.Sql} AS {Sql.Quote(string.IsNullOrEmpty(name) ? "_c" + i : name)}");
        }
        foreach (var element in spec.SelectElements)
        {
            switch (element)
            {
                case SelectStarExpression star:
                    foreach (var (name, e) in Star(star)) Add(name, e);
                    break;
                case SelectScalarExpression s:
                    var expr = Scalar(s.Expression);
                    string colName = s.ColumnName?.Value
                        ?? (s.Expression is ColumnReferenceExpression c && c.MultiPartIdentifier != null ? c.MultiPartIdentifier.Identifiers.Last().Value : null);
                    Add(colName, expr);
                    break;
                case SelectSetVariable v when assign != null:
                    // Only SELECT @v = is taken; SQL Server also accepts compound assignments such
                    // as SELECT @v += in a select list.
                    if (v.AssignmentKind != AssignmentKind.Equals) throw Unsupported(v);
                    assign.Add(v.Variable);
                    Add(null, Scalar(v.Expression));
                    break;
                default:
                    throw Unsupported(element);
            }
        }
        string sql = "SELECT " + (spec.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + string.Join(", ", select) + from;
        if (spec.WhereClause != null) sql += " WHERE " + Predicate(spec.WhereClause.SearchCondition);
        if (spec.GroupByClause != null)
            sql += " GROUP BY " + string.Join(", ", spec.GroupByClause.GroupingSpecifications.Select(g =>
                g is ExpressionGroupingSpecification eg ? Grouped(Scalar(eg.Expression)) : throw Unsupported(g)));
        if (spec.HavingClause != null) sql += " HAVING " + Predicate(spec.HavingClause.SearchCondition);
        bool ordered = false;
        if (spec.OrderByClause != null)
        {
            scope.Selected = columns;
            sql += OrderBy(spec.OrderByClause);
            ordered = true;
        }
        if (spec.TopRowFilter != null)
        {
            // TOP with PERCENT or WITH TIES fails here, whereas SQL Server runs both.
            if (spec.TopRowFilter.Percent || spec.TopRowFilter.WithTies) throw Unsupported(spec.TopRowFilter);
            sql += " LIMIT " + Scalar(spec.TopRowFilter.Expression).Sql;
            ordered = true;
        }
        return new SqlQuery(sql, columns, ordered);
    }

    private static string Grouped(SqlExpr e) => e.Type != null && e.Type.IsString ? e.Sql + " COLLATE NOCASE" : e.Sql;

    private string OrderBy(OrderByClause order) =>
        " ORDER BY " + string.Join(", ", order.OrderByElements.Select(o =>
        {
            string term;
            var alias = o.Expression is ColumnReferenceExpression c && c.MultiPartIdentifier?.Count == 1
                ? scope.Selected?.Find(s => string.Equals(s.Name, c.MultiPartIdentifier.Identifiers[0].Value, StringComparison.OrdinalIgnoreCase)) : null;
            if (alias != null) term = Sql.Quote(alias.Name) + (alias.Type.IsString ? " COLLATE NOCASE" : "");
            else if (o.Expression is IntegerLiteral position) term = position.Value;
            else term = Grouped(Scalar(o.Expression));
            return term + (o.SortOrder == SortOrder.Descending ? " DESC" : "");
        }));

    private IEnumerable<(string, SqlExpr)> Star(SelectStarExpression star)
    {
        var sources = scope.Sources.AsEnumerable();
        if (star.Qualifier != null)
        {
            string q = star.Qualifier.Identifiers.Last().Value;
            sources = sources.Where(s => string.Equals(s.Alias, q, StringComparison.OrdinalIgnoreCase));
            if (!sources.Any()) throw new SqlError(4104, $"The multi-part identifier \"{Sql.Text(star.Qualifier)}\" could not be bound.");
        }
        foreach (var s in sources)
            foreach (var c in s.Columns)
                yield return (c.Name, s.Computed != null ? s.Computed[c.Name] : new SqlExpr($"{Sql.Quote(s.Alias)}.{Sql.Quote(c.Name)}", c.Type));
    }

    // ---- INSERT, UPDATE, DELETE ----

    /// <summary>OUTPUT inserted.x INTO: the columns SQLite's RETURNING gives, and where they go.</summary>
    public sealed record OutputInto(List<ColumnInfo> Columns, TableDef Target, List<string> TargetColumns);

    private TableDef Target(TableReference target) => target switch
    {
        NamedTableReference n => session.FindTable(Sql.Name(n.SchemaObject)) ?? throw new SqlError(208, $"Invalid object name '{Sql.Text(n.SchemaObject)}'."),
        VariableTableReference v => frame.TableVariable(v.Variable.Name),
        _ => throw Unsupported(target),
    };

    private ColumnDef ColumnOf(TableDef table, ColumnReferenceExpression c)
    {
        string name = c.MultiPartIdentifier.Identifiers.Last().Value;
        return table.Column(name) ?? throw new SqlError(207, $"Invalid column name '{name}'.");
    }

    /// <summary>
    /// INSERT: the values are converted to the columns' types, and the columns left out that have
    /// a DEFAULT get it (SQLite's own table has none).
    /// </summary>
    public (string Sql, TableDef Table, OutputInto Output) Insert(InsertSpecification spec, WithCtesAndXmlNamespaces with)
    {
        scope = new Scope();
        string prefix = with == null ? "" : Ctes(with);
        // An INSERT with an OUTPUT clause that has no INTO, or with TOP, fails here; SQL Server
        // runs both forms.
        if (spec.OutputClause != null || spec.TopRowFilter != null) throw Unsupported(spec);
        var table = Target(spec.Target);
        var columns = spec.Columns.Count > 0 ? spec.Columns.Select(c => ColumnOf(table, c)).ToList() : table.Columns.Where(c => !c.Identity).ToList();
        if (columns.Find(c => c.Identity) is ColumnDef identity)
            throw new SqlError(544, $"Cannot insert explicit value for identity column in table '{table.Name}' when IDENTITY_INSERT is set to OFF.");
        var defaulted = table.Columns.Where(c => !c.Identity && !columns.Contains(c) && c.Default != null).ToList();
        string Default(ColumnDef c) => c.Default != null ? Coerce(Constant(c.Default), c.Type).Sql : "NULL";
        string names = string.Join(", ", columns.Concat(defaulted).Select(c => Sql.Quote(c.Name)));
        string sql;
        switch (spec.InsertSource)
        {
            case ValuesInsertSource v when v.IsDefaultValues:
                sql = defaulted.Count == 0 ? $"INSERT INTO {table.SqliteName} DEFAULT VALUES"
                    : $"INSERT INTO {table.SqliteName} ({names}) VALUES ({string.Join(", ", defaulted.Select(Default))})";
                break;
            case ValuesInsertSource v:
                var rows = v.RowValues.Select(r =>
                {
                    // Both error numbers carry the text of error 110, whereas SQL Server's error
                    // 109 says there are more columns than values.
                    if (r.ColumnValues.Count != columns.Count)
                        throw new SqlError(r.ColumnValues.Count > columns.Count ? 110 : 109, "There are fewer columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement.");
                    return "(" + string.Join(", ", r.ColumnValues.Select((e, i) => e is DefaultLiteral ? Default(columns[i]) : Coerce(Scalar(e), columns[i].Type).Sql)
                        .Concat(defaulted.Select(Default))) + ")";
                }).ToList();
                sql = $"INSERT INTO {table.SqliteName} ({names}) VALUES {string.Join(", ", rows)}";
                break;
            case SelectInsertSource s:
                var q = Query(s.Select, null, columns.Select((_, i) => "_c" + i).ToList());
                if (q.Columns.Count != columns.Count)
                    throw new SqlError(121, "The select list for the INSERT statement contains fewer items than the insert list. The number of SELECT values must match the number of INSERT columns.");
                var values = columns.Select((c, i) => Coerce(new SqlExpr(Sql.Quote("_c" + i), q.Columns[i].Type), c.Type).Sql).Concat(defaulted.Select(Default));
                sql = $"INSERT INTO {table.SqliteName} ({names}) SELECT {string.Join(", ", values)} FROM ({q.Sql})";
                break;
            default:
                throw Unsupported(spec.InsertSource);
        }
        OutputInto output = null;
        if (spec.OutputIntoClause is OutputIntoClause o)
        {
            var outColumns = new List<ColumnInfo>();
            foreach (var e in o.SelectColumns)
            {
                // OUTPUT INTO takes only inserted.column references here; SQL Server also accepts
                // inserted.*, deleted columns and general expressions.
                if (e is not SelectScalarExpression { Expression: ColumnReferenceExpression c } || c.MultiPartIdentifier.Count != 2
                    || !c.MultiPartIdentifier.Identifiers[0].Value.Equals("inserted", StringComparison.OrdinalIgnoreCase)) throw Unsupported(e);
                var col = ColumnOf(table, c);
                outColumns.Add(new ColumnInfo(col.Name, col.Type));
            }
            var into = Target(o.IntoTable);
            var intoColumns = o.IntoTableColumns.Count > 0 ? o.IntoTableColumns.Select(c => ColumnOf(into, c).Name).ToList()
                : into.Columns.Where(c => !c.Identity).Select(c => c.Name).ToList();
            sql += " RETURNING " + string.Join(", ", outColumns.Select(c => Sql.Quote(c.Name)));
            output = new OutputInto(outColumns, into, intoColumns);
        }
        return (prefix + sql, table, output);
    }

    /// <summary>The table an UPDATE or DELETE changes: by itself, or as the one table of its FROM (an APPLY without FROM may stand beside it).</summary>
    private string ChangedTable(TableReference target, FromClause from)
    {
        if (from == null) return TableRef(target);
        string targetName = target is NamedTableReference n ? Sql.Name(n.SchemaObject) : ((VariableTableReference)target).Variable.Name;
        // UPDATE or DELETE with a FROM of more than one table reference, or one whose single table
        // is not the target, fails here; SQL Server accepts joins to other tables.
        if (from.TableReferences.Count != 1) throw Unsupported(from, "this FROM of UPDATE or DELETE");
        string sql = TableRef(from.TableReferences[0]);
        var tables = scope.Sources.Where(s => s.Computed == null).ToList();
        if (tables.Count != 1 || !(string.Equals(tables[0].Alias, targetName, StringComparison.OrdinalIgnoreCase) || string.Equals(tables[0].Table, targetName, StringComparison.OrdinalIgnoreCase)))
            throw Unsupported(from, "this FROM of UPDATE or DELETE");
        return sql;
    }

    public string Update(UpdateSpecification spec, WithCtesAndXmlNamespaces with)
    {
        scope = new Scope();
        string prefix = with == null ? "" : Ctes(with);
        // UPDATE with TOP or with an OUTPUT clause fails here, whereas SQL Server runs both.
        if (spec.TopRowFilter != null || spec.OutputClause != null || spec.OutputIntoClause != null) throw Unsupported(spec);
        string table = ChangedTable(spec.Target, spec.FromClause);
        var target = session.FindTable(scope.Sources.First(s => s.Computed == null).Table) ?? frame.TableVariable(scope.Sources[0].Table);
        var sets = spec.SetClauses.Select(c =>
        {
            if (c is not AssignmentSetClause { Column: not null, Variable: null, AssignmentKind: AssignmentKind.Equals } a) throw Unsupported(c);
            var col = ColumnOf(target, a.Column);
            return $"{Sql.Quote(col.Name)} = {Coerce(Scalar(a.NewValue), col.Type).Sql}";
        }).ToList();
        string sql = $"UPDATE {table} SET {string.Join(", ", sets)}";
        if (spec.WhereClause != null) sql += " WHERE " + Predicate(spec.WhereClause.SearchCondition);
        return prefix + sql;
    }

    public string Delete(DeleteSpecification spec, WithCtesAndXmlNamespaces with)
    {
        scope = new Scope();
        string prefix = with == null ? "" : Ctes(with);
        // DELETE with TOP or with an OUTPUT clause fails here, whereas SQL Server runs both.
        if (spec.TopRowFilter != null || spec.OutputClause != null || spec.OutputIntoClause != null) throw Unsupported(spec);
        string table = ChangedTable(spec.Target, spec.FromClause);
        string where = spec.WhereClause != null ? " WHERE " + Predicate(spec.WhereClause.SearchCondition) : "";
        return prefix + $"DELETE FROM {table}{where}";
    }

    // ---- FROM ----

    private Source AddSource(string alias, string table, List<ColumnInfo> columns)
    {
        var s = new Source { Alias = alias, Table = table, Columns = columns };
        scope.Sources.Add(s);
        return s;
    }

    private static List<ColumnInfo> ColumnsOf(TableDef t) => t.Columns.Select(c => new ColumnInfo(c.Name, c.Type, c.Nullable)).ToList();

    private string TableRef(TableReference t)
    {
        switch (t)
        {
            case NamedTableReference n:
            {
                string name = Sql.Name(n.SchemaObject);
                string alias = n.Alias?.Value ?? name;
                string schema = n.SchemaObject.SchemaIdentifier?.Value;
                if (string.Equals(schema, "sys", StringComparison.OrdinalIgnoreCase))
                {
                    var (sql, cols) = SystemView(name, n);
                    AddSource(alias, name, cols);
                    return $"{sql} AS {Sql.Quote(alias)}";
                }
                if (schema == null)
                    for (var s = scope; s != null; s = s.Outer)
                        if (s.Ctes.TryGetValue(name, out var cteColumns))
                        {
                            AddSource(alias, name, cteColumns);
                            return $"{Sql.Quote(name)} AS {Sql.Quote(alias)}";
                        }
                var table = session.FindTable(name) ?? throw new SqlError(208, $"Invalid object name '{Sql.Text(n.SchemaObject)}'.");
                AddSource(alias, name, ColumnsOf(table));
                return $"{table.SqliteName} AS {Sql.Quote(alias)}";
            }
            case VariableTableReference v:
            {
                var table = frame.TableVariable(v.Variable.Name);
                string alias = v.Alias?.Value ?? v.Variable.Name;
                AddSource(alias, v.Variable.Name, ColumnsOf(table));
                return $"{table.SqliteName} AS {Sql.Quote(alias)}";
            }
            case QueryDerivedTable d:
            {
                var q = Query(d.QueryExpression, null, d.Columns.Count > 0 ? d.Columns.Select(c => c.Value).ToList() : null);
                string alias = d.Alias?.Value ?? "_d" + aliases++;
                AddSource(alias, alias, q.Columns);
                return $"({q.Sql}) AS {Sql.Quote(alias)}";
            }
            case SchemaObjectFunctionTableReference f:
                return FunctionTable(f);
            case QualifiedJoin j:
            {
                string left = TableRef(j.FirstTableReference), right = TableRef(j.SecondTableReference);
                string kind = j.QualifiedJoinType switch
                {
                    QualifiedJoinType.Inner => "JOIN",
                    QualifiedJoinType.LeftOuter => "LEFT JOIN",
                    QualifiedJoinType.RightOuter => "RIGHT JOIN",
                    _ => "FULL JOIN",
                };
                return $"{left} {kind} {right} ON {Predicate(j.SearchCondition)}";
            }
            case UnqualifiedJoin u when u.UnqualifiedJoinType == UnqualifiedJoinType.CrossJoin:
                return $"{TableRef(u.FirstTableReference)} CROSS JOIN {TableRef(u.SecondTableReference)}";
            case UnqualifiedJoin u:
                return Apply(TableRef(u.FirstTableReference), u);
            case JoinParenthesisTableReference p:
                return $"({TableRef(p.Join)})";
            default:
                throw Unsupported(t);
        }
    }

    /// <summary>
    /// CROSS and OUTER APPLY, in the two forms SQLite can be given: a SELECT without FROM, whose
    /// columns stand for their expressions; and a TOP 1 of one table (its columns, or *), joined
    /// on the row id that its correlated ORDER BY picks first.
    /// </summary>
    private string Apply(string left, UnqualifiedJoin u)
    {
        // Only the two APPLY shapes named above are taken; SQL Server applies any table
        // expression, including table-valued functions and queries returning several rows.
        if (u.SecondTableReference is not QueryDerivedTable { QueryExpression: QuerySpecification spec } d || d.Alias == null)
            throw Unsupported(u, "this APPLY");
        string alias = d.Alias.Value;
        if (spec.FromClause == null)
        {
            var computed = new Dictionary<string, SqlExpr>(StringComparer.OrdinalIgnoreCase);
            var columns = new List<ColumnInfo>();
            foreach (var element in spec.SelectElements)
            {
                if (element is not SelectScalarExpression { ColumnName: not null } s) throw Unsupported(u, "this APPLY");
                var e = Scalar(s.Expression);
                computed[s.ColumnName.Value] = e;
                columns.Add(new ColumnInfo(s.ColumnName.Value, e.Type ?? SqlType.Int));
            }
            AddSource(alias, alias, columns).Computed = computed;
            return left;
        }
        if (spec.TopRowFilter?.Expression is not IntegerLiteral { Value: "1" } || spec.GroupByClause != null
            || spec.FromClause.TableReferences.Count != 1 || spec.FromClause.TableReferences[0] is not NamedTableReference inner)
            throw Unsupported(u, "this APPLY");
        var table = session.FindTable(Sql.Name(inner.SchemaObject)) ?? throw new SqlError(208, $"Invalid object name '{Sql.Text(inner.SchemaObject)}'.");
        var all = ColumnsOf(table);
        var chosen = new List<ColumnInfo>();
        foreach (var element in spec.SelectElements)
        {
            if (element is SelectStarExpression) chosen.AddRange(all);
            else if (element is SelectScalarExpression { Expression: ColumnReferenceExpression c } s
                     && (s.ColumnName == null || s.ColumnName.Value.Equals(c.MultiPartIdentifier.Identifiers.Last().Value, StringComparison.OrdinalIgnoreCase)))
                chosen.Add(all.Find(a => a.Name.Equals(c.MultiPartIdentifier.Identifiers.Last().Value, StringComparison.OrdinalIgnoreCase))
                           ?? throw new SqlError(207, $"Invalid column name '{c.MultiPartIdentifier.Identifiers.Last().Value}'."));
            else throw Unsupported(u, "this APPLY");
        }
        // The row-id subquery sees the tables on the left, as the APPLY's query does.
        var outer = scope;
        scope = new Scope { Outer = outer };
        string innerAlias = inner.Alias?.Value ?? Sql.Name(inner.SchemaObject);
        AddSource(innerAlias, Sql.Name(inner.SchemaObject), all);
        string pick = $"SELECT {Sql.Quote(innerAlias)}.rowid FROM {table.SqliteName} AS {Sql.Quote(innerAlias)}";
        if (spec.WhereClause != null) pick += " WHERE " + Predicate(spec.WhereClause.SearchCondition);
        if (spec.OrderByClause != null) { scope.Selected = new List<ColumnInfo>(); pick += OrderBy(spec.OrderByClause); }
        scope = outer;
        AddSource(alias, alias, chosen);
        string join = u.UnqualifiedJoinType == UnqualifiedJoinType.OuterApply ? "LEFT JOIN" : "JOIN";
        return $"{left} {join} {table.SqliteName} AS {Sql.Quote(alias)} ON {Sql.Quote(alias)}.rowid = ({pick} LIMIT 1)";
    }

    private string FunctionTable(SchemaObjectFunctionTableReference f)
    {
        string name = Sql.Name(f.SchemaObject);
        string alias = f.Alias?.Value ?? name;
        if (string.Equals(f.SchemaObject.SchemaIdentifier?.Value, "sys", StringComparison.OrdinalIgnoreCase))
        {
            var (sql, cols) = SystemView(name, f);
            AddSource(alias, name, cols);
            return $"{sql} AS {Sql.Quote(alias)}";
        }
        var routine = session.FindRoutine(name);
        if (routine == null || routine.Type is not ("IF" or "TF")) throw new SqlError(208, $"Invalid object name '{Sql.Text(f.SchemaObject)}'.");
        routine.Parse();
        var args = Arguments(routine, f.Parameters);
        if (routine.Type == "IF")
        {
            inline.Push(args);
            var outer = scope;
            scope = null;
            try
            {
                var q = Query(routine.InlineSelect.QueryExpression, routine.InlineSelect.WithCtesAndXmlNamespaces);
                AddSourceIn(outer, alias, name, q.Columns);
                return $"({q.Sql}) AS {Sql.Quote(alias)}";
            }
            finally { scope = outer; inline.Pop(); }
        }
        string temp = $"{frame.ScopeName}#tvf{PreSteps.Count + 1}";
        PreSteps.Add(new PreStep(routine, routine.Params.Select(p => args[p.Name]).ToList(), temp));
        var def = TableDef.From(temp, routine.ReturnTable.Definition);
        AddSource(alias, name, ColumnsOf(def));
        return $"temp.{Sql.Quote(temp)} AS {Sql.Quote(alias)}";
    }

    private void AddSourceIn(Scope target, string alias, string table, List<ColumnInfo> columns) =>
        target.Sources.Add(new Source { Alias = alias, Table = table, Columns = columns });

    /// <summary>A routine's arguments by parameter name, converted to the parameters' types; DEFAULT or a missing one takes the parameter's default.</summary>
    private Dictionary<string, SqlExpr> Arguments(Routine routine, IList<ScalarExpression> given)
    {
        if (given.Count > routine.Params.Count)
            throw new SqlError(8144, $"Procedure or function {routine.Name} has too many arguments specified.");
        var args = new Dictionary<string, SqlExpr>(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < routine.Params.Count; i++)
        {
            var p = routine.Params[i];
            ScalarExpression e = i < given.Count && given[i] is not DefaultLiteral ? given[i] : p.Default;
            if (e == null)
                throw new SqlError(313, $"An insufficient number of arguments were supplied for the procedure or function {routine.Name}.");
            args[p.Name] = Coerce(i < given.Count && given[i] is not DefaultLiteral ? Scalar(e) : Constant(e), p.Type);
        }
        return args;
    }

    /// <summary>A parameter's default, which sees no variables.</summary>
    private SqlExpr Constant(ScalarExpression e)
    {
        inline.Push(new Dictionary<string, SqlExpr>());
        try { return Scalar(e); } finally { inline.Pop(); }
    }

    /// <summary>The catalog views and functions the repository's SQL reads.</summary>
    private (string, List<ColumnInfo>) SystemView(string name, TSqlFragment f)
    {
        switch (name.ToLowerInvariant())
        {
            case "databases":
                var rows = session.Server.Databases().Select(d =>
                    $"SELECT {d.Id} AS database_id, {Sql.Literal(d.Name)} AS name, {Sql.Literal(Values.ToStorage(d.Created) as string)} AS create_date");
                return ($"({string.Join(" UNION ALL ", rows)})", new List<ColumnInfo>
                {
                    new("database_id", SqlType.Int), new("name", SqlType.NVarChar(128)), new("create_date", SqlType.DateTime),
                });
            case "indexes":
                return ("(SELECT t.object_id AS object_id, i.name AS name, i.object_id AS index_id FROM __objects i JOIN __objects t ON t.type = 'U' AND t.name = i.parent WHERE i.type = 'IX')",
                    new List<ColumnInfo> { new("object_id", SqlType.Int), new("name", SqlType.NVarChar(128)), new("index_id", SqlType.Int) });
            case "dm_db_index_physical_stats":
                return session.IndexPhysicalStats();
            // Only sys.databases, sys.indexes and sys.dm_db_index_physical_stats are known here;
            // every other catalog view gives error 208, although SQL Server has them.
            default:
                throw new SqlError(208, $"Invalid object name '{Sql.Text(f)}'.");
        }
    }

    // ---- scalar expressions ----

    public SqlExpr Scalar(ScalarExpression e)
    {
        switch (e)
        {
            case null:
                return SqlExpr.Null;
            case IntegerLiteral i:
                // An integer literal beyond int's range is typed bigint here, whereas SQL Server
                // types such a constant as decimal.
                return new SqlExpr(i.Value, long.Parse(i.Value) > int.MaxValue ? SqlType.BigInt : SqlType.Int);
            case NumericLiteral n:
            {
                int dot = n.Value.IndexOf('.');
                byte scale = (byte)(dot < 0 ? 0 : n.Value.Length - dot - 1);
                return new SqlExpr(dot == n.Value.Length - 1 ? n.Value + "0" : n.Value, SqlType.Decimal((byte)Math.Max(n.Value.Length - 1, 1), scale));
            }
            case StringLiteral s:
                return new SqlExpr(Sql.Literal(s.Value), new SqlType(s.IsNational ? SqlTypeKind.NVarChar : SqlTypeKind.VarChar, Math.Max(s.Value.Length, 1)), s.Value);
            case NullLiteral:
                return SqlExpr.Null;
            case VariableReference v:
                return Variable(v.Name);
            case GlobalVariableExpression g:
                return Global(g.Name, g);
            case ColumnReferenceExpression c:
                return Column(c);
            case ParenthesisExpression p:
            {
                var inner = Scalar(p.Expression);
                return inner with { Sql = "(" + inner.Sql + ")" };
            }
            case UnaryExpression u:
            {
                var operand = Scalar(u.Expression);
                return u.UnaryExpressionType switch
                {
                    UnaryExpressionType.Negative => new SqlExpr($"(-{operand.Sql})", operand.Type),
                    UnaryExpressionType.Positive => operand,
                    _ => new SqlExpr($"(~{operand.Sql})", operand.Type),
                };
            }
            case BinaryExpression b:
                return Arithmetic(b);
            case FunctionCall f:
                return Function(f);
            case CastCall c:
                return Cast(Scalar(c.Parameter), Types.From(c.DataType));
            case ConvertCall c:
                return Cast(Scalar(c.Parameter), Types.From(c.DataType));
            case LeftFunctionCall l when l.Parameters.Count == 2:
            {
                var s = Scalar(l.Parameters[0]);
                return new SqlExpr($"substr({s.Sql}, 1, {Scalar(l.Parameters[1]).Sql})", StringType(s.Type));
            }
            case SearchedCaseExpression c:
                return Case(null, c.WhenClauses.Select(w => (Predicate(w.WhenExpression), Scalar(w.ThenExpression))).ToList(), c.ElseExpression);
            case SimpleCaseExpression c:
            {
                var input = Scalar(c.InputExpression);
                return Case(input.Sql, c.WhenClauses.Select(w => (Coerce(Scalar(w.WhenExpression), input.Type).Sql, Scalar(w.ThenExpression))).ToList(), c.ElseExpression, input);
            }
            case NullIfExpression n:
            {
                var a = Scalar(n.FirstExpression);
                return new SqlExpr($"nullif({a.Sql}, {Coerce(Scalar(n.SecondExpression), a.Type).Sql})", a.Type);
            }
            case ScalarSubquery sq:
            {
                var q = Query(sq.QueryExpression);
                return new SqlExpr($"({q.Sql})", q.Columns.Count > 0 ? q.Columns[0].Type : null);
            }
            default:
                throw Unsupported(e);
        }
    }

    private SqlExpr Variable(string name)
    {
        if (inline.Count > 0)
            return inline.Peek().TryGetValue(name, out var bound) ? bound
                : throw new SqlError(137, $"Must declare the scalar variable \"{name}\".");
        var v = frame.Variable(name);
        string param = "@" + name.TrimStart('@').ToLowerInvariant();
        Parameters.Add(param);
        return new SqlExpr(param, v.Type);
    }

    /// <summary>@@ROWCOUNT, @@FETCH_STATUS and SCOPE_IDENTITY(): bound from the session as @__name.</summary>
    private SqlExpr Global(string name, TSqlFragment f)
    {
        string key = name.TrimStart('@').ToLowerInvariant();
        SqlType type = key switch
        {
            "rowcount" or "fetch_status" => SqlType.Int,
            "scope_identity" => SqlType.Decimal(38, 0),
            _ => throw Unsupported(f, "the global " + name),
        };
        Parameters.Add("@__" + key);
        return new SqlExpr("@__" + key, type);
    }

    private SqlExpr Column(ColumnReferenceExpression c)
    {
        if (c.ColumnType != ColumnType.Regular || c.MultiPartIdentifier == null) throw Unsupported(c);
        var ids = c.MultiPartIdentifier.Identifiers;
        string column = ids.Last().Value;
        string qualifier = ids.Count > 1 ? ids[ids.Count - 2].Value : null;
        for (var s = scope; s != null; s = s.Outer)
        {
            foreach (var source in s.Sources)
            {
                if (qualifier != null && !string.Equals(qualifier, source.Alias, StringComparison.OrdinalIgnoreCase)) continue;
                var col = source.Columns.Find(x => string.Equals(x.Name, column, StringComparison.OrdinalIgnoreCase));
                if (col == null) continue;
                if (source.Computed != null) return source.Computed[col.Name];
                return new SqlExpr($"{Sql.Quote(source.Alias)}.{Sql.Quote(col.Name)}", col.Type);
            }
        }
        if (qualifier != null && !AnySource(qualifier))
            throw new SqlError(4104, $"The multi-part identifier \"{Sql.Text(c)}\" could not be bound.");
        throw new SqlError(207, $"Invalid column name '{column}'.");
    }

    private bool AnySource(string alias)
    {
        for (var s = scope; s != null; s = s.Outer)
            if (s.Sources.Any(x => string.Equals(x.Alias, alias, StringComparison.OrdinalIgnoreCase))) return true;
        return false;
    }

    private static SqlType StringType(SqlType t) => t != null && t.IsString ? t : SqlType.NVarChar(4000);

    private SqlExpr Arithmetic(BinaryExpression b)
    {
        var a = Scalar(b.FirstExpression);
        var c = Scalar(b.SecondExpression);
        if (b.BinaryExpressionType == BinaryExpressionType.Add && (a.Type?.IsString ?? c.Type?.IsString ?? false) && (c.Type?.IsString ?? true))
        {
            // The result is always typed nvarchar here, capped at 4000 characters, even when both
            // sides are varchar; SQL Server gives varchar for two varchar operands.
            int length = a.Type == null || c.Type == null || a.Type.Length < 0 || c.Type.Length < 0 ? -1 : Math.Min(a.Type.Length + c.Type.Length, 4000);
            return new SqlExpr($"({a.Sql} || {c.Sql})", new SqlType(SqlTypeKind.NVarChar, length));
        }
        bool date = a.Type?.IsDate == true && c.Type?.IsNumeric == true;
        if (date && b.BinaryExpressionType is BinaryExpressionType.Add or BinaryExpressionType.Subtract)
            return new SqlExpr($"tsql_dateadd('day', {(b.BinaryExpressionType == BinaryExpressionType.Subtract ? "-" : "")}({c.Sql}), {a.Sql})", a.Type);
        var type = Types.Wider(a.Type, c.Type);
        if (type != null && type.IsString) throw new SqlError(402, $"The data types are incompatible in the {b.BinaryExpressionType} operator.");
        if (a.Type?.IsString == true) a = Coerce(a, type);
        if (c.Type?.IsString == true) c = Coerce(c, type);
        string op = b.BinaryExpressionType switch
        {
            BinaryExpressionType.Add => "+",
            BinaryExpressionType.Subtract => "-",
            BinaryExpressionType.Multiply => "*",
            BinaryExpressionType.Divide => "/",
            BinaryExpressionType.Modulo => "%",
            BinaryExpressionType.BitwiseAnd => "&",
            BinaryExpressionType.BitwiseOr => "|",
            _ => throw Unsupported(b),
        };
        // SQL Server works out a quotient's precision and scale from both operands' precisions and
        // scales; here the result is always precision 38, with the wider operand's scale raised to
        // at least 6.
        if (op == "/" && type?.Kind == SqlTypeKind.Decimal) type = SqlType.Decimal(38, Math.Max(type.Scale, (byte)6));
        return new SqlExpr(op is "/" or "%" ? $"({a.Sql} {op} tsql_nonzero({c.Sql}))" : $"({a.Sql} {op} {c.Sql})", type);
    }

    private SqlExpr Case(string input, List<(string When, SqlExpr Then)> whens, ScalarExpression elseExpression, SqlExpr inputExpr = null)
    {
        var otherwise = elseExpression != null ? Scalar(elseExpression) : SqlExpr.Null;
        var type = whens.Aggregate(otherwise.Type, (t, w) => Types.Wider(t, w.Then.Type));
        string sql = "CASE" + (input != null ? " " + input : "")
            + string.Concat(whens.Select(w => $" WHEN {w.When} THEN {Coerce(w.Then, type).Sql}"))
            + (elseExpression != null ? $" ELSE {Coerce(otherwise, type).Sql}" : "") + " END";
        return new SqlExpr(sql, type);
    }

    /// <summary>
    /// An expression converted to the type given, as SQL Server converts implicitly and by CAST:
    /// only where SQLite's own handling would differ.
    /// </summary>
    public SqlExpr Coerce(SqlExpr e, SqlType target)
    {
        if (target == null || e.Type == null || e.Type == target) return e with { Type = target ?? e.Type };
        var source = e.Type;
        if (target.IsDate)
        {
            if (e.Literal != null)
            {
                DateTime d = Values.TryParseDateTime(e.Literal, out var parsed) ? parsed
                    : throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
                return new SqlExpr(Sql.Literal((string)Values.ToStorage(d, target)), target);
            }
            if (source.IsDate && (target.Kind == SqlTypeKind.DateTime || source.Kind == SqlTypeKind.Date)) return e with { Type = target };
            return new SqlExpr($"tsql_cast({e.Sql}, '{target}')", target);
        }
        if (target.IsInteger && target.Kind != SqlTypeKind.Bit)
        {
            if (source.IsInteger) return e with { Type = target };
            if (source.IsNumeric) return new SqlExpr($"CAST({e.Sql} AS INTEGER)", target);
        }
        if (target.IsNumeric && target.Kind != SqlTypeKind.Bit && !target.IsInteger && source.IsNumeric)
            return new SqlExpr(target.Kind is SqlTypeKind.Decimal or SqlTypeKind.Money ? $"round({e.Sql}, {(target.Kind == SqlTypeKind.Money ? 4 : target.Scale)})" : $"CAST({e.Sql} AS REAL)", target);
        if (target.Kind == SqlTypeKind.Bit && source.Kind == SqlTypeKind.Bit) return e with { Type = target };
        if (target.IsString && source.IsString)
            return target.Length > 0 && (source.Length < 0 || source.Length > target.Length) ? new SqlExpr($"substr({e.Sql}, 1, {target.Length})", target) : e with { Type = target };
        if (target.IsString && source.IsInteger && source.Kind != SqlTypeKind.Bit) return new SqlExpr($"CAST({e.Sql} AS TEXT)", target);
        if (target.Kind == SqlTypeKind.UniqueIdentifier && e.Literal != null)
            return new SqlExpr(Sql.Literal(Guid.TryParse(e.Literal, out var g) ? (string)Values.ToStorage(g)
                : throw new SqlError(8169, "Conversion failed when converting from a character string to uniqueidentifier.")), target);
        if (target.Kind == SqlTypeKind.UniqueIdentifier && source.IsString) return new SqlExpr($"upper({e.Sql})", target);
        return new SqlExpr($"tsql_cast({e.Sql}, '{target}')", target);
    }

    private SqlExpr Cast(SqlExpr e, SqlType target) =>
        target.IsString && target.Length == 1 && e.Type != null && !e.Type.IsString ? Coerce(e, target with { Length = 30 }) with { Type = target with { Length = 30 } } : Coerce(e, target);

    // ---- functions ----

    private static readonly HashSet<string> Aggregates = new(StringComparer.OrdinalIgnoreCase) { "COUNT", "SUM", "AVG", "MIN", "MAX", "STDEVP" };

    private SqlExpr Function(FunctionCall f)
    {
        string name = f.FunctionName.Value.ToUpperInvariant();
        if (f.CallTarget != null)
        {
            if (f.CallTarget is not MultiPartIdentifierCallTarget) throw Unsupported(f);
            return UserFunction(f);
        }
        var args = f.Parameters;
        SqlExpr Arg(int i) => Scalar(args[i]);
        string Sqls(int from = 0) => string.Join(", ", args.Skip(from).Select(a => Scalar(a).Sql));
        string Part(int i) => args[i] switch
        {
            IdentifierLiteral l => l.Value.ToLowerInvariant(),
            ColumnReferenceExpression c => c.MultiPartIdentifier.Identifiers[0].Value.ToLowerInvariant(),
            _ => throw Unsupported(f),
        };
        void Count(int min, int max)
        {
            if (args.Count < min || args.Count > max)
                throw new SqlError(174, $"The {name.ToLowerInvariant()} function requires {min} argument(s).");
        }
        if (Aggregates.Contains(name))
        {
            string distinct = f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "";
            if (name == "COUNT")
            {
                string counted = args.Count == 1 && args[0] is ColumnReferenceExpression { ColumnType: ColumnType.Wildcard } ? "*" : distinct + Sqls();
                return Window(f, $"count({counted})", SqlType.Int);
            }
            Count(1, 1);
            var arg = Arg(0);
            var t = arg.Type ?? SqlType.Int;
            switch (name)
            {
                case "MIN": case "MAX":
                    return Window(f, $"{name.ToLowerInvariant()}({distinct}{(t.IsString ? arg.Sql + " COLLATE NOCASE" : arg.Sql)})", t);
                case "SUM": case "AVG":
                    var result = t.Kind is SqlTypeKind.Bit or SqlTypeKind.TinyInt or SqlTypeKind.SmallInt ? SqlType.Int
                        : t.Kind == SqlTypeKind.Decimal ? SqlType.Decimal(38, name == "AVG" ? Math.Max(t.Scale, (byte)6) : t.Scale)
                        : t.Kind == SqlTypeKind.Real ? SqlType.Float : t;
                    string call = Window(f, $"{(name == "SUM" ? "sum" : "avg")}({distinct}{arg.Sql})", result).Sql;
                    return new SqlExpr(result.IsInteger && name == "AVG" ? $"CAST({call} AS INTEGER)" : call, result);
                default:
                    return Window(f, $"tsql_stdevp({distinct}{arg.Sql})", SqlType.Float);
            }
        }
        switch (name)
        {
            case "ROW_NUMBER": return Window(f, "row_number()", SqlType.BigInt);
            case "ISNULL":
            {
                Count(2, 2);
                var a = Arg(0);
                var type = a.Type ?? Arg(1).Type;
                return new SqlExpr($"ifnull({a.Sql}, {Coerce(Arg(1), type).Sql})", type);
            }
            case "GETDATE": return new SqlExpr("tsql_getdate()", SqlType.DateTime);
            case "GETUTCDATE": return new SqlExpr("tsql_getutcdate()", SqlType.DateTime);
            case "DATEADD":
            {
                Count(3, 3);
                var d = Arg(2);
                return new SqlExpr($"tsql_dateadd('{Part(0)}', {Arg(1).Sql}, {Coerce(d, SqlType.DateTime).Sql})", d.Type?.IsDate == true ? d.Type : SqlType.DateTime);
            }
            case "DATEDIFF":
                Count(3, 3);
                return new SqlExpr($"tsql_datediff('{Part(0)}', {Coerce(Arg(1), SqlType.DateTime).Sql}, {Coerce(Arg(2), SqlType.DateTime).Sql})", SqlType.Int);
            case "LEN":
                Count(1, 1);
                return new SqlExpr($"length(rtrim(CAST({Arg(0).Sql} AS TEXT), ' '))", SqlType.Int);
            case "SUBSTRING":
                Count(3, 3);
                return new SqlExpr($"substr({Sqls()})", StringType(Arg(0).Type));
            case "CHARINDEX":
                Count(2, 3);
                return new SqlExpr($"tsql_charindex({Sqls()})", SqlType.Int);
            case "LTRIM": case "RTRIM":
                Count(1, 1);
                return new SqlExpr($"{name.ToLowerInvariant()}({Arg(0).Sql})", StringType(Arg(0).Type));
            case "NEWID": return new SqlExpr("tsql_newid()", SqlType.UniqueIdentifier);
            case "SCOPE_IDENTITY": return Global("scope_identity", f);
            case "DB_ID":
                Count(0, 1);
                return new SqlExpr($"tsql_db_id({(args.Count == 0 ? "NULL" : Arg(0).Sql)})", SqlType.Int);
            case "OBJECT_ID":
                Count(1, 2);
                return new SqlExpr($"tsql_object_id({Arg(0).Sql}, {(args.Count == 2 ? Arg(1).Sql : "NULL")})", SqlType.Int);
            case "OBJECT_NAME":
                Count(1, 1);
                return new SqlExpr($"tsql_object_name({Arg(0).Sql})", SqlType.NVarChar(128));
            case "OBJECTPROPERTY":
                Count(2, 2);
                return new SqlExpr($"tsql_objectproperty({Sqls()})", SqlType.Int);
            case "COL_LENGTH":
                Count(2, 2);
                return new SqlExpr($"tsql_col_length({Sqls()})", SqlType.SmallInt);
            case "SERVERPROPERTY":
                Count(1, 1);
                return new SqlExpr($"tsql_serverproperty({Arg(0).Sql})", SqlType.NVarChar(128));
            case "QUOTENAME":
                Count(1, 2);
                return new SqlExpr($"tsql_quotename({Sqls()})", SqlType.NVarChar(258));
            default:
                // Only the built-ins listed above are known; any other, such as UPPER or REPLACE,
                // which SQL Server has, fails here with error 195.
                throw new SqlError(195, $"'{f.FunctionName.Value}' is not a recognized built-in function name.");
        }
    }

    private SqlExpr Window(FunctionCall f, string call, SqlType type)
    {
        if (f.OverClause == null) return new SqlExpr(call, type);
        var parts = new List<string>();
        if (f.OverClause.Partitions.Count > 0) parts.Add("PARTITION BY " + string.Join(", ", f.OverClause.Partitions.Select(p => Grouped(Scalar(p)))));
        if (f.OverClause.OrderByClause != null)
        {
            var saved = scope.Selected;
            scope.Selected = null;
            parts.Add(OrderBy(f.OverClause.OrderByClause).TrimStart());
            scope.Selected = saved;
        }
        // A window frame such as ROWS BETWEEN fails here, whereas SQL Server accepts ROWS and
        // RANGE frames.
        if (f.OverClause.WindowFrameClause != null) throw Unsupported(f.OverClause);
        return new SqlExpr($"{call} OVER ({string.Join(" ", parts)})", type);
    }

    /// <summary>
    /// A scalar user function: written into the SQL itself when its body is only DECLARE, SET,
    /// IF ... RETURN and RETURN; otherwise called through tsql_udf, which runs its body.
    /// </summary>
    private SqlExpr UserFunction(FunctionCall f)
    {
        var routine = session.FindRoutine(f.FunctionName.Value);
        if (routine == null || routine.Type != "FN")
            throw new SqlError(4121, $"Cannot find either column \"{((MultiPartIdentifierCallTarget)f.CallTarget).MultiPartIdentifier.Identifiers.Last().Value}\" or the user-defined function or aggregate \"{Sql.Text(f.CallTarget)}{f.FunctionName.Value}\", or the name is ambiguous.");
        routine.Parse();
        var args = Arguments(routine, f.Parameters);
        inline.Push(new Dictionary<string, SqlExpr>(args, StringComparer.OrdinalIgnoreCase));
        var outer = scope;
        scope = null;
        try
        {
            var body = Inline(Flatten(routine.Statements), 0);
            if (body != null) return Coerce(body, routine.ReturnType) with { Type = routine.ReturnType };
        }
        finally { scope = outer; inline.Pop(); }
        var values = routine.Params.Select(p => args[p.Name].Sql);
        return new SqlExpr($"tsql_udf({Sql.Literal(routine.Name)}{string.Concat(values.Select(v => ", " + v))})", routine.ReturnType);
    }

    private static List<TSqlStatement> Flatten(IEnumerable<TSqlStatement> statements) =>
        statements.SelectMany(s => s is BeginEndBlockStatement b ? Flatten(b.StatementList.Statements) : new List<TSqlStatement> { s }).ToList();

    private SqlExpr Inline(List<TSqlStatement> statements, int i)
    {
        var env = inline.Peek();
        for (; i < statements.Count; i++)
        {
            switch (statements[i])
            {
                case DeclareVariableStatement d:
                    foreach (var v in d.Declarations)
                    {
                        var type = Types.From(v.DataType);
                        env[v.VariableName.Value] = v.Value != null ? Coerce(Scalar(v.Value), type) : new SqlExpr("NULL", type);
                    }
                    break;
                case SetVariableStatement s when s.AssignmentKind == AssignmentKind.Equals && s.Expression != null && env.ContainsKey(s.Variable.Name):
                    env[s.Variable.Name] = Coerce(Scalar(s.Expression), env[s.Variable.Name].Type);
                    break;
                case ReturnStatement r:
                    return Scalar(r.Expression);
                case IfStatement f when Returns(f.ThenStatement) is ReturnStatement then:
                {
                    string condition = Predicate(f.Predicate);
                    var whenTrue = Scalar(then.Expression);
                    var otherwise = f.ElseStatement != null
                        ? (Returns(f.ElseStatement) is ReturnStatement r2 ? Scalar(r2.Expression) : null)
                        : Inline(statements, i + 1);
                    if (otherwise == null) return null;
                    var type = Types.Wider(whenTrue.Type, otherwise.Type);
                    return new SqlExpr($"CASE WHEN {condition} THEN {Coerce(whenTrue, type).Sql} ELSE {Coerce(otherwise, type).Sql} END", type);
                }
                default:
                    return null;
            }
        }
        return null;
    }

    private static TSqlStatement Returns(TSqlStatement s) =>
        s is BeginEndBlockStatement b && b.StatementList.Statements.Count == 1 ? b.StatementList.Statements[0] : s;

    // ---- predicates ----

    public string Predicate(BooleanExpression b)
    {
        switch (b)
        {
            case BooleanComparisonExpression c:
            {
                string op = c.ComparisonType switch
                {
                    BooleanComparisonType.Equals => "=",
                    BooleanComparisonType.NotEqualToBrackets or BooleanComparisonType.NotEqualToExclamation => "<>",
                    BooleanComparisonType.GreaterThan => ">",
                    BooleanComparisonType.LessThan => "<",
                    BooleanComparisonType.GreaterThanOrEqualTo or BooleanComparisonType.NotLessThan => ">=",
                    BooleanComparisonType.LessThanOrEqualTo or BooleanComparisonType.NotGreaterThan => "<=",
                    _ => throw Unsupported(c),
                };
                var (x, y) = Comparable(Scalar(c.FirstExpression), Scalar(c.SecondExpression));
                return $"{x.Sql} {op} {y.Sql}{Collate(x, y)}";
            }
            case BooleanBinaryExpression bb:
                return $"{Predicate(bb.FirstExpression)} {(bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? "AND" : "OR")} {Predicate(bb.SecondExpression)}";
            case BooleanNotExpression n:
                return $"NOT ({Predicate(n.Expression)})";
            case BooleanParenthesisExpression p:
                return $"({Predicate(p.Expression)})";
            case BooleanIsNullExpression n:
                return $"{Scalar(n.Expression).Sql} IS {(n.IsNot ? "NOT " : "")}NULL";
            case BooleanTernaryExpression t:
            {
                var x = Scalar(t.FirstExpression);
                var (_, low) = Comparable(x, Scalar(t.SecondExpression));
                var (_, high) = Comparable(x, Scalar(t.ThirdExpression));
                string not = t.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? "NOT " : "";
                return $"{x.Sql} {not}BETWEEN {low.Sql} AND {high.Sql}{Collate(x, low)}";
            }
            case InPredicate i:
            {
                var x = Scalar(i.Expression);
                string not = i.NotDefined ? "NOT " : "";
                if (i.Subquery != null)
                    return $"{x.Sql}{Collate(x, x)} {not}IN ({Query(i.Subquery.QueryExpression).Sql})";
                var items = i.Values.Select(v => Comparable(x, Scalar(v)).Item2.Sql);
                return $"{x.Sql}{Collate(x, x)} {not}IN ({string.Join(", ", items)})";
            }
            case LikePredicate l:
            {
                string like = $"{Scalar(l.FirstExpression).Sql} LIKE {Scalar(l.SecondExpression).Sql}";
                if (l.EscapeExpression != null) like += " ESCAPE " + Scalar(l.EscapeExpression).Sql;
                return l.NotDefined ? $"NOT ({like})" : like;
            }
            case ExistsPredicate e:
                return $"EXISTS ({Query(e.Subquery.QueryExpression).Sql})";
            default:
                throw Unsupported(b);
        }
    }

    /// <summary>Two sides of a comparison, the one converted to the other's type as SQL Server does (a string to a date or number).</summary>
    private (SqlExpr, SqlExpr) Comparable(SqlExpr x, SqlExpr y)
    {
        if (x.Type == null || y.Type == null || x.Type.IsString == y.Type.IsString && x.Type.IsDate == y.Type.IsDate) return (x, y);
        var type = Types.Wider(x.Type, y.Type);
        return (x.Type.Kind == type.Kind ? x : Coerce(x, type), y.Type.Kind == type.Kind ? y : Coerce(y, type));
    }

    private static string Collate(SqlExpr x, SqlExpr y) =>
        (x.Type?.IsString ?? false) || (y.Type?.IsString ?? false) || x.Type?.Kind == SqlTypeKind.UniqueIdentifier ? " COLLATE NOCASE" : "";
}
