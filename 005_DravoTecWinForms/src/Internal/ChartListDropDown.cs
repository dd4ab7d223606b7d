/*
 * Lets a design-time editor pick a Chart from a dropdown list. ShowListBox fills the hosted
 * ListBox with the Chart components in the edited component's container and preselects the current
 * value. When the list is not empty, it keeps the editor service and closes the dropdown on the
 * next selection change. GetSelectedValue then returns the pick, or the value passed to
 * ShowListBox when nothing is selected, so ShowListBox must run first.
 */
using System;
using DravoTec.WinForms;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms.Design;
using DravoTec.WinForms.Annotation;
using DravoTec.WinForms.Document;
using System.Drawing.Design;
using DravoTec.WinForms.Info;
namespace DravoTec.WinForms.Internal
{
    /// <summary>
	/// Summary description for LinkedChartEditorControl.
	/// </summary>
	internal sealed class ChartListDropDown : Control
	{
		private object currentValue;

        private ListBox listBox;

        private IWindowsFormsEditorService editorService;

        private System.ComponentModel.IComponent component;

        public ChartListDropDown (System.ComponentModel.IComponent component)
            : base()
		{
			this.listBox = new ListBox();
			this.listBox.Parent = this;
            this.component = component;
            this.InitializeListBox();
        }

        internal void CloseDropDownOnSelect (object sender, EventArgs e)
		{
			if (this.editorService != null)
			{
				this.editorService.CloseDropDown();
			}
		}


        internal bool ShowListBox (ITypeDescriptorContext context, IWindowsFormsEditorService service, object value)
		{
			ListBox.ObjectCollection items = this.listBox.Items;
			// Needs the component to be sited in a container; a null Site or Container fails here
			// with a null reference.
			System.ComponentModel.ComponentCollection components = this.component.Site.Container.Components;
			string chartTypeName = typeof(Chart).FullName;
			bool otherChartVersionFound = false;
			System.Collections.IEnumerator componentEnumerator = components.GetEnumerator();
			try
			{
				while (componentEnumerator.MoveNext())
				{
					object containerComponent = componentEnumerator.Current;
					if (containerComponent is Chart)
					{
						items.Add(containerComponent);
					}
					else if (containerComponent.GetType().FullName == chartTypeName)
					{
						// This component's type has Chart's full name but fails the is-check, so
						// it is a different Chart type; it is not listed and only changes the
						// warning shown.
						otherChartVersionFound = true;
					}
				}
			}
			finally
			{
				IDisposable disposable = (componentEnumerator as IDisposable);
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}

			int selectedIndex = -1;
			this.currentValue = value;
			int index = 0;
			System.Collections.IEnumerator itemEnumerator = items.GetEnumerator();
			try
			{
				while (itemEnumerator.MoveNext())
				{
					// Compares references. With three charts and value equal to the second,
					// selectedIndex ends at 1; with no match it stays -1, so no row is selected.
					if (itemEnumerator.Current == this.currentValue)
					{
						selectedIndex = index;
					}
					index++;
				}
			}
			finally
			{
				IDisposable disposable = (itemEnumerator as IDisposable);
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			this.listBox.SelectedIndex = selectedIndex;

			if (this.listBox.Items.Count == 0)
			{
				LinkedExtensionDesigner.ShowChartWarning(otherChartVersionFound);
				return false;
			}
			else
			{
				this.editorService = service;
				// Subscribed after SelectedIndex is set, so the preselection itself does not close
				// the dropdown.
				this.listBox.SelectedIndexChanged += new System.EventHandler(this.CloseDropDownOnSelect);
				return true;
			}
		}

        internal object GetSelectedValue (ITypeDescriptorContext context, object value)
		{
			// -1 means neither a match nor a user pick, so the original value comes back
			// unchanged.
			if (this.listBox.SelectedIndex == -1)
				return this.currentValue;
			return this.listBox.SelectedItem;
		}

		private void InitializeListBox()
		{
			this.listBox.Visible = true;
			this.listBox.Dock = System.Windows.Forms.DockStyle.Fill;
			// Lets the docked list fill the control exactly instead of shrinking to whole rows.
			this.listBox.IntegralHeight = false;
			this.listBox.BorderStyle = BorderStyle.None;
			this.listBox.Sorted = false;
        }
    }
}
