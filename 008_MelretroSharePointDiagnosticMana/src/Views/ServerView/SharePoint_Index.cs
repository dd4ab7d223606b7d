/*
 * Builds a server tab of four indexer graphs in a two-by-two table: active connections, queries,
 * index size and documents filtered. The constructor keeps the same order as the other graph tabs:
 * layout, then parent and table assignment, then base setup, then graph binding.
 */
using System.Windows.Forms;

using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.Graphs;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Views.ServerView
{
    public partial class SharePoint_Index : TabAreaViewClass
    {
        public SharePoint_Index(ServerView parentView)
        {
            InitializeComponent();
            pSrvView = parentView;
            // Set before InitialGraphContainers, so that base call runs with this view's table
            // already assigned.
            containerTable = tableLayoutPanel;
            InitialGraphContainers();
            InitializeGraphs();
        }

        private void InitializeGraphs()
        {
            graphActiveConnections.AddGraphType(BuiltinGraphs.SP_INDEX_ACTIVE_CONNECTIONS);
            graphQueries.AddGraphType(BuiltinGraphs.SP_INDEX_QUERIES_SUCCEEDED_AND_FAILED);
            graphIndexSize.AddGraphType(BuiltinGraphs.SP_INDEX_INDEX_SIZE);
            graphDocumentsFiltered.AddGraphType(BuiltinGraphs.SP_INDEX_DOCUMENTS_FILTERED);

            // The same text is passed as both arguments for all four containers.
            string messageText = "SharePoint Indexing Services not detected on this server.";

            graphActiveConnections.SetMessageText(messageText, messageText);
            graphQueries.SetMessageText(messageText, messageText);
            graphIndexSize.SetMessageText(messageText, messageText);
            graphDocumentsFiltered.SetMessageText(messageText, messageText);
        }
    }
}
