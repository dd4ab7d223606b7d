using System;

using System.Windows.Forms;
using System.Reflection;
using DevComponents.DotNetBar.Controls;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
	/// <summary>
	/// A small extension to DevComponents.DotNetBar.Controls.ListViewEx that
	/// correctly handles draw messages when the list has a custom draw background.
	/// <para>
	/// For some reason, the dotnetbar ListViewEx suppresses the original draw behavior, whether or not
	/// the item belongs to a group. This causes highlighted items to lose their highlight when you click
	/// another item. This of course is undesirable and this class seeks to fix the problem.
	/// </para>
	/// </summary>
	public class ListViewEx2 : ListViewEx
	{
		/// <summary>
		/// The private state fields are looked up only once per instance. The flags record that a
		/// lookup was made even when it found nothing, so a missing field is not searched for again
		/// on every draw.
		/// </summary>
		bool initialisedItem;
		bool initialisedSubItem;
		FieldInfo itemStateField;
		FieldInfo subItemStateField;

		bool isInWmPaintMsg;

		/// <summary>
		/// This hackery is necessary to fix that behaviour further down the chain.
		/// Whatever falls along the path of OnDrawItem depends on Item.Selected to be
		/// true to be drawn as selected and 'var verySelected = ((((DrawListViewItemEventArgs) e).State & ListViewItemStates.Selected) != ListViewItemStates.Selected;'
		/// irrespective of whether or not the item is a member of a group.
		///<para>
		/// Hence to get it obeying Item.Selected, our best option is to
		/// give it what it wants at the last possible moment.
		/// </para> 
		/// </summary>
		protected override void OnDrawItem(System.Windows.Forms.DrawListViewItemEventArgs e)
		{
			// The selected bit has to be rewritten before the base draws, because the base reads
			// the selection from the event args and not from the item.
			FixupState(e);
			base.OnDrawItem(e);
		}

		/// <summary>
		/// This hackery is necessary to fix that behaviour further down the chain.
		/// Whatever falls along the path of OnDrawItem depends on Item.Selected to be
		/// true to be drawn as selected and 'var verySelected = ((((DrawListViewItemEventArgs) e).State & ListViewItemStates.Selected) != ListViewItemStates.Selected;'
		/// irrespective of whether or not the item is a member of a group.
		///<para>
		/// Hence to get it obeying Item.Selected, our best option is to
		/// give it what it wants at the last possible moment.
		/// </para> 
		/// </summary>
		protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
		{
			FixupState(e);
			base.OnDrawSubItem (e);
		}

		private void FixupState(System.Windows.Forms.DrawListViewItemEventArgs e)
		{
			if (!initialisedItem)
			{
				// If the private field "state" cannot be found, the field stays null and the event
				// args reach the base unchanged.
				itemStateField = e.GetType().GetField("state", BindingFlags.NonPublic | BindingFlags.Instance);
				initialisedItem = true;
			}

			if (itemStateField != null)
			{
				UpdateStateBit(e, itemStateField, e.Item.Selected, e.State);
			}
		}

		private void FixupState(System.Windows.Forms.DrawListViewSubItemEventArgs e)
		{
			if (!initialisedSubItem)
			{
				// For sub-items the private field is named "itemState".
				subItemStateField = e.GetType().GetField("itemState", BindingFlags.NonPublic | BindingFlags.Instance);
				initialisedSubItem = true;
			}

			if (subItemStateField != null)
			{
				UpdateStateBit(e, subItemStateField, e.Item.Selected, e.ItemState);
			}
		}

		private void UpdateStateBit(object o, FieldInfo f, bool itemSelected, ListViewItemStates currentState)
		{
			// Only the Selected bit is compared. All other state flags are left as the view
			// reported them.
			var viewSaysSelected = ((currentState & ListViewItemStates.Selected) == ListViewItemStates.Selected);

			// 'itemSelected' is what we want them to be and what viewSaysSelected says is what they are.
			if (itemSelected != viewSaysSelected)
			{
				// We could bitswitch, but the sign problem makes it simpler/explicit
				// to simply set the whole state.
				// Hence copy the state before we are about to break it,
				// and make sure all bits but the one we're interested in are the same
				var desiredState = currentState;
				// For example, Selected|Focused on an item whose Selected is false becomes Focused
				// alone.
				if (itemSelected)
					desiredState = desiredState | ListViewItemStates.Selected;
				else
					desiredState = desiredState & ~ListViewItemStates.Selected;

				try
				{
					// If the write throws, the default drawing is used.
					f.SetValue(o, desiredState);
				}
				catch { /* If the state cannot be set, the default drawing is used */ }
			}
		}

		/// <summary>
		/// The layout mirrors the Win32 NMHDR header at the start of every WM_NOTIFY lParam. Field
		/// order and sizes must not change, or the code read below is wrong.
		/// </summary>
		public struct NMHDR
		{
			public IntPtr hwndFrom;
			public IntPtr idFrom;
			public int code;
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			switch (m.Msg)
			{
				case (int)SystemEnums.Message.WM_PAINT:
					// This flag marks custom draw notifications that arrive while this control is
					// painting itself.
					isInWmPaintMsg = true;
					base.WndProc(ref m);
					isInWmPaintMsg = false;
					break;

				case (int)SystemEnums.Message.WM_REFLECT + (int)SystemEnums.Message.WM_NOTIFY:
					NMHDR hdr = (NMHDR)m.GetLParam(typeof(NMHDR));
					// NM_CUSTOMDRAW with selected items is drawn at a bad time, 
					// and a message to draw normal grey selection as below
					// gets dropped, so this test will discard it.
					if (hdr.code == (int)SystemEnums.NMCode.NM_CUSTOMDRAW)
					{
						// Custom draw notifications that arrive outside WM_PAINT are dropped
						// before they reach the base. Every other notify code passes through.
						if (isInWmPaintMsg)
							base.WndProc(ref m);
					}
					else
						base.WndProc(ref m);
					break;

				default:
					base.WndProc(ref m);
					break;
			}
		}
	}
}
