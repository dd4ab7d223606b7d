/*
 * Scans a C# source tree with regular expressions for the stored procedures (p_ names) and
 * functions (dbo.fn_ names) it uses. For each method that names a procedure, it also records how
 * the method fills that procedure's parameters. The constructor first reads every file with its
 * comments removed and collects constants, literal names and per-class parameter names. It then
 * cuts each file into member bodies and passes each body to ReadMethod. ReadMethod depends on the
 * class tables from the first pass, so the two passes must run in this order. The results are
 * exposed as Procedures, Functions and Calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Tests.SqlSchema
{
    /// <summary>
    /// Reads the C# of 003 for what it asks of the repository: the procedure and function names it
    /// calls and, per calling method, the parameters it fills — by position (parameters[1..n],
    /// AssignParameterValues) or by name (the LogLoadInsertParms of the object it hands over).
    /// </summary>
    public class CallerScan
    {
        /// <summary>
        /// Records one procedure named in one method. When Names is set, Count is left null, so a
        /// call is checked either by position or by name, never both.
        /// </summary>
        public class Call
        {
            public string Procedure;
            public string Where;
            public int? Count;               // filled by position: the procedure must have exactly this many
            public HashSet<string> Names;    // filled by name: every parameter must be one of these
            public List<string> Required = new List<string>();  // read back by name
        }

        /// <summary>
        /// Ordinal sorted sets remove duplicate names and give a stable order for failure messages.
        /// </summary>
        public readonly SortedSet<string> Procedures = new SortedSet<string>(StringComparer.Ordinal);
        public readonly SortedSet<string> Functions = new SortedSet<string>(StringComparer.Ordinal);
        public readonly List<Call> Calls = new List<Call>();

        private readonly Dictionary<string, HashSet<string>> cases = new Dictionary<string, HashSet<string>>();
        private readonly Dictionary<string, string> bases = new Dictionary<string, string>();

        /// <summary>
        /// Matches a quoted name, with or without brackets: both "p_Foo" and "[p_Foo]" yield p_Foo.
        /// </summary>
        private static readonly Regex ProcedureLiteral = new Regex(@"""\[?(p_\w+)\]?""");
        /// <summary>
        /// A member starts at a line that opens with an access modifier and reaches "(" with no =,
        /// ; or line break before it. This catches methods and constructors but not fields with
        /// initialisers. A body runs until the next such start.
        /// </summary>
        private static readonly Regex MemberStart = new Regex(@"^[ \t]*(?:public|private|protected|internal)\b[^=;\n]*\(", RegexOptions.Multiline);

        public CallerScan(string source)
        {
            Dictionary<string, string> texts = Directory.GetFiles(source, "*.cs", SearchOption.AllDirectories)
                .ToDictionary(f => f, f => Regex.Replace(File.ReadAllText(f), @"//[^\n]*|/\*.*?\*/", "", RegexOptions.Singleline));

            Dictionary<string, string> constants = new Dictionary<string, string>();
            foreach (string text in texts.Values)
            {
                // Maps constants named ..._StoredProcedure to their procedure names, so ReadMethod
                // can find procedures used through the identifier.
                foreach (Match m in Regex.Matches(text, @"const\s+string\s+(\w+_StoredProcedure)\s*=\s*""(p_\w+)"""))
                    constants[m.Groups[1].Value] = m.Groups[2].Value;
                foreach (Match m in ProcedureLiteral.Matches(text))
                    Procedures.Add(m.Groups[1].Value);
                foreach (Match m in Regex.Matches(text, @"\bdbo\.(fn_\w+)"))
                    Functions.Add(m.Groups[1].Value);
                // Classes from all files are read before any method. A base class may be declared
                // in a different file from the class that uses it.
                ReadClasses(text);
            }
            Procedures.UnionWith(constants.Values);

            foreach (KeyValuePair<string, string> file in texts)
            {
                string[] classes = Regex.Matches(file.Value, @"\bclass\s+(\w+)").Select(m => m.Groups[1].Value).ToArray();
                List<int> starts = MemberStart.Matches(file.Value).Select(m => m.Index).ToList();
                // The end of the file is added as a final start, so the last member's body runs to
                // the end of the text.
                starts.Add(file.Value.Length);
                for (int i = 0; i + 1 < starts.Count; i++)
                {
                    string body = file.Value.Substring(starts[i], starts[i + 1] - starts[i]);
                    // The owner is the last class declared before this member. If none comes
                    // before it, the file's first class is used; a file with no class gives "".
                    // For example, a member after class B, which follows class A, belongs to B.
                    string owner = classes.Length > 0 ? Regex.Matches(file.Value.Substring(0, starts[i] + 1), @"\bclass\s+(\w+)").Select(m => m.Groups[1].Value).LastOrDefault() ?? classes[0] : "";
                    ReadMethod(body, owner, Path.GetFileName(file.Key), constants);
                }
            }
        }

        /// <summary>
        /// Each class's text runs from its declaration to the next class declaration in the file,
        /// whatever the nesting.
        /// </summary>
        private void ReadClasses(string text)
        {
            MatchCollection declarations = Regex.Matches(text, @"\bclass\s+(\w+)(?:\s*:\s*([\w.]+))?");
            for (int i = 0; i < declarations.Count; i++)
            {
                string name = declarations[i].Groups[1].Value;
                int end = i + 1 < declarations.Count ? declarations[i + 1].Index : text.Length;
                string body = text.Substring(declarations[i].Index, end - declarations[i].Index);
                if (declarations[i].Groups[2].Success)
                    bases[name] = declarations[i].Groups[2].Value.Split('.').Last();
                // An entry is created even when a class has no names, so NamesFilledBy can still
                // pass through that class on the way to its base.
                if (!cases.ContainsKey(name))
                    cases[name] = new HashSet<string>(StringComparer.Ordinal);
                foreach (Match m in Regex.Matches(body, @"case\s+""@(\w+)""\s*:"))
                    cases[name].Add(m.Groups[1].Value);
                foreach (Match call in Regex.Matches(body, @"LoadNamedParms\((.*?)\);", RegexOptions.Singleline))
                    foreach (Match m in Regex.Matches(call.Groups[1].Value, @"""@(\w+)"""))
                        cases[name].Add(m.Groups[1].Value);
            }
        }

        /// <summary>The @names an object of this class fills, its base classes' included.</summary>
        private HashSet<string> NamesFilledBy(string type)
        {
            HashSet<string> names = new HashSet<string>(StringComparer.Ordinal);
            // Follows the base chain while each class is known. If C derives from B and B derives
            // from A, the result is the union of C's, B's and A's names.
            for (string t = type; t != null && cases.ContainsKey(t); t = bases.ContainsKey(t) ? bases[t] : null)
                names.UnionWith(cases[t]);
            // Returns null rather than an empty set, so the caller can treat the class as unknown.
            return names.Count > 0 ? names : null;
        }

        private static string TypeOf(string variable, string body, string owner)
        {
            if (variable == "this")
                return owner;
            // Finds a declaration of the form "Type variable" followed by =, comma, ) or ;. The
            // type must start with a capital letter, and its namespace is removed.
            Match m = Regex.Match(body, @"\b([A-Z][\w.]*)\s+" + variable + @"\s*[=,);]");
            return m.Success ? m.Groups[1].Value.Split('.').Last() : null;
        }

        private void ReadMethod(string body, string owner, string file, Dictionary<string, string> constants)
        {
            // Collects procedures named in this body, either as literals or through a constant's
            // identifier.
            HashSet<string> procedures = new HashSet<string>(ProcedureLiteral.Matches(body).Select(m => m.Groups[1].Value));
            foreach (KeyValuePair<string, string> constant in constants)
                if (Regex.IsMatch(body, @"\b" + constant.Key + @"\b"))
                    procedures.Add(constant.Value);
            if (procedures.Count == 0)
                return;

            // Where combines the file name with the first identifier that is followed by "(",
            // which is normally the member's own name.
            string where = file + " " + Regex.Match(body, @"(\w+)\s*\(").Groups[1].Value;
            int? count = null;
            // The positional count is the highest slot index used, so parameters[1] and
            // parameters[3] give 3. A later match below overrides it.
            List<int> indexes = Regex.Matches(body, @"\b(?:parameters|parms|paramArray)\[(\d+)\]").Select(m => int.Parse(m.Groups[1].Value)).ToList();
            if (indexes.Count > 0)
                count = indexes.Max();
            Match values = Regex.Match(body, @"AssignParameterValues\([^,]+,\s*new\s+object\[\]\s*\{([^}]*)\}");
            // Counts the non-empty items in the object array: { a, b, c } gives 3.
            if (values.Success)
                count = values.Groups[1].Value.Split(',').Count(v => v.Trim().Length > 0);
            Match inline = Regex.Match(body, @"ExecuteNonQuery\(\s*\w+\s*,\s*""p_\w+""((?:\s*,\s*[^,)]+)+)\)");
            if (inline.Success)
                count = inline.Groups[1].Value.Split(',').Count(v => v.Trim().Length > 0);

            HashSet<string> names = null;
            // Finds the object passed to RunStandardInsert (its second argument) or to
            // AddSPDataObject (its first), or the object whose LogLoadInsertParms is called.
            Match handed = Regex.Match(body, @"(?:RunStandardInsert\s*\(\s*[^,]+,\s*(\w+)|AddSPDataObject\s*\(\s*(\w+)\s*,|(\w+)\.LogLoadInsertParms\s*\()");
            if (handed.Success)
            {
                string variable = new[] { handed.Groups[1], handed.Groups[2], handed.Groups[3] }.First(g => g.Success).Value;
                // When the object passed is the literal null, no names are checked and the
                // positional count stays in use.
                if (variable != "null")
                {
                    names = NamesFilledBy(TypeOf(variable, body, owner));
                    if (names == null)
                        return;     // a class not (yet) in the sources: nothing to check against
                }
            }
            // Required holds the parameters the method reads back by name after the call.
            List<string> required = Regex.Matches(body, @"Parameters\[""@(\w+)""\]").Select(m => m.Groups[1].Value).ToList();

            // A method that names a procedure but shows no parameter use is recorded as filling
            // zero parameters. Any declared parameter without a default is then reported.
            if (count == null && names == null && required.Count == 0)
                count = 0;
            foreach (string procedure in procedures)
                Calls.Add(new Call { Procedure = procedure, Where = where, Count = names == null ? count : null, Names = names, Required = required });
        }
    }
}
