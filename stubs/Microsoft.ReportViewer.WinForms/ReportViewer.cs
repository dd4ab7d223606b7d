// Stand-in for the Microsoft Report Viewer (Microsoft.Reporting.WinForms), which no package
// registry serves for this framework. It does not render report definitions: it reads the report's
// declared parameters, checks the parameters it is given against them, and shows the report's
// title, its parameters and each of its data sources as a read-only table.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace Microsoft.Reporting.WinForms
{
    public delegate void DrillthroughEventHandler(object sender, DrillthroughEventArgs e);

    public class DrillthroughEventArgs : CancelEventArgs
    {
        public DrillthroughEventArgs(string reportPath)
        {
            ReportPath = reportPath;
        }
        public string ReportPath { get; private set; }
    }

    /// <summary>A named value handed to the report.</summary>
    public class ReportParameter
    {
        public ReportParameter() { Values = new List<string>(); }

        public ReportParameter(string name, string value) : this()
        {
            Name = name;
            Values.Add(value);
        }

        public string Name { get; set; }
        public List<string> Values { get; private set; }
    }

    /// <summary>The data of one data set of the report: a DataTable, DataView or list.</summary>
    public class ReportDataSource
    {
        public ReportDataSource() { }

        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource> { }

    /// <summary>A report processed on this machine: its definition, data sources and parameters.</summary>
    public class LocalReport
    {
        private XmlDocument definition;
        private readonly Dictionary<string, ReportParameter> parameters = new Dictionary<string, ReportParameter>();

        public LocalReport()
        {
            DataSources = new ReportDataSourceCollection();
        }

        public bool EnableHyperlinks { get; set; }
        public bool EnableExternalImages { get; set; }
        public string DisplayName { get; set; }
        public ReportDataSourceCollection DataSources { get; private set; }

        internal bool HasDefinition
        {
            get { return definition != null; }
        }

        internal IEnumerable<ReportParameter> Parameters
        {
            get { return parameters.Values; }
        }

        public void LoadReportDefinition(Stream report)
        {
            if (report == null)
                throw new ArgumentNullException("report");
            LoadReportDefinition(new StreamReader(report));
        }

        public void LoadReportDefinition(TextReader report)
        {
            if (report == null)
                throw new ArgumentNullException("report");
            var doc = new XmlDocument();
            doc.Load(report);
            definition = doc;
            parameters.Clear();
        }

        /// <summary>The parameters the definition declares (its ReportParameter elements).</summary>
        private IEnumerable<string> DeclaredParameters()
        {
            foreach (XmlElement element in definition.GetElementsByTagName("ReportParameter"))
                yield return element.GetAttribute("Name");
        }

        public void SetParameters(IEnumerable<ReportParameter> values)
        {
            if (definition == null)
                throw new InvalidOperationException("The report definition has not been specified.");
            var declared = new HashSet<string>(DeclaredParameters(), StringComparer.OrdinalIgnoreCase);
            foreach (ReportParameter parameter in values)
            {
                if (!declared.Contains(parameter.Name))
                    throw new ArgumentException("An attempt was made to set a report parameter '" + parameter.Name + "' that is not defined in this report.");
                parameters[parameter.Name] = parameter;
            }
        }

        public void SetParameters(ReportParameter parameter)
        {
            SetParameters(new[] { parameter });
        }
    }

    /// <summary>Shows the report: a heading with its name and parameters, then a table for each data source.</summary>
    public class ReportViewer : UserControl
    {
        private readonly FlowLayoutPanel pages = new FlowLayoutPanel
        {
            Dock = DockStyle.Fill,
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            AutoScroll = true
        };

        /// <summary>Raised for a link to another report; the tables shown here hold no links.</summary>
#pragma warning disable 67
        public event DrillthroughEventHandler Drillthrough;
#pragma warning restore 67

        public ReportViewer()
        {
            LocalReport = new LocalReport();
            Controls.Add(pages);
        }

        public LocalReport LocalReport { get; private set; }

        /// <summary>Drops the definition, data sources and parameters, and clears the view.</summary>
        public void Reset()
        {
            LocalReport = new LocalReport();
            pages.Controls.Clear();
        }

        public void RefreshReport()
        {
            pages.SuspendLayout();
            pages.Controls.Clear();
            if (LocalReport.HasDefinition)
            {
                int width = Math.Max(100, ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 8);
                pages.Controls.Add(new Label { AutoSize = true, Font = new System.Drawing.Font(Font, System.Drawing.FontStyle.Bold), Text = LocalReport.DisplayName ?? "" });
                string parameterText = string.Join("   ", LocalReport.Parameters.Select(p => p.Name + ": " + string.Join(", ", p.Values)).ToArray());
                pages.Controls.Add(new Label { AutoSize = true, MaximumSize = new System.Drawing.Size(width, 0), Text = parameterText });
                foreach (ReportDataSource source in LocalReport.DataSources)
                {
                    pages.Controls.Add(new Label { AutoSize = true, Text = source.Name });
                    var grid = new DataGridView
                    {
                        ReadOnly = true,
                        AllowUserToAddRows = false,
                        AllowUserToDeleteRows = false,
                        Width = width,
                        Height = 200,
                        AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells,
                        DataSource = source.Value
                    };
                    pages.Controls.Add(grid);
                }
            }
            pages.ResumeLayout();
        }
    }
}
