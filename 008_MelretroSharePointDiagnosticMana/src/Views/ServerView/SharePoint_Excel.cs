/*
 * Builds a server tab of six Excel graphs in a three-row, two-column table, with the calculation
 * graphs on the left and the WFE graphs on the right. The constructor lays out the controls,
 * records the parent view and the table for the base class, then binds each container to a
 * built-in graph type.
 */
using System.Windows.Forms;

using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    public partial class SharePoint_Excel : TabAreaViewClass
    {
        public SharePoint_Excel(ServerView parentView)
        {
            InitializeComponent();
            pSrvView = parentView;
            // pSrvView and containerTable are assigned before InitialGraphContainers, so both
            // already hold this view's values when that base call runs.
            containerTable = tableLayoutPanel;
            InitialGraphContainers();
            InitializeGraphs();
        }

        /// <summary>
        /// Each container gets exactly one graph type, and all six share one message text, passed
        /// as both arguments of SetMessageText.
        /// </summary>
        private void InitializeGraphs()
        {
            graphCalcActiveRequests.AddGraphType(BuiltinGraphs.SP_EXCEL_CALC_ACTIVE_REQUESTS);
            graphWFEActiveRequests.AddGraphType(BuiltinGraphs.SP_EXCEL_WFE_ACTIVE_REQUESTS);
            graphCalcRequestProcessingTime.AddGraphType(BuiltinGraphs.SP_EXCEL_CALC_REQUEST_PROCESSING_TIME);
            graphWFERequestProcessingTime.AddGraphType(BuiltinGraphs.SP_EXCEL_WFE_REQUEST_PROCESSING_TIME);
            graphCalcRequestsPerSecond.AddGraphType(BuiltinGraphs.SP_EXCEL_CALC_REQUESTS_PER_SECOND);
            graphWFERequestsPerSecond.AddGraphType(BuiltinGraphs.SP_EXCEL_WFE_REQUESTS_PER_SECOND);

            string messageText = "SharePoint Excel Calculation Services not detected on this server.";

            graphCalcActiveRequests.SetMessageText(messageText, messageText);
            graphWFEActiveRequests.SetMessageText(messageText, messageText);
            graphCalcRequestProcessingTime.SetMessageText(messageText, messageText);
            graphWFERequestProcessingTime.SetMessageText(messageText, messageText);
            graphCalcRequestsPerSecond.SetMessageText(messageText, messageText);
            graphWFERequestsPerSecond.SetMessageText(messageText, messageText);
        }
    }
}
