/*
 * Builds a report definition in RDL XML for a custom or built-in set of metrics by loading a
 * template file and cloning its hidden template chart, dataset and parameters once per metric.
 * LoadReportDocument drives the sequence. It loads the template into _reportDef, fetches the
 * metric list for ReportID, and rewrites the header, summary text and raw-table position. Then,
 * for each metric, it appends max/fmt parameters and a chart, and finally drops the template
 * chart. Every helper edits the shared _reportDef in place and reads _metricList, so they depend
 * on that order. Both classes also fill stored-procedure parameters from their fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Data;
using System.Reflection;
using System.IO;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPCustomReportMetric : SPDataObject
    {
        public int ReportID = 0;
        public int Metric = 0;
        public int Order = 0;
        public string Name = "";
        public string Category = "";

        /// <summary>
        /// Name and Category are cast directly, so a NULL in either column raises
        /// InvalidCastException. ReportName in SPCustomReport is instead read through
        /// getNullableString with an empty-string default.
        /// </summary>
        public static SPCustomReportMetric ReadDataReader(System.Data.SqlClient.SqlDataReader dataReader)
        {
            return new SPCustomReportMetric()
            {
                ReportID = (int)dataReader["ReportID"],
                Metric = (int)dataReader["Metric"],
                Order = (int)dataReader["Order"],
                Name = (string)dataReader["Name"],
                Category = (string)dataReader["Category"],
            };
        }

        public override void LogLoadInsertParms(System.Data.SqlClient.SqlParameter[] parameters, Logger logX)
        {
            foreach (System.Data.SqlClient.SqlParameter sqlParm in parameters)
            {
                switch (sqlParm.ParameterName)
                {
                    case "@RETURN_VALUE":
                        break;
                    case "@ReportID":
                        sqlParm.Value = ReportID;
                        break;
                    case "@Metric":
                        sqlParm.Value = Metric;
                        break;
                    case "@Order":
                        sqlParm.Value = Order;
                        break;
                    default:
                        logX.Info("Unknown SQLInput Parameter Name: " + sqlParm.ParameterName);
                        if (sqlParm.IsNullable)
                            sqlParm.Value = null;
                        else
                            sqlParm.Value = "";
                        break;
                }
                logX.DebugFormat("{0} = {1}", sqlParm.ParameterName, sqlParm.Value);
            }
        }
    }
    
    [Serializable]
    public class SPCustomReport : SPDataObject
    {
        public int ReportID = 0;
        /// <summary>
        /// Holds SPDataObject.MinDateTime() until ReadDataReader or a caller sets a real value.
        /// </summary>
        public DateTime CreatedDateTime = SPDataObject.MinDateTime();
        public string ReportName = "";
        /// <summary>
        /// Marked NonSerialized, so a serialized copy does not carry the built XML. After
        /// deserialization the field is null, and the next LoadReportDocument rebuilds it from the
        /// template.
        /// </summary>
        [NonSerialized]
        protected XmlDocument _reportDef = null;

        /// <summary>
        /// Filled by LoadReportDocument. ModifyGeneralReportParameters,
        /// AddValueAxisMaxAndFmtParameters and CreateCustomMetricChart index it directly, so it
        /// must be loaded before any of them run.
        /// </summary>
        public List<SPCustomReportMetric> _metricList = null;
        /// <summary>
        /// Layout values in centimetres, since "cm" is appended when they are written. Charts start
        /// below a band of this height, and each chart adds _reportTableHeight.
        /// </summary>
        public double _reportParametersHeight = 3.1746;
        public double _reportTableHeight = 12.1;
    

        public static SPCustomReport ReadDataReader(System.Data.SqlClient.SqlDataReader dataReader)
        {
            return new SPCustomReport()
            {
                ReportID = (int)dataReader["ReportID"],
                CreatedDateTime = (DateTime)dataReader["CreatedDateTime"],
                ReportName = SPDataObject.getNullableString(dataReader, "ReportName", ""),
            };
        }

        public override void LogLoadInsertParms(System.Data.SqlClient.SqlParameter[] parameters, Logger logX)
        {
            foreach (System.Data.SqlClient.SqlParameter sqlParm in parameters)
            {
                switch (sqlParm.ParameterName)
                {
                    case "@RETURN_VALUE":
                        break;
                    case "@ReportID":
                        sqlParm.Value = ReportID;
                        break;
                    case "@CreatedDateTime":
                        sqlParm.Value = CreatedDateTime;
                        break;
                    case "@ReportName":
                        sqlParm.Value = ReportName;
                        break;
                    default:
                        logX.Info("Unknown SQLInput Parameter Name: " + sqlParm.ParameterName);
                        if (sqlParm.IsNullable)
                            sqlParm.Value = null;
                        else
                            sqlParm.Value = "";
                        break;
                }
                logX.DebugFormat("{0} = {1}", sqlParm.ParameterName, sqlParm.Value);
            }
        }       

        public XmlDocument LoadReportDocument(bool builtin)
        {
            // The built document is cached, so the builtin flag only matters on the first
            // successful call. Later calls return the same instance whatever flag is passed.
            if (_reportDef != null)
            {
                return _reportDef;
            }

            try
            {
                // load the report template
                LoadReportXMLTemplate();

                // get the metric set for this report
                if (builtin)
                {
                    // Built-in and custom reports share ReportID numbering here but read their
                    // metric sets through different repository queries.
                    _metricList = Service.Helpers.RepositoryHelper.GetSPBuiltinReportMetrics_byReportID(ReportID);
                }
                else
                {
                    _metricList = Service.Helpers.RepositoryHelper.GetSPCustomReportMetrics_byReportID(ReportID);
                }
            
                // set the report specific parameters
                ModifyGeneralReportParameters();
                // For each index, AddValueAxisMaxAndFmtParameters runs before
                // CreateCustomMetricChart because the chart's axis expressions name the
                // max{Metric} and fmt{Metric} parameters it creates. An empty metric list adds no
                // charts.
                for (int i = 0; i < _metricList.Count; i++)
                {
                    // Add a valueAxis max and format parameter for each metric
                    AddValueAxisMaxAndFmtParameters(i);

                    // Clone and modify a new chart based on the template chart for this particular metric
                    CreateCustomMetricChart(i);
                }
                // Removal waits until after the loop because every chart is cloned from this
                // template. Removing it earlier would make CreateCustomMetricChart throw.
                RemoveTemplateHiddenChart();
            }
            catch
            {
                // Clearing the half-edited document makes the next call start over from the
                // template instead of returning a partial report from the cache.
                _reportDef = null;
                throw;
            }
            return _reportDef;        
        }

        protected void LoadReportXMLTemplate()
        {
            _reportDef = new XmlDocument();

            // Load the Report Template File
            // Get the fully qualified directory name
            string dllFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + "MetricSummaryCustomReport.rdl";
            if (!File.Exists(dllFile))
            {
                // called from windows service directory instead
                dllFile = "MetricSummaryCustomReport.rdl";
                if (!File.Exists(dllFile))
                {
                    throw new Exception("Could not custom report template file in local directory or in: " + Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                }
            }
            _reportDef.Load(dllFile);
            // The root element must be named Report, otherwise the file is rejected before any
            // edit is made.
            if (_reportDef.DocumentElement.Name.CompareTo("Report") != 0)
            {
                throw new Exception("MetricSummaryCustomReport.rdl file is not the correct type.");
            }
        }

        protected void ModifyGeneralReportParameters()
        {
            // Find the report name textbox and replace with the report name
            XmlElement valueNode = XmlHelpers.FindNestedChild(_reportDef.DocumentElement, 
                new string[] { "PageHeader", "ReportItems", "Textbox", "Value" });
            // The Textbox Value reached through PageHeader/ReportItems carries the report name
            // shown at the top of the page.
            if (valueNode == null)
            {
                throw new Exception("Could not find the Report top right name location!");
            }
            XmlHelpers.setElementText(valueNode, ReportName);

            // Update the Summary Text based on the metric list
            XmlElement reportItems = XmlHelpers.FindNestedChild(_reportDef.DocumentElement, new string[] { "Body", "ReportItems" });
            if (reportItems == null)
            {
                throw new Exception("Could not find the Report body items.");
            }

            XmlElement textbox25 = XmlHelpers.FindChildWithNameAndAttribute(reportItems, "Textbox", "Name", "textbox25");
            // Metric names are joined with ", " in list order. For example, names A and B give
            // "This report includes metrics: A, B", and an empty list leaves only the lead-in
            // text.
            StringBuilder sb = new StringBuilder("This report includes metrics: ");
            for (int i = 0; i < _metricList.Count; i++)
            {
                sb.Append(_metricList[i].Name);
                if (i != (_metricList.Count - 1))
                {
                    sb.Append(", ");
                }
            }
            XmlHelpers.setChildNodeText(textbox25, "Value", sb.ToString());

            // Move the raw data table down
            XmlElement rawDataTable = XmlHelpers.FindChildWithNameAndAttribute(reportItems, "Table", "Name", "rawDataTable");
            // The raw data table sits below every chart. With two metrics its top is 3.1746 + 2 ×
            // 12.1, about 27.3746cm; with none it stays at 3.1746cm.
            double topPosition = _reportParametersHeight + (_metricList.Count * _reportTableHeight);
            // The number is written with the invariant culture, so the decimal point is always a
            // period.
            XmlHelpers.setChildNodeText(rawDataTable, "Top", topPosition.ToString(System.Globalization.CultureInfo.InvariantCulture) + "cm");
        }

        protected void AddValueAxisMaxAndFmtParameters(int chartIndex)
        {
            // Each call appends one parameter cloned from maxTemplate and one from fmtTemplate,
            // renamed for the metric; Metric 42 gives max42 and fmt42. The templates stay in
            // place, so a metric listed twice adds two parameters with the same name.
            XmlElement reportParams = XmlHelpers.FindChild(_reportDef.DocumentElement, "ReportParameters");
            // Clone the template ReportParameters and set the name to max{metric}
            XmlElement maxTemplateParam = XmlHelpers.FindChildWithNameAndAttribute(reportParams, "ReportParameter", "Name", "maxTemplate");
            XmlElement newMaxParam = (XmlElement)maxTemplateParam.CloneNode(true);
            newMaxParam.SetAttribute("Name", string.Format("max{0}", _metricList[chartIndex].Metric));
            reportParams.AppendChild(newMaxParam);

            // Clone the fmtTemplate param and set the name to fmt{metric}
            XmlElement fmtTemplateParam = XmlHelpers.FindChildWithNameAndAttribute(reportParams, "ReportParameter", "Name", "fmtTemplate");
            XmlElement newFmtParam = (XmlElement)fmtTemplateParam.CloneNode(true);
            newFmtParam.SetAttribute("Name", string.Format("fmt{0}", _metricList[chartIndex].Metric));
            reportParams.AppendChild(newFmtParam);
        }

        protected void CreateCustomMetricChart(int chartIndex)
        {
            // Get our reportItems collection
            XmlElement reportItems = XmlHelpers.FindNestedChild(_reportDef.DocumentElement,
                new string[] { "Body", "ReportItems" });
            if (reportItems == null)
            {
                throw new Exception("Could not find the Report body items.");
            }

            // Find the templateHiddenChart element
            XmlElement templateHiddenChart = XmlHelpers.FindChildWithNameAndAttribute(reportItems, "Chart", "Name", "templateHiddenChart");
            if (templateHiddenChart == null)
            {
                throw new Exception("Could not find the Template Metric Chart.");
            }

            // The deep clone copies every setting of the hidden template and is appended after the
            // existing report items.
            XmlElement newMetricChart = (XmlElement)templateHiddenChart.CloneNode(true);
            reportItems.AppendChild(newMetricChart);

            // The clone takes a per-metric name, so only the original keeps the
            // templateHiddenChart name that RemoveTemplateHiddenChart looks up.
            newMetricChart.SetAttribute("Name", "metricChart" + _metricList[chartIndex].Metric);            
            // Charts stack by list position: index 0 at 3.1746cm, index 1 at about 15.2746cm, each
            // 12.1cm further down.
            double topPosition = _reportParametersHeight + (chartIndex * _reportTableHeight);
            XmlHelpers.setChildNodeText(newMetricChart, "Top", topPosition.ToString(System.Globalization.CultureInfo.InvariantCulture) + "cm");
            XmlHelpers.setChildNodeText(newMetricChart, "NoRows", "No Data Available for Metric - " + _metricList[chartIndex].Name);

            // Clone data source node - assign it a new name per metric
            XmlElement datasets = XmlHelpers.FindChild(_reportDef.DocumentElement, "DataSets");
            XmlElement templateDataSource = XmlHelpers.FindChildWithNameAndAttribute(datasets, "DataSet", "Name", "spCPUSummary");
            // Each chart gets its own copy of the spCPUSummary dataset, named
            // metric{Metric}DataSource, and its DataSetName is pointed at that copy.
            XmlElement newDatasource = (XmlElement)templateDataSource.CloneNode(true);
            newDatasource.SetAttribute("Name", "metric" + _metricList[chartIndex].Metric + "DataSource");
            datasets.AppendChild(newDatasource);
            XmlHelpers.setChildNodeText(newMetricChart, "DataSetName", "metric" + _metricList[chartIndex].Metric + "DataSource");

            // Set Visibility Hidden to false
            XmlElement visibilityElt = XmlHelpers.FindChild(newMetricChart, "Visibility");
            // The template is hidden and the clone is made visible. If the chart has no Visibility
            // element, this step is skipped.
            if (visibilityElt != null)
            {
                XmlHelpers.setChildNodeText(visibilityElt, "Hidden", "false");
            }

            // Modify ValueAxis max/fmt value parameters
            XmlElement valueAxisElt = XmlHelpers.FindChild(newMetricChart, "ValueAxis");
            XmlElement maxValueElt = XmlHelpers.FindNestedChild(valueAxisElt, new string[] { "Axis", "Max" });
            // The axis maximum and number format become expressions reading the report parameters
            // added for this metric by AddValueAxisMaxAndFmtParameters.
            XmlHelpers.setElementText(maxValueElt, string.Format("=Parameters!max{0}.Value", _metricList[chartIndex].Metric));
            XmlElement fmtValueElt = XmlHelpers.FindNestedChild(valueAxisElt, new string[] { "Axis", "Style", "Format" });
            XmlHelpers.setElementText(fmtValueElt, string.Format("=Parameters!fmt{0}.Value", _metricList[chartIndex].Metric));

            // Modify the data grouping components of the series group - series grouping is for each metric selected
            XmlElement seriesGroupings = XmlHelpers.FindChild(newMetricChart, "SeriesGroupings");
            List<XmlElement> seriesGroupingsList = XmlHelpers.FindChildrenWithName(seriesGroupings, "SeriesGrouping");

            // modify first series grouping
            XmlElement seriesGroup1 = XmlHelpers.FindNestedChild(seriesGroupingsList[0],
                new string[] { "DynamicSeries", "Grouping" });
            // Only the first SeriesGrouping is edited. Its filter value becomes =CInt(Metric), for
            // example =CInt(42), which limits the chart's series to rows of that metric.
            seriesGroup1.SetAttribute("Name", "metricChart" + _metricList[chartIndex].Metric + "_seriesGroup1");
            XmlElement filterVal = XmlHelpers.FindNestedChild(seriesGroup1, 
                new string[] {"Filters", "Filter", "FilterValues", "FilterValue"});
            XmlHelpers.setElementText(filterVal, "=CInt(" + _metricList[chartIndex].Metric + ")");

            XmlElement catGroup1 = XmlHelpers.FindNestedChild(newMetricChart, 
                new string[] {"CategoryGroupings", "CategoryGrouping", "DynamicCategories", "Grouping"});
            // The category grouping is renamed per metric, so the cloned charts do not share the
            // template's grouping name.
            catGroup1.SetAttribute("Name", "metric" + _metricList[chartIndex].Metric + "_categoryGroup1");

            XmlElement title = XmlHelpers.FindNestedChild(newMetricChart, new string[] {"Title", "Caption" } );
            XmlHelpers.setElementText(title, _metricList[chartIndex].Name);
        }

        protected void RemoveTemplateHiddenChart()
        {
            // Get our reportItems collection
            XmlElement reportItems = XmlHelpers.FindNestedChild(_reportDef.DocumentElement,
                new string[] { "Body", "ReportItems" });
            if (reportItems == null)
            {
                throw new Exception("Could not find the Report body items.");
            }
            // Find the templateHiddenChart element and remove
            XmlElement templateHiddenChart = XmlHelpers.FindChildWithNameAndAttribute(reportItems, "Chart", "Name", "templateHiddenChart");
            // A missing template is tolerated here, unlike in CreateCustomMetricChart, so the
            // removal is a no-op when nothing matches.
            if (templateHiddenChart != null)
            {
                reportItems.RemoveChild(templateHiddenChart);
            }
        }
    }
}
