/*
 * Checks the repository's SQL without a server. DatabaseSchema splits the install scripts into
 * batches, which are loaded once into a DacFx TSqlModel shared by the tests. CallerScan runs over
 * the source tree found above the test output directory and supplies the procedure names, function
 * names and parameter fills. The tests compare the two, check that every table column could be
 * added to an existing table, check that two named queries parse, and check DatabaseSchema's batch
 * splitting, batch description and CREATE-to-ALTER rewriting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SQL;
using Microsoft.SqlServer.Dac;
using Microsoft.SqlServer.Dac.Model;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Xunit;

namespace Tests.SqlSchema
{
    /// <summary>
    /// There is no SQL Server here, so the repository's SQL is checked statically: DatabaseSchema's
    /// own script reader (compiled in from 003) hands its batches to a DacFx model, which must
    /// parse them and resolve every reference; then the C# of 003 is scanned for the procedures and
    /// functions it calls and for the parameters it fills.
    /// </summary>
    public class RepositorySchemaTests
    {
        /// <summary>
        /// Runs when the type is first used. If no source directory is found, the type initializer
        /// throws and every test in the class fails.
        /// </summary>
        private static readonly string Source = FindSource();
        /// <summary>
        /// Lazy builds the model only once, and only when a test first needs it.
        /// </summary>
        private static readonly Lazy<TSqlModel> Model = new Lazy<TSqlModel>(LoadModel);
        private static readonly Lazy<CallerScan> Callers = new Lazy<CallerScan>(() => new CallerScan(Source));

        private static string FindSource()
        {
            // Walks from the output directory up to the root, and the first directory that
            // contains the folder wins.
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string src = Path.Combine(dir.FullName, "003_MelretroSharePointDiagnosticMana", "src");
                if (Directory.Exists(src))
                    return src;
            }
            throw new DirectoryNotFoundException("003_MelretroSharePointDiagnosticMana/src");
        }

        private static TSqlModel LoadModel()
        {
            // Targets SQL Server 2008 syntax, the same level as the TSql100Parser used in
            // TheJobsQueriesParse.
            TSqlModel model = new TSqlModel(SqlServerVersion.Sql100, new TSqlModelOptions());
            foreach (string script in DatabaseSchema.InstallScripts())
                foreach (string batch in DatabaseSchema.SplitBatches(DatabaseSchema.ReadResource(script)))
                {
                    // Wraps model errors with the script name and the first 120 characters of the
                    // batch, so the failing batch can be found.
                    try { model.AddObjects(batch); }
                    catch (DacModelException e) { throw new InvalidOperationException(script + ": " + batch.Substring(0, Math.Min(120, batch.Length)), e); }
                }
            return model;
        }

        private static Dictionary<string, TSqlObject> Objects(params ModelTypeClass[] types)
        {
            // Keys each object by its unqualified name, ignoring case. Two objects sharing a name
            // in different schemas would make ToDictionary throw.
            return types.SelectMany(t => Model.Value.GetObjects(DacQueryScopes.UserDefined, t))
                        .ToDictionary(o => o.Name.Parts.Last(), StringComparer.OrdinalIgnoreCase);
        }

        [Fact]
        public void InstallScriptsParseAndResolveEveryReference()
        {
            // Guards against an empty script list, which would make the validation pass without
            // checking anything.
            Assert.NotEmpty(DatabaseSchema.InstallScripts());
            // The server's own catalog (sys.*) is not part of the model; everything else must resolve.
            List<string> errors = Model.Value.Validate()
                .Where(m => m.MessageType == DacMessageType.Error)
                .Where(m => !Regex.IsMatch(m.Message, @"unresolved reference to object \[sys\]\."))
                .Select(m => m.ToString()).ToList();
            Assert.Empty(errors);
        }

        [Fact]
        public void EveryProcedureAndFunctionTheCodeCallsIsDefined()
        {
            Dictionary<string, TSqlObject> procedures = Objects(ModelSchema.Procedure);
            Dictionary<string, TSqlObject> functions = Objects(ModelSchema.ScalarFunction, ModelSchema.TableValuedFunction);
            // The lower bound catches a scan regex that silently stops matching.
            Assert.True(Callers.Value.Procedures.Count > 300, "the scan found too few procedure names");
            List<string> missing = Callers.Value.Procedures.Where(p => !procedures.ContainsKey(p)).ToList();
            Assert.True(missing.Count == 0, "not defined: " + string.Join(", ", missing));
            // Exactly two distinct function names are expected from the scan.
            Assert.Equal(2, Callers.Value.Functions.Count);
            Assert.Empty(Callers.Value.Functions.Where(f => !functions.ContainsKey(f)).ToList());
        }

        [Fact]
        public void ProcedureParametersMatchWhatTheirCallersFill()
        {
            Dictionary<string, TSqlObject> procedures = Objects(ModelSchema.Procedure);
            List<string> faults = new List<string>();
            foreach (CallerScan.Call call in Callers.Value.Calls)
            {
                TSqlObject procedure;
                if (!procedures.TryGetValue(call.Procedure, out procedure))
                    continue;
                // Parameters are kept in declaration order for the positional check. For example,
                // with Count 3 and five parameters, the fourth and fifth must both have defaults.
                List<TSqlObject> declared = procedure.GetReferenced(Procedure.Parameters).ToList();
                List<string> parameters = declared.Select(p => p.Name.Parts.Last().TrimStart('@')).ToList();
                // By position, the caller's slots 1..n must be the procedure's first n parameters;
                // any further one must have a default, since SqlClient leaves unset ones out.
                if (call.Count.HasValue && (call.Count.Value > parameters.Count
                    || declared.Skip(call.Count.Value).Any(p => string.IsNullOrEmpty(Convert.ToString(p.GetProperty(Parameter.DefaultExpression))))))
                    faults.Add(string.Format("{0}: {1} fills {2} by position, the procedure has {3}", call.Procedure, call.Where, call.Count, parameters.Count));
                // For a by-name check, every declared parameter must be among the names the object
                // fills. Extra names the object supplies are allowed.
                if (call.Names != null)
                    foreach (string name in parameters.Where(p => !call.Names.Contains(p)))
                        faults.Add(string.Format("{0}: {1} fills no @{2}", call.Procedure, call.Where, name));
                // Every name the caller reads back must be declared on the procedure.
                foreach (string name in call.Required.Where(p => !parameters.Contains(p)))
                    faults.Add(string.Format("{0}: {1} reads @{2}, which the procedure lacks", call.Procedure, call.Where, name));
            }
            // These bounds catch a scan that finds almost no callers of either kind.
            Assert.True(Callers.Value.Calls.Count(c => c.Count.HasValue) > 200, "the scan found too few positional callers");
            Assert.True(Callers.Value.Calls.Count(c => c.Names != null) > 50, "the scan found too few callers that fill by name");
            Assert.True(faults.Count == 0, string.Join("\n", faults));
        }

        [Fact]
        public void EveryTableColumnCanBeAddedToAnOlderTable()
        {
            List<string> faults = new List<string>();
            foreach (string script in DatabaseSchema.InstallScripts())
                foreach (string batch in DatabaseSchema.SplitBatches(DatabaseSchema.ReadResource(script)))
                {
                    // Describe returns the kind, name and target of a batch; every batch must be
                    // recognised.
                    string[] target = DatabaseSchema.Describe(batch);
                    Assert.NotNull(target);
                    if (target[0] != "TABLE")
                        continue;
                    // Each table batch must match its model table's columns in name and order.
                    Dictionary<string, TSqlObject> tables = Objects(ModelSchema.Table);
                    List<string> declared = tables[target[1]].GetReferenced(Table.Columns).Select(c => c.Name.Parts.Last()).ToList();
                    List<KeyValuePair<string, string>> columns = DatabaseSchema.TableColumns(batch);
                    Assert.Equal(declared, columns.Select(c => c.Key).ToList());
                    // ALTER TABLE ... ADD needs NULL or a DEFAULT; only the columns of the key, there
                    // from the first version of the table, may be without.
                    string key = Regex.Match(batch, @"PRIMARY KEY \(([^)]*)\)").Groups[1].Value;
                    // Key columns are matched as whole words in the PRIMARY KEY list. For example,
                    // "Id int NOT NULL" without a DEFAULT passes only if the key is PRIMARY KEY
                    // (Id).
                    foreach (KeyValuePair<string, string> column in columns)
                        if (Regex.IsMatch(column.Value, @"\bNOT NULL\b") && !column.Value.Contains("DEFAULT")
                            && !Regex.IsMatch(key, @"\b" + column.Key + @"\b"))
                            faults.Add(target[1] + "." + column.Key);
                }
            Assert.True(faults.Count == 0, string.Join("\n", faults));
        }

        [Fact]
        public void TheJobsQueriesParse()
        {
            DatabaseSchema schema = new DatabaseSchema();
            foreach (string name in new[] { "GetClusterInfo", "GetIndexFragmentation" })
            {
                IList<ParseError> errors;
                // The true argument turns quoted identifiers on.
                new TSql100Parser(true).Parse(new StringReader(schema.GetQuery(name)), out errors);
                Assert.Empty(errors.Select(e => name + ": " + e.Message).ToList());
            }
            // A query name GetQuery does not know raises ArgumentException.
            Assert.Throws<ArgumentException>(() => schema.GetQuery("NoSuchQuery"));
        }

        [Fact]
        public void OlderProceduresAreAlteredInPlace()
        {
            // A comment line before CREATE still parses. Describe gives an empty third element for
            // a procedure and the table name for an index.
            string batch = "-- Creates the procedure\nCREATE PROCEDURE dbo.p_X @A int AS SELECT @A";
            Assert.Equal(new[] { "PROCEDURE", "p_X", "" }, DatabaseSchema.Describe(batch));
            Assert.StartsWith("ALTER PROCEDURE dbo.p_X", DatabaseSchema.ToAlter(batch).Trim());
            Assert.Equal(new[] { "INDEX", "IX_A", "T" }, DatabaseSchema.Describe("CREATE INDEX IX_A ON dbo.T (A)"));
            // GO separators are found regardless of case and surrounding spaces, and the batch
            // holding only a comment is not counted, which leaves 2.
            Assert.Equal(2, DatabaseSchema.SplitBatches("SELECT 1\n go \n-- only a comment\nGO\nSELECT 2\n").Count);
        }
    }
}
