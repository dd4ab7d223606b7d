using System;
using System.Windows.Forms;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>
    /// An area view that shows what it reads from the service as tables. A failed read shows the
    /// service's error in place of the tables.
    /// </summary>
    public abstract class ListAreaView : TabAreaViewClass
    {
        protected readonly ObjectTablesPanel tables = new ObjectTablesPanel();

        protected ListAreaView()
        {
            Controls.Add(tables);
        }

        /// <summary>Reads the area's data and adds its tables; throws what the service throws.</summary>
        protected abstract void Fill();

        /// <summary>The message shown when there is nothing to read, or null when there is.</summary>
        protected abstract string NoDataMessage();

        public override void ClearView()
        {
            base.ClearView();
            tables.Controls.Clear();
        }

        protected override void DrawView()
        {
            tables.Fill(NoDataMessage(), Fill, GetType().Name);
        }

        protected void AddValues(string title, object item)
        {
            tables.AddValues(title, item);
        }

        protected void AddTable(string title, System.Collections.IEnumerable items)
        {
            tables.AddTable(title, items);
        }
    }
}
