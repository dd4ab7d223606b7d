/*
 * Builds a server tab of five search graphs in a three-row, two-column table. The last row holds
 * only the processed-document-rate graph, so its right cell stays empty. The constructor lays out
 * the controls, records the parent view and the table for the base class, then binds each graph.
 */
using System.Windows.Forms;

using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    public partial class SharePoint_Search : TabAreaViewClass
    {
        public SharePoint_Search(ServerView parentView)
        {
            InitializeComponent();
            pSrvView = parentView;
            // The table is assigned before InitialGraphContainers, so that call runs with this
            // view's table already set.
            containerTable = tableLayoutPanelMemory;
            InitialGraphContainers();
            InitializeGraphs();
        }

        private void InitializeGraphs()
        {
            graphRetriesPerSecond.AddGraphType(BuiltinGraphs.SP_SEARCH_RETRIES_PER_SECOND);
            graphIdleThreads.AddGraphType(BuiltinGraphs.SP_SEARCH_IDLE_THREADS);
            graphWaitingDocuments.AddGraphType(BuiltinGraphs.SP_SEARCH_WAITING_DOCUMENTS);
            graphBlockedDocuments.AddGraphType(BuiltinGraphs.SP_SEARCH_BLOCKED_DOCUMENTS);
            graphProcessedDocumentRate.AddGraphType(BuiltinGraphs.SP_SEARCH_PROCESSED_DOCUMENT_RATE);

            // One message text, passed as both arguments, is shared by all five containers.
            string messageText = "SharePoint Search Services not detected on this server.";

            graphRetriesPerSecond.SetMessageText(messageText, messageText);
            graphIdleThreads.SetMessageText(messageText, messageText);
            graphWaitingDocuments.SetMessageText(messageText, messageText);
            graphBlockedDocuments.SetMessageText(messageText, messageText);
            graphProcessedDocumentRate.SetMessageText(messageText, messageText);
        }
    }
}
