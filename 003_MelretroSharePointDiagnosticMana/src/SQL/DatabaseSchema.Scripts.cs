using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.SQL
{
    /// <summary>
    /// The SQL that ships inside this assembly: the repository's install scripts (SQL/Scripts/*.sql,
    /// run in the order of their names) and the named queries the jobs send to the monitored
    /// servers (SQL/Scripts/Queries/*.sql). This part reads and takes the scripts apart; the part
    /// in DatabaseSchema.cs runs them against the repository.
    /// </summary>
    public partial class DatabaseSchema
    {
        internal const string ScriptPrefix = "SQL.Scripts.";
        internal const string QueryPrefix = "SQL.Scripts.Queries.";

        /// <summary>
        /// Returns the text of a named query, such as "GetClusterInfo" or "GetIndexFragmentation".
        /// </summary>
        public string GetQuery(string name)
        {
            string text = ReadResource(QueryPrefix + name + ".sql");
            if (text == null)
                throw new ArgumentException("No query named " + name, "name");
            return text;
        }

        /// <summary>
        /// The install scripts' resource names, in the order they are run.
        /// </summary>
        internal static List<string> InstallScripts()
        {
            List<string> names = new List<string>();
            foreach (string name in typeof(DatabaseSchema).Assembly.GetManifestResourceNames())
            {
                if (name.StartsWith(ScriptPrefix) && !name.StartsWith(QueryPrefix) && name.EndsWith(".sql"))
                    names.Add(name);
            }
            names.Sort(StringComparer.Ordinal);
            return names;
        }

        internal static string ReadResource(string name)
        {
            Stream stream = typeof(DatabaseSchema).Assembly.GetManifestResourceStream(name);
            if (stream == null)
                return null;
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Splits a script into its batches at the lines that hold only GO, as the SQL Server tools
        /// do. Batches with nothing but comments and blanks are dropped.
        /// </summary>
        internal static List<string> SplitBatches(string script)
        {
            List<string> batches = new List<string>();
            StringBuilder batch = new StringBuilder();
            foreach (string line in script.Replace("\r\n", "\n").Split('\n'))
            {
                if (string.Equals(line.Trim(), "GO", StringComparison.OrdinalIgnoreCase))
                {
                    AddBatch(batches, batch.ToString());
                    batch.Length = 0;
                }
                else
                    batch.Append(line).Append('\n');
            }
            AddBatch(batches, batch.ToString());
            return batches;
        }

        private static void AddBatch(List<string> batches, string batch)
        {
            if (Regex.Replace(batch, @"--[^\n]*", "").Trim().Length > 0)
                batches.Add(batch.Trim());
        }

        private static readonly Regex createPattern = new Regex(
            @"^\s*CREATE\s+(?<kind>TABLE|PROCEDURE|FUNCTION|(?:UNIQUE\s+)?(?:CLUSTERED\s+|NONCLUSTERED\s+)?INDEX)\s+(?:dbo\.)?(?<name>\w+)(?:\s+ON\s+(?:dbo\.)?(?<table>\w+))?",
            RegexOptions.IgnoreCase | RegexOptions.Multiline);

        /// <summary>
        /// Names what a batch creates: the kind (TABLE, PROCEDURE, FUNCTION or INDEX), the object's
        /// name and, for an index, its table. Returns null for a batch that creates none of these.
        /// </summary>
        internal static string[] Describe(string batch)
        {
            Match m = createPattern.Match(Regex.Replace(batch, @"--[^\n]*", ""));
            if (!m.Success)
                return null;
            string kind = m.Groups["kind"].Value.ToUpperInvariant();
            if (kind.EndsWith("INDEX"))
                kind = "INDEX";
            return new string[] { kind, m.Groups["name"].Value, m.Groups["table"].Value };
        }

        private static readonly Regex columnPattern = new Regex(@"^\s+(?<name>\[?\w+\]?)\s+(?<type>\w+)", RegexOptions.Multiline);

        /// <summary>
        /// The columns of a CREATE TABLE batch, one per line, as name and definition; the lines of
        /// the table's constraints are left out. An existing table that lacks a column gets it with
        /// ALTER TABLE ... ADD and this definition.
        /// </summary>
        internal static List<KeyValuePair<string, string>> TableColumns(string batch)
        {
            List<KeyValuePair<string, string>> columns = new List<KeyValuePair<string, string>>();
            foreach (string line in batch.Replace("\r\n", "\n").Split('\n'))
            {
                Match m = columnPattern.Match(line);
                if (!m.Success || m.Groups["name"].Value.ToUpperInvariant() == "CONSTRAINT")
                    continue;
                columns.Add(new KeyValuePair<string, string>(m.Groups["name"].Value.Trim('[', ']'), line.Trim().TrimEnd(',')));
            }
            return columns;
        }

        /// <summary>
        /// Turns the CREATE of a procedure or function into the ALTER that replaces an older
        /// version of it.
        /// </summary>
        internal static string ToAlter(string batch)
        {
            return new Regex(@"\bCREATE\b", RegexOptions.IgnoreCase).Replace(Regex.Replace(batch, @"--[^\n]*", ""), "ALTER", 1);
        }
    }
}
