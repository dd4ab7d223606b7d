using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls
{
    /// <summary>
    /// Shows data read from the service as titled tables: a list of objects as rows with a column
    /// for each simple public field, or one object as name and value rows.
    /// </summary>
    public class ObjectTablesPanel : FlowLayoutPanel
    {
        public ObjectTablesPanel()
        {
            Dock = DockStyle.Fill;
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            AutoScroll = true;
            BackColor = Color.White;
        }

        /// <summary>
        /// Empties the panel, then shows the message when there is one, or else the tables that
        /// fill adds; when fill throws, its tables give way to the error.
        /// </summary>
        public void Fill(string message, Action fill, string source)
        {
            SuspendLayout();
            Controls.Clear();
            if (message != null)
                AddText(message);
            else
            {
                try
                {
                    Cursor = Cursors.WaitCursor;
                    fill();
                }
                catch (Exception ex)
                {
                    Controls.Clear();
                    AddText("Unable to read the data from the collection service: " + ex.Message);
                    if (Globals.TraceLog != null)
                        Globals.TraceLog.Error(source, ex);
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }
            ResumeLayout();
        }

        public void AddText(string text)
        {
            Controls.Add(new Label { Text = text, AutoSize = true, Margin = new Padding(6) });
        }

        /// <summary>A table of the objects, one row each; "None" when the list is null or empty.</summary>
        public void AddTable(string title, IEnumerable items)
        {
            AddText(title);
            DataTable table = new DataTable();
            if (items != null)
                foreach (object item in items)
                {
                    if (table.Columns.Count == 0)
                        foreach (FieldInfo field in SimpleFields(item))
                            table.Columns.Add(field.Name, typeof(string));
                    DataRow row = table.NewRow();
                    foreach (FieldInfo field in SimpleFields(item))
                        row[field.Name] = Convert.ToString(field.GetValue(item));
                    table.Rows.Add(row);
                }
            if (table.Rows.Count == 0)
                AddText("None");
            else
                AddGrid(table);
        }

        /// <summary>A table of the object's simple fields, one row each.</summary>
        public void AddValues(string title, object item)
        {
            AddText(title);
            if (item == null)
            {
                AddText("None");
                return;
            }
            DataTable table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Value");
            foreach (FieldInfo field in SimpleFields(item))
                table.Rows.Add(field.Name, Convert.ToString(field.GetValue(item)));
            AddGrid(table);
        }

        private void AddGrid(DataTable table)
        {
            DataGridView grid = new DataGridView
            {
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                BackgroundColor = Color.White,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
                Width = Math.Max(300, ClientSize.Width - 30),
                Height = Math.Min(320, 26 + 22 * table.Rows.Count),
                DataSource = table
            };
            Controls.Add(grid);
        }

        private static FieldInfo[] SimpleFields(object item)
        {
            return Array.FindAll(item.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance), f =>
                f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string) ||
                f.FieldType == typeof(DateTime) || f.FieldType == typeof(Guid) || f.FieldType == typeof(decimal));
        }
    }
}
