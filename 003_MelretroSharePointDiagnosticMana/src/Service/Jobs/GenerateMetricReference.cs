/*
 * Builds a reference of the WMI scopes, classes and properties that the Collection Service reads,
 * either as plain text or as HTML with MadCap drop-down and table markup. GenerateScript loads the
 * metric list from RepositoryHelper and sorts it with MetricInfoComparer. It then passes the list
 * through one writer per section, in a fixed order: scopes or intro, always-queried, IIS, SQL and
 * SharePoint. Each section writer filters the same sorted list and starts a new table or
 * "Category:" heading whenever the category changes, so grouping depends on that sort. The
 * _generateHTML field is the mode that every section writer reads. Any exception is logged and
 * yields an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
    public class GenerateMetricReference
    {
        /// <summary>
        /// Output mode shared by all section writers; false until GenerateScript(bool) sets it, and
        /// it persists on the instance, so a later parameterless GenerateScript call reuses the
        /// last mode.
        /// </summary>
        private bool _generateHTML;

        /// <summary>
        /// MadCap drop-down fragments combined by StartDropDown and FinishDropDown; each ends in
        /// CRLF except the hotspot opener, so the hotspot text stays on the same line as its tag.
        /// </summary>
        private string MCDDBegin = "<MadCap:dropDown>\r\n";
        private string MCDDEnd = "</MadCap:dropDown>\r\n";
        private string MCDDHeadBegin = "<MadCap:dropDownHead>\r\n";
        private string MCDDHeadEnd = "</MadCap:dropDownHead>\r\n";
        private string MCDDBodyBegin = "<MadCap:dropDownBody>\r\n";
        private string MCDDBodyEnd = "</MadCap:dropDownBody>\r\n";
        private string MCDDHotSpotBegin = @"<MadCap:dropDownHotspot>";
        private string MCDDHotSpotEnd = "</MadCap:dropDownHotspot>\r\n";
        /// <summary>
        /// Emitted as a MadCap variable element inside HTML text rather than as a literal product
        /// name.
        /// </summary>
        private string MCVProdName = "<MadCap:variable name=\"Melretro.Short Product Name\" />";
        /// <summary>
        /// The angle brackets are entity-escaped so the placeholder renders as visible text
        /// "&lt;ComputerName&gt;" instead of being parsed as a tag.
        /// </summary>
        private string MCVComputerName = "<span class=\"New_Term_or_Variable\">&lt;ComputerName&gt;</span>";
        /// <summary>
        /// Opens a table only; callers append the caption, thead, tbody and closing tags
        /// themselves.
        /// </summary>
        private string TableBegin = "<table style=\"width: 90%; mc-table-style: url('../Resources/TableStyles/Melretro Table Stylesheet.css'); margin-left: 0; margin-right: auto;\" class=\"TableStyle_Melretro_Table_Stylesheet\" cellspacing=\"0\">\r\n";
        private string TableEnd = "</table>\r\n";
        /// <summary>
        /// The "_0_0" classes style the first column and the "_0_1" classes the others;
        /// three-column rows and headers reuse the right-hand variant for both the second and third
        /// columns.
        /// </summary>
        private string TableCellLeftBegin = "<td class=\"TableStyle_Melretro_Table_Stylesheet_Body_0_0_RowSep_ColSep\">\r\n";
        private string TableCellRightBegin = "<td class=\"TableStyle_Melretro_Table_Stylesheet_Body_0_1_RowSep_ColSep\">\r\n";
        private string TableHeaderCellLeftBegin = "<th class=\"TableStyle_Melretro_Table_Stylesheet_Head_0_0_RowSep_ColSep\">\r\n";
        private string TableHeaderCellRightBegin = "<th class=\"TableStyle_Melretro_Table_Stylesheet_Head_0_1_RowSep_ColSep\">\r\n";
        private string TableCellTextBegin = "<p class=\"TableText\">";
        private string TableHeaderCellTextBegin = "<p class=\"TableHeadRow\">";
        private string TextEnd = "</p>\r\n";

        public GenerateMetricReference()
        {
        }

        /// <summary>
        /// Sets the mode first because the parameterless overload and every writer read
        /// _generateHTML rather than taking it as an argument.
        /// </summary>
        public String GenerateScript(bool asHTML)
        {
            _generateHTML = asHTML;
            return GenerateScript();
        }

        public String GenerateScript()
        {
            try
            {
                using (logX.DebugCall())
                {
                    // The list is sorted in place so that matching entries of a category sit next
                    // to each other; each writer only compares a category with the previous
                    // matching one, so an unsorted list would repeat headers and split tables.
                    var metricList = RepositoryHelper.GetSPMetricInfo();
                    metricList.Sort(new MetricInfoComparer());      // Sort the list in place
                    var generated = new StringBuilder();
                    // The order of these calls fixes the section order in the output, and the HTML
                    // drop-down nesting depends on it.
                    BeginScript(generated);
                    ScriptAlwaysMetrics(generated, metricList);
                    ScriptIISMetrics(generated, metricList);
                    ScriptSQLMetrics(generated, metricList);
                    ScriptSPMetrics(generated, metricList);
                    // Closes the drop-down that ScriptAlwaysMetrics opened, so the IIS, SQL and
                    // SharePoint tables all sit inside that drop-down's body; BeginScript closes
                    // its own drop-down.
                    if (_generateHTML) FinishDropDown(generated);
                    return generated.ToString();
                }
            }
            catch (Exception anyException)
            {
                // Any failure, including a repository error or a short extension list in
                // ScriptSPMetrics, discards the partial output and returns an empty string.
                logX.ErrorFormat("Error caught generating server performance counter reference: {0}\n{1}", anyException.Message, anyException.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// In HTML mode writes a complete first drop-down holding a two-column table of WMI
        /// namespaces; in text mode writes only a title block.
        /// </summary>
        protected void BeginScript(StringBuilder script)
        {
            if (_generateHTML)
            {
                StartDropDown(script, "What WMI scopes does the Collection Service analyze?");
                script.Append(string.Format("\t\t<p>The Collection Service accesses the following WMI scopes to collect information:</p>\r\n\t\t{0}\t\t\t<tbody>\r\n", TableBegin));
                // The regular string "\\\\" gives two backslashes, so the cell reads
                // \\<ComputerName>\root\default once the span renders.
                AddTableRow(script, "\\\\" + MCVComputerName + @"\root\default", "Used to access the registry on the remote server.");
                AddTableRow(script, "\\\\" + MCVComputerName + @"\root\cimv2", "Used to collect performance information.");
                AddTableRow(script, "\\\\" + MCVComputerName + @"\root\Microsoft\SqlServer\ComputerManagement10", "Used to access the list of SQL&#160;Server instances.");
                AddTableRow(script, "\\\\" + MCVComputerName + @"\root\Microsoft\SqlServer\ComputerManagement", "Used to access the list of SQL&#160;Server 2003 instances.");
                AddTableRow(script, "\\\\" + MCVComputerName + @"\root\mscluster", "Used on SQL&#160;Server cluster nodes to determine the active/passive node in the cluster.");
                script.Append("\t\t\t</tbody>\r\n\t\t</table>\r\n");
                FinishDropDown(script);
            }
            else
            {
                script.Append("Melretro SharePoint diagnostic manager\r\nThis is a list of WMI Objects and their properties\r\nthat we access on a machine when we gather performance data.\r\n-----------------------------------------------\r\n\r\n");
            }
        }

        /// <summary>
        /// Covers WMI counters that are not dynamic. In HTML it opens a second drop-down that stays
        /// open for the following sections until GenerateScript closes it.
        /// </summary>
        protected void ScriptAlwaysMetrics(StringBuilder script, List<SPMetricInfo> metrics)
        {
            if (_generateHTML)
            {
                StartDropDown(script, String.Format("What WMI&#160;Objects and properties does {0} access?", MCVProdName));
                script.Append(String.Format("\t\t<p>The Collection Service accesses the following WMI&#160; classes and fields on each server in the farm:</p>\r\n\t\t{0}", TableBegin));
            }
            else
            {
                script.Append("The following WMI Classes and Fields are always queried on each server in the farm:\r\n--------------------------------------------------\r\n\r\n");
            }
            // Starting empty makes the first matching entry always emit a header; the Length check
            // then lets only later category changes close the current table and open a fresh one.
            var previousCategory = "";
            foreach (var info in metrics)
            {
                if (info.IsWMICounter && !info.IsDynamicWMI)
                {
                    // A category change gives each category its own captioned table in HTML, or
                    // its own "Category:" line in text.
                    if (0 != info.Category.CompareTo(previousCategory))
                    {
                        if (_generateHTML)
                        {
                            if (previousCategory.Length != 0)
                            {
                                script.Append("\t\t\t</tbody>\r\n\t\t</table>\r\n\t\t" + TableBegin);
                            }
                            // The caption is the category name, and the three columns are the
                            // display name, the WMI class and the property.
                            AddTableHeader(script, info.Category, "Item", "WMI Class", "Class Property");
                            script.Append("\t\t\t<tbody>\r\n");
                        }
                        else
                        {
                            script.Append("\nCategory: " + info.Category + "\n\r\n");
                        }
                        previousCategory = info.Category;
                    }
                    if (_generateHTML)
                    {
                        AddTableRowCode(script, info.Name, info.WMIObjectName, info.WMIObjectCounter);
                    }
                    else
                    {
                        script.Append("\t" + info.Name + "\r\n\tWMI Object.Field:  " + info.WMIObjectName + "." + info.WMIObjectCounter + "\n\r\n");
                    }
                }
            }
            // If no entry matched, the table opened above is closed here with no caption or rows.
            if (_generateHTML)
            {
                script.Append("\t\t\t</tbody>\r\n\t\t</table>\r\n");
            }
            else
            {
                script.Append("\r\n");
            }
        }

        /// <summary>
        /// Selects dynamic WMI counters whose category is exactly "IIS", so at most one category
        /// header is written in this section.
        /// </summary>
        protected void ScriptIISMetrics(StringBuilder script, List<SPMetricInfo> metrics)
        {
            if (_generateHTML)
            {
                script.Append(String.Format("\t\t<p>The Collection Service queries the following WMI&#160; classes and fields on each server where it detects a running IIS installation:</p>\r\n\t\t{0}", TableBegin));
            }
            else
            {
                // The text variant also lists the performance objects used to detect IIS, which
                // the HTML variant omits.
                script.Append("The following WMI Classes and Fields are queried on each server where IIS is detected:\r\n--------------------------------------------------\r\n\r\nTo detect IIS, check the following Objects for more than one instance: \r\n\tWin32_PerfRawData_ASPNET4030319_ASPNETAppsv4030319\r\n\tWin32_PerfRawData_ASPNET2050727_ASPNETAppsv2050727\r\n\tWin32_PerfRawData_ASPNET_ASPNETApplications\r\n--------------------------------------------------\r\n\r\n");
            }
            var previousCategory = "";
            foreach (var info in metrics)
            {
                // Exact match via CompareTo; a category such as "IIS Extra" is not picked up here.
                if (info.IsWMICounter && info.IsDynamicWMI && (info.Category.CompareTo("IIS") == 0))
                {
                    if (0 != info.Category.CompareTo(previousCategory))
                    {
                        if (_generateHTML)
                        {
                            if (previousCategory.Length != 0)
                            {
                                script.Append("\t\t\t</tbody>\r\n\t\t</table>\r\n\t\t" + TableBegin);
                            }
                            AddTableHeader(script, info.Category, "Item", "WMI Class", "Class Property");
                            script.Append("\t\t\t<tbody>\r\n");
                        }
                        else
                        {
                            script.Append("\nCategory: " + info.Category + "\n\r\n");
                        }
                        previousCategory = info.Category;
                    }
                    if (_generateHTML)
                    {
                        AddTableRowCode(script, info.Name, info.WMIObjectName, info.WMIObjectCounter);
                    }
                    else
                    {
                        script.Append("\t" + info.Name + "\r\n\tWMI Object.Field:  " + info.WMIObjectName + "." + info.WMIObjectCounter + "\n\r\n");
                    }
                }
            }
            if (_generateHTML)
            {
                script.Append("\t\t\t</tbody>\r\n\t\t</table>\r\n");
            }
            else
            {
                script.Append("\r\n");
            }
        }

        /// <summary>
        /// Selects dynamic WMI counters whose category starts with "SQL " (including the space), so
        /// several SQL categories may each get their own table.
        /// </summary>
        protected void ScriptSQLMetrics(StringBuilder script, List<SPMetricInfo> metrics)
        {
            if (_generateHTML)
            {
                script.Append(String.Format("\t\t<p>The Collection Service queries the following WMI&#160; classes and fields on each server where it detects SQL Server Instances:</p>\r\n\t\t{0}", TableBegin));
            }
            else
            {
                script.Append("The following WMI Classes and Fields are queried on each server where SQL Server Instances are detected:\r\n--------------------------------------------------\r\n\r\n");
            }
            var previousCategory = "";
            foreach (var info in metrics)
            {
                if (info.IsWMICounter && info.IsDynamicWMI && info.Category.StartsWith("SQL "))
                {
                    if (0 != info.Category.CompareTo(previousCategory))
                    {
                        if (_generateHTML)
                        {
                            if (previousCategory.Length != 0)
                            {
                                script.Append("\t\t\t</tbody>\r\n\t\t</table>\r\n\t\t" + TableBegin);
                            }
                            AddTableHeader(script, info.Category, "Item", "WMI Class", "Class Property");
                            script.Append("\t\t\t<tbody>\r\n");
                        }
                        else
                        {
                            script.Append("\nCategory: " + info.Category + "\n\r\n");
                        }
                        previousCategory = info.Category;
                    }
                    if (_generateHTML)
                    {
                        AddTableRowCode(script, info.Name, info.WMIObjectName, info.WMIObjectCounter);
                    }
                    else
                    {
                        script.Append("\t" + info.Name + "\r\n\tWMI Object.Field:  " + info.WMIObjectName + "." + info.WMIObjectCounter + "\n\r\n");
                    }
                }
            }
            if (_generateHTML)
            {
                script.Append("\t\t\t</tbody>\r\n\t\t</table>\r\n");
            }
            else
            {
                // In text mode the trailing note explains the "?" placeholder in the SQL object
                // names, whose actual names depend on the instance.
                script.Append("\r\nReplace ? in the above object names with either 'MSSQLSERVER_SQLServer' \r\nfor the default instance, or NAME_NAME for an instance called NAME.\r\n\r\n\r\n");
            }
        }

        /// <summary>
        /// Selects dynamic counters whose category starts with "SharePoint ". Each metric has two
        /// object/counter pairs, read from extension records instead of from the metric itself.
        /// </summary>
        protected void ScriptSPMetrics(StringBuilder script, List<SPMetricInfo> metrics)
        {
            if (_generateHTML)
            {
                script.Append(String.Format("\t\t<p>The Collection Service queries the following WMI&#160; classes and fields on each server where it detects a SharePoint installation:</p>\r\n\t\t{0}", TableBegin));
            }
            else
            {
                script.Append("The following WMI Classes and Fields are queried on each server where SharePoint is detected:\r\n--------------------------------------------------\r\n\r\n");
            }
            var previousCategory = "";
            foreach (var info in metrics)
            {
                if (info.IsWMICounter && info.IsDynamicWMI && info.Category.StartsWith("SharePoint "))
                {
                    // This is one repository call per matching metric, made before the category
                    // check. Index 0 is treated as 2007 and index 1 as 2010, so a list with fewer
                    // than two entries throws and the whole reference comes back empty.
                    List<SPMetricInfoExtension> extList = RepositoryHelper.GetSPMetricInfoExtension(info.Metric);
                    if (0 != info.Category.CompareTo(previousCategory))
                    {
                        if (_generateHTML)
                        {
                            if (previousCategory.Length != 0)
                            {
                                script.Append("\t\t\t</tbody>\r\n\t\t</table>\r\n\t\t" + TableBegin);
                            }
                            AddTableHeader(script, info.Category, "Item", "WMI Class", "Class Property");
                            script.Append("\t\t\t<tbody>\r\n");
                        }
                        else
                        {
                            script.Append("\nCategory: " + info.Category + "\n\r\n");
                        }
                        previousCategory = info.Category;
                    }
                    if (_generateHTML)
                    {
                        // Writes two rows per metric, and the appended version suffix tells them
                        // apart, e.g. "Name (2007)" and "Name (2010)".
                        AddTableRowCode(script, info.Name + " (2007)", extList[0].WMIObjectName, extList[0].WMIObjectCounter);
                        AddTableRowCode(script, info.Name + " (2010)", extList[1].WMIObjectName, extList[1].WMIObjectCounter);
                    }
                    else
                    {
                        script.Append("\t" + info.Name + "\r\n\tSP 2007 WMI Object.Field: " + extList[0].WMIObjectName + "." + extList[0].WMIObjectCounter + "\r\n\tSP 2010 WMI Object.Field: " + extList[1].WMIObjectName + "." + extList[1].WMIObjectCounter + "\n\r\n");
                    }
                }
            }
            if (_generateHTML)
            {
                script.Append("\t\t\t</tbody>\r\n\t\t</table>\r\n");
            }
            else
            {
                script.Append("\r\n\r\n");
            }
        }

        /// <summary>
        /// Opens the drop-down, writes the head with its hotspot text, and leaves the body open. A
        /// matching FinishDropDown is required later, and the hotspot text is inserted unescaped so
        /// it can carry entities such as &amp;#160;.
        /// </summary>
        protected void StartDropDown(StringBuilder script, string HotspotText)
        {
            script.Append(String.Format("{0}\t{1}\t\t{2}{3}{4}\t{5}\t{6}",
                MCDDBegin, MCDDHeadBegin, MCDDHotSpotBegin, HotspotText, MCDDHotSpotEnd, MCDDHeadEnd, MCDDBodyBegin));
        }

        /// <summary>
        /// Closes the body and then the drop-down, in that order, to match StartDropDown.
        /// </summary>
        protected void FinishDropDown(StringBuilder script)
        {
            script.Append(String.Format("\t{0}{1}", MCDDBodyEnd, MCDDEnd));
        }

        /// <summary>
        /// Writes a caption and a thead with a single row of three header cells. The first cell
        /// uses the left style and the other two the right style, and all texts are inserted
        /// without HTML escaping.
        /// </summary>
        protected void AddTableHeader(StringBuilder script, string caption, string col1Text, string col2Text, string col3Text)
        {
            script.Append(String.Format("\t\t\t<caption>{0}</caption>\r\n\t\t\t<thead>\r\n\t\t\t\t<tr>\r\n\t\t\t\t\t{1}\t\t\t\t\t\t{2}{3}{4}\t\t\t\t\t</th>\r\n\t\t\t\t\t{5}\t\t\t\t\t\t{6}{7}{8}\t\t\t\t\t</th>\r\n\t\t\t\t\t{9}\t\t\t\t\t\t{10}{11}{12}\t\t\t\t\t</th>\r\n\t\t\t\t</tr>\r\n\t\t\t</thead>\r\n",
                caption, TableHeaderCellLeftBegin, TableHeaderCellTextBegin, col1Text, TextEnd, TableHeaderCellRightBegin, TableHeaderCellTextBegin, col2Text, TextEnd, TableHeaderCellRightBegin, TableHeaderCellTextBegin, col3Text, TextEnd));
        }

        /// <summary>
        /// Two-column body row used only by the WMI scope table in BeginScript.
        /// </summary>
        protected void AddTableRow(StringBuilder script, string col1Text, string col2Text)
        {
            script.Append(String.Format("\t\t\t<tr>\r\n\t\t\t\t{0}\t\t\t\t\t{1}{2}{3}\t\t\t\t</td>\r\n\t\t\t\t{4}\t\t\t\t\t{5}{6}{7}\t\t\t\t</td>\r\n\t\t\t</tr>\r\n",
                TableCellLeftBegin, TableCellTextBegin, col1Text, TextEnd, TableCellRightBegin, TableCellTextBegin, col2Text, TextEnd));
        }

        /// <summary>
        /// Three-column body row. The second and third cells wrap their text in a span of class
        /// "Code", so class and property names render as code while the display name in the first
        /// cell stays plain.
        /// </summary>
        protected void AddTableRowCode(StringBuilder script, string col1Text, string col2Text, string col3Text)
        {
            script.Append(String.Format("\t\t\t<tr>\r\n\t\t\t\t{0}\t\t\t\t\t{1}{2}{3}\t\t\t\t</td>\r\n\t\t\t\t{4}\t\t\t\t\t{5}<span class=\"Code\">{6}</span>{7}\t\t\t\t</td>\r\n\t\t\t\t{8}\t\t\t\t\t{9}<span class=\"Code\">{10}</span>{11}\t\t\t\t</td>\r\n\t\t\t</tr>\r\n",
                TableCellLeftBegin, TableCellTextBegin, col1Text, TextEnd, TableCellRightBegin, TableCellTextBegin, col2Text, TextEnd, TableCellRightBegin, TableCellTextBegin, col3Text, TextEnd));
        }

        /// <summary>
        /// Static, so every instance writes through the one logger created when the type is first
        /// used.
        /// </summary>
        private static Logger logX = Logger.GetLogger("GenerateVBScriptForServer");
    }

    /// <summary>
    /// Defines the order GenerateScript sorts by: non-dynamic before dynamic, then category, then
    /// WMI object name, then counter. This keeps each section's category runs contiguous.
    /// </summary>
    class MetricInfoComparer : Comparer<SPMetricInfo>
    {
        /// <summary>
        /// Example: a non-dynamic "Memory" entry against a dynamic "IIS" entry returns -1 from the
        /// first test, whatever the categories. Two dynamic entries "SQL A" and "SQL B" return the
        /// sign of their category comparison. A null category, object name or counter on x throws a
        /// NullReferenceException.
        /// </summary>
        public override int Compare(SPMetricInfo x, SPMetricInfo y)
        {
            // We put the dynamic (IIS, SharePoint) counters at the end.
            if (!x.IsDynamicWMI && y.IsDynamicWMI)
                return -1;
            // Together with the previous test, this settles every pair whose dynamic flags differ,
            // so the later comparisons only run within the same group.
            if (x.IsDynamicWMI && !y.IsDynamicWMI)
                return 1;

            // Ties on category fall through to the object name and then the counter, so the row
            // order within each table is deterministic.
            var result = x.Category.CompareTo(y.Category);
            if (0 != result)
                return result;
            result = x.WMIObjectName.CompareTo(y.WMIObjectName);
            if (0 != result)
                return result;
            // Equal flags, category, object and counter compare as 0, and List.Sort does not
            // guarantee the relative order of such entries.
            return x.WMIObjectCounter.CompareTo(y.WMIObjectCounter);
        }
    }
}
