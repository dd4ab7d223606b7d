/*
 * Reads metadata that is attached as custom attributes to members of the ReportTypes enum, and
 * turns list selections into comma-separated text and back. Each attribute getter finds the enum
 * member's field by its name and takes the first attribute of the wanted type, falling back to an
 * empty string or false. The CSV methods come in pairs for ListBox and ListView. The getter joins
 * the selected entries with ", ", and the setter splits that text and selects matching entries by
 * their text.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    internal static class ReportsHelpers
    {
        #region Public properties

        /// <summary>
        /// The value's name from ToString is passed to GetField, so reportType must be a named
        /// member of ReportTypes. Attributes are read with inherit set to false, and only the first
        /// match is used.
        /// </summary>
        public static string GetReportTitle(ReportTypes reportType)
        {
            string title = string.Empty;

            FieldInfo fi = typeof(ReportTypes).GetField(reportType.ToString());
            TitleAttribute[] titleAttrs = (TitleAttribute[])fi.GetCustomAttributes(typeof(TitleAttribute), false);

            if (titleAttrs.Length > 0)
                title = titleAttrs[0].Title;

            return title;
        }

        /// <summary>
        /// Works like GetReportTitle, but returns empty text directly when the member has no
        /// ShortDescriptionAttribute.
        /// </summary>
        public static string GetReportShortDescription(ReportTypes reportType)
        {
            FieldInfo fi = typeof(ReportTypes).GetField(reportType.ToString());
            ShortDescriptionAttribute[] descriptionAttrs = (ShortDescriptionAttribute[])fi.GetCustomAttributes(typeof(ShortDescriptionAttribute), false);

            if (descriptionAttrs.Length > 0)
                return descriptionAttrs[0].Description;

            return string.Empty;
        }

        public static string GetReportLongDescription(ReportTypes reportType)
        {
            FieldInfo fi = typeof(ReportTypes).GetField(reportType.ToString());
            LongDescriptionAttribute[] descriptionAttrs = (LongDescriptionAttribute[])fi.GetCustomAttributes(typeof(LongDescriptionAttribute), false);

            if (descriptionAttrs.Length > 0)
                return descriptionAttrs[0].Description;

            return string.Empty;
        }

        /// <summary>
        /// A member without a DeployableAttribute counts as not deployable.
        /// </summary>
        public static bool IsReportDeployable(ReportTypes reportType)
        {
            FieldInfo fi = typeof(ReportTypes).GetField(reportType.ToString());
            DeployableAttribute[] deployableAttrs = (DeployableAttribute[])fi.GetCustomAttributes(typeof(DeployableAttribute), false);

            if (deployableAttrs.Length > 0)
                return deployableAttrs[0].Deployable;

            return false;
        }

        /// <summary>
        /// A member without a CustomReportAttribute counts as not custom.
        /// </summary>
        public static bool IsCustomReport(ReportTypes reportType)
        {
            FieldInfo fi = typeof(ReportTypes).GetField(reportType.ToString());
            CustomReportAttribute[] customReportAttrs = (CustomReportAttribute[])fi.GetCustomAttributes(typeof(CustomReportAttribute), false);

            if (customReportAttrs.Length > 0)
                return customReportAttrs[0].CustomReport;

            return false;
        }

        public static void ShowReportHelp(ReportTypes reportType)
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Each selected item's ToString is followed by ", ". For selections A and B, the text
        /// builds to "A, B, " and then becomes "A, B". With no selection, the length check skips
        /// trimming and an empty string is returned.
        /// </summary>
        public static string GetSelectedItemsAsCSVList(ListBox listbox)
        {
            string list = string.Empty;

            foreach (object o in listbox.SelectedItems)
                list += o.ToString() + ", ";

            if (list.Length > 2)
                list = list.Substring(0, list.Length - 2);

            return list;
        }

        /// <summary>
        /// The pieces are trimmed, so text from the getter round-trips. Matching ignores case, and
        /// only the first matching item is selected. Names with no match are ignored. Items that
        /// were already selected stay selected because nothing is cleared first.
        /// </summary>
        public static void SelectItemsInCSVList(ListBox listbox, string csv)
        {
            if (csv != null)
            {
                // RemoveEmptyEntries drops the empty pieces that input such as "A,,B" would
                // produce.
                string[] items = csv.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string s in items)
                {
                    string item = s.Trim();

                    foreach (object o in listbox.Items)
                    {
                        if (string.Compare(item, o.ToString(), true) == 0)
                        {
                            listbox.SelectedItems.Add(o);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses each item's Text rather than ToString, with the same trimming of the final ", ".
        /// </summary>
        public static string GetSelectedItemsAsCSVList(ListView listview)
        {
            string list = string.Empty;

            foreach (ListViewItem lvi in listview.SelectedItems)
                list += lvi.Text + ", ";

            if (list.Length > 2)
                list = list.Substring(0, list.Length - 2);

            return list;
        }

        /// <summary>
        /// Sets Selected on the first ListViewItem whose Text matches, ignoring case, and leaves
        /// existing selections in place.
        /// </summary>
        public static void SelectItemsInCSVList(ListView listview, string csv)
        {
            if (csv != null)
            {
                string[] items = csv.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string s in items)
                {
                    string item = s.Trim();

                    foreach (ListViewItem lvi in listview.Items)
                    {
                        if (string.Compare(item, lvi.Text, true) == 0)
                        {
                            lvi.Selected = true;
                            break;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
