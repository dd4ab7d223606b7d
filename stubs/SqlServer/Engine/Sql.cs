// Stand-in for SQL Server (a host program): parsing T-SQL with ScriptDom and writing SQLite's SQL.
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn.Engine;

public static class Sql
{
    /// <summary>Parses a batch; a syntax error is SQL Server's error 102.</summary>
    public static TSqlScript Parse(string text)
    {
        var parser = new TSql160Parser(true);
        var fragment = parser.Parse(new StringReader(text), out IList<ParseError> errors);
        if (errors.Count > 0)
            throw new SqlError(102, errors[0].Message) { LineNumber = errors[0].Line };
        return (TSqlScript)fragment;
    }

    /// <summary>The one statement of a CREATE or ALTER of a procedure or function.</summary>
    public static TSqlStatement ParseSingle(string text) =>
        Parse(text).Batches.SelectMany(b => b.Statements).First();

    /// <summary>The text a fragment was parsed from.</summary>
    public static string Text(TSqlFragment f)
    {
        if (f == null) return "";
        var sb = new System.Text.StringBuilder();
        for (int i = f.FirstTokenIndex; i <= f.LastTokenIndex; i++) sb.Append(f.ScriptTokenStream[i].Text);
        return sb.ToString();
    }

    public static string Quote(string identifier) => "\"" + identifier.Replace("\"", "\"\"") + "\"";

    public static string Literal(string s) => s == null ? "NULL" : "'" + s.Replace("'", "''") + "'";

    /// <summary>The last part of a schema object name, without brackets.</summary>
    public static string Name(SchemaObjectName name) => name.BaseIdentifier.Value;

    /// <summary>Splits "[db].[schema].[name]" into its parts, brackets and quotes removed.</summary>
    public static string[] SplitName(string multipart)
    {
        var parts = new List<string>();
        var current = new System.Text.StringBuilder();
        char close = '\0';
        foreach (char c in multipart.Trim())
        {
            if (close != '\0') { if (c == close) close = '\0'; else current.Append(c); }
            else if (c == '[') close = ']';
            else if (c == '"') close = '"';
            else if (c == '.') { parts.Add(current.ToString()); current.Clear(); }
            else current.Append(c);
        }
        parts.Add(current.ToString());
        return parts.ToArray();
    }

    /// <summary>Runs SQL on SQLite with parameters given as (name, value).</summary>
    public static int Run(SqliteConnection c, string sql, params (string, object)[] parameters)
    {
        using var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (name, value) in parameters) cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
        return cmd.ExecuteNonQuery();
    }
}
