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
			ListBox.ObjectCollection items0 = this.listBox.Items;
			System.ComponentModel.ComponentCollection components1 = this.component.Site.Container.Components;
			string text0 = typeof(Chart).FullName;
			bool bool0 = false;
			System.Collections.IEnumerator enumerator1 = components1.GetEnumerator();
			try
			{
				while (enumerator1.MoveNext())
				{
					object component0 = enumerator1.Current;
					// A Chart from another assembly version fails the type test but has the same
					// full name; it is only flagged so the warning can mention the mismatch.
					if (component0 is Chart)
					{
						items0.Add(component0);
					}
					else if (component0.GetType().FullName == text0)
					{
						bool0 = true;
					}
				}
			}
			finally
			{
				IDisposable disposable0 = (enumerator1 as IDisposable);
				if (disposable0 != null)
				{
					disposable0.Dispose();
				}
			}

			int i0 = -1;
			this.currentValue = value;
			int i1 = 0;
			System.Collections.IEnumerator enumerator2 = items0.GetEnumerator();
			try
			{
				while (enumerator2.MoveNext())
				{
					// Reference comparison: only the exact component instance passed in is
					// preselected; with no match the index stays -1 and nothing is selected.
					if (enumerator2.Current == this.currentValue)
					{
						i0 = i1;
					}
					i1++;
				}
			}
			finally
			{
				IDisposable disposable1 = (enumerator2 as IDisposable);
				if (disposable1 != null)
				{
					disposable1.Dispose();
				}
			}
			this.listBox.SelectedIndex = i0;

			// An empty list means no usable chart is on the form, so the developer is warned and
			// the caller gets false instead of a drop-down.
			if (this.listBox.Items.Count == 0)
			{
				LinkedExtensionDesigner.ShowChartWarning(bool0);
				return false;
			}
			else
			{
				// The close handler is attached only after the initial selection is set, so
				// preselecting does not close the drop-down at once.
				this.editorService = service;
				this.listBox.SelectedIndexChanged += new System.EventHandler(this.CloseDropDownOnSelect);
				return true;
			}
		}

        internal object GetSelectedValue (ITypeDescriptorContext context, object value)
		{
			object tObject = null;
			// With nothing picked, the value passed to ShowListBox is returned unchanged.
			if (this.listBox.SelectedIndex == -1)
				return this.currentValue;
			tObject = this.listBox.SelectedItem;
			return tObject;
		}

		private void InitializeListBox()
		{
			this.listBox.Visible = true;
			this.listBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBox.IntegralHeight = false;
			this.listBox.BorderStyle = BorderStyle.None;
			// Unsorted keeps items in container order, so the indices counted above match the
			// list.
			this.listBox.Sorted = false;
        }
    }
}
