/*
 * Sorts rows of the monitored-page list view by the clicked column. The comparer reads each row's
 * SPServerPageOverview from its Tag and picks a rule by column index: the overall status rollup,
 * an owner-drawn cell's image index, one group state from the rollup, the capture's UTC collection
 * time, or plain cell text. The sort order given at construction only flips the sign of the result
 * at the end. The nested IconList enum names integer icon values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;

using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole.Controls;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
	public partial class View_MonitoredPage : ViewClass
	{
		#region ListViewItemComparer ListViewItemComparer

		/// <summary>
		/// Class to sort SPServerPageOverview data in a list view
		/// </summary>
		private class ListViewItemComparer : IComparer
		{
			/// <summary>
			/// Zero-based sub-item index fixed at construction; it selects the branch in Compare
			/// and indexes SubItems, so it must exist in every item for the branches that read cell
			/// text.
			/// </summary>
			private readonly int col;

			private readonly System.Windows.Forms.SortOrder order;

			public ListViewItemComparer(int column, System.Windows.Forms.SortOrder order)
			{
				col = column;
				this.order = order;
			}

			public int Compare(object x, object y)
			{
				int result;

				// Both casts run for every column, so each item's Tag must hold an
				// SPServerPageOverview or the cast throws.
				SPServerPageOverview left = (SPServerPageOverview)((ListViewItem)x).Tag;
				SPServerPageOverview right = (SPServerPageOverview)((ListViewItem)y).Tag;

				if (col == 0 || col == 2) // status 
				{
					result = 0;

					// As for column 7, an item without a status rollup compares equal.
					if (left.statusRollup != null && right.statusRollup != null)
					{
						// The < and > tests put lower Overall values first in ascending order, and
						// equal values leave result at 0.
						if (left.statusRollup.Overall < right.statusRollup.Overall)
						{
							result = -1;
						}
						if (left.statusRollup.Overall > right.statusRollup.Overall)
						{
							result = 1;
						}
					}

				}
				else if (col >= 3 && col <= 6)
				{
					result = 0;

					// When both cells are owner-drawn they are ordered by image index; for
					// example, 1 against 3 gives -1.
					if (((ListViewItem)x).SubItems[col] is OwnerDrawImageAndTextListViewSubItem && ((ListViewItem)y).SubItems[col] is OwnerDrawImageAndTextListViewSubItem)
					{
						OwnerDrawImageAndTextListViewSubItem leftColumn = (OwnerDrawImageAndTextListViewSubItem)((ListViewItem)x).SubItems[col];
						OwnerDrawImageAndTextListViewSubItem rightColumn = (OwnerDrawImageAndTextListViewSubItem)((ListViewItem)y).SubItems[col];

						if (leftColumn.ImageIndex < rightColumn.ImageIndex)
						{
							result = -1;
						}
						if (leftColumn.ImageIndex > rightColumn.ImageIndex)
						{
							result = 1;
						}

					}
					else if (((ListViewItem)x).SubItems[col] != null && ((ListViewItem)y).SubItems[col] is OwnerDrawImageAndTextListViewSubItem)
					{
						result = -1;
					}
					else if (((ListViewItem)x).SubItems[col] is OwnerDrawImageAndTextListViewSubItem && ((ListViewItem)y).SubItems[col] != null)
					{
						result = 1;
					}
					else
					{
						// Neither cell is owner-drawn, so the cells fall back to culture-sensitive
						// text order.
						result = String.Compare(((ListViewItem)x).SubItems[col].Text, ((ListViewItem)y).SubItems[col].Text);
					}

				}
				else if (col == 7)	//	is the CPU main status column
				{
					result = 0;

					// This uses the same null rule and ordering as the status columns, but ranks
					// by the CPU group's state; columns 8 to 10 repeat it for memory, disk and
					// IIS.
					if (left.statusRollup != null && right.statusRollup != null)
					{
						if (left.statusRollup.CPUGroup.State < right.statusRollup.CPUGroup.State)
						{
							result = -1;
						}
						if (left.statusRollup.CPUGroup.State > right.statusRollup.CPUGroup.State)
						{
							result = 1;
						}
					}

				}
				else if (col == 8)	//	is the RAM main status column
				{
					result = 0;

					if (left.statusRollup != null && right.statusRollup != null)
					{
						if (left.statusRollup.MemoryGroup.State < right.statusRollup.MemoryGroup.State)
						{
							result = -1;
						}
						if (left.statusRollup.MemoryGroup.State > right.statusRollup.MemoryGroup.State)
						{
							result = 1;
						}
					}

				}
				else if (col == 9)	//	is the HDD main status column
				{
					result = 0;

					if (left.statusRollup != null && right.statusRollup != null)
					{
						if (left.statusRollup.DiskGroup.State < right.statusRollup.DiskGroup.State)
						{
							result = -1;
						}
						if (left.statusRollup.DiskGroup.State > right.statusRollup.DiskGroup.State)
						{
							result = 1;
						}
					}

				}
				else if (col == 10)	//	is the IIS main status column
				{
					result = 0;

					if (left.statusRollup != null && right.statusRollup != null)
					{
						if (left.statusRollup.IISGroup.State < right.statusRollup.IISGroup.State)
						{
							result = -1;
						}
						if (left.statusRollup.IISGroup.State > right.statusRollup.IISGroup.State)
						{
							result = 1;
						}
					}

				}
				else if (col == 11) // Last Refreshed
				{
					result = 0;

                    if (left.capture != null && right.capture != null)
                    {
                        // Compares the real timestamps rather than the displayed text, so the
                        // order does not depend on how the time is formatted.
                        result = DateTime.Compare(left.capture.UTCCollectionDateTime, right.capture.UTCCollectionDateTime);
                    }
                    else
                    {
                        // If either row has no capture, the displayed cell text is compared
                        // instead.
                        result = String.Compare(((ListViewItem)x).SubItems[col].Text, ((ListViewItem)y).SubItems[col].Text);
                    }

				}
				else
				{
					// Column 1 and any index above 11 sort by cell text.
					result = String.Compare(((ListViewItem)x).SubItems[col].Text, ((ListViewItem)y).SubItems[col].Text);
				}

				// Descending order reverses the result by negating it: 1 becomes -1, and ties stay
				// 0.
				if (order == System.Windows.Forms.SortOrder.Descending)
					result *= -1;

				return result;
			}
		}

		#endregion ListViewItemComparer ListViewItemComparer

		#region enum IconList

		/// <summary>
		/// Each value is set explicitly and they run without gaps from 0 to 25, so inserting a
		/// member in the middle would shift every value after it.
		/// </summary>
		private enum IconList
		{
			Unknown = 0,
			Server_OK = 1,
			Server_Warning = 2,
			Server_Critical = 3,
			Server_None = 4,
			Server_Disabled = 5,
			Server_NotLicensed = 6,
			Server_UrlOnlyServer = 7,
			BulleyGrey = 8,
			ChangeRAISED_TO_CRITICAL = 9,
			ChangeRAISED_TO_WARNING = 10,
			ChangeLOWERED_TO_WARNING = 11,
			ChangeLOWERED_TO_OK = 12,
			ChangeREMAINED_CRITICAL = 13,
			ChangeREMAINED_WARNING = 14,
			bulletGreen = 15,
			AlertOK = 16,
			AlertWarning = 17,
			AlertCritical = 18,
			Maximize = 19,
			RestoreWindow = 20,
			PageOK = 21,
			PageWarning = 22,
			PageCritical = 23,
            Page = 24,
            NotAvailable = 25,
        }

		#endregion enum IconList IconList
	}

}
