/*
 * Modal dialog whose two pickers start at the same initial value. SelectedDate joins the day from
 * one picker with the time of day from the other. With Manual start position, the form opens at
 * its Location.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    /// <summary>Picks the date and time of the historical data to show.</summary>
    public class Form_HistoricalDatePicker : Form
    {
        private readonly DateTimePicker datePicker = new DateTimePicker { Format = DateTimePickerFormat.Short, Location = new Point(12, 12), Width = 120 };
        private readonly DateTimePicker timePicker = new DateTimePicker { Format = DateTimePickerFormat.Time, ShowUpDown = true, Location = new Point(140, 12), Width = 100 };

        public Form_HistoricalDatePicker(DateTime initialDate)
        {
            Text = "Show data as of";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(252, 80);
            datePicker.Value = initialDate;
            timePicker.Value = initialDate;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(84, 46) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(165, 46) };
            Controls.AddRange(new Control[] { datePicker, timePicker, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>The picked date with the picked time of day.</summary>
        public DateTime SelectedDate
        {
            // The date part of the first picker plus the time of the second. A time picker showing
            // 09:30 gives 09:30 on the picked day, whatever day the time picker holds.
            get { return datePicker.Value.Date + timePicker.Value.TimeOfDay; }
        }
    }
}
