/*
 * Gives the property grid a drop-down editor that lists chart choices through ChartListDropDown.
 * It works only when the context has an instance and the provider supplies the editor service;
 * otherwise the value comes back unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace DravoTec.WinForms.Internal
{
    public sealed class DropDownEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && context.Instance != null && provider != null) 
            {
                IWindowsFormsEditorService service = (IWindowsFormsEditorService) provider.GetService(typeof(IWindowsFormsEditorService));
                if (service != null)
                {
                    ChartListDropDown control = new ChartListDropDown((IComponent) context.Instance);
                    // If ShowListBox returns false, no drop-down opens and the incoming value is
                    // returned as is.
                    if (control.ShowListBox(context, service, value))
                    {
                        // Height is in pixels.
                        control.Height = 80;
                        control.Visible = true;
                        // DropDownControl returns only once the drop-down closes, so the selection
                        // is read afterwards.
                        service.DropDownControl(control);
                        value = control.GetSelectedValue(context, value);
                    }
                }
            }
            return value;
        }
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Without an instance, the base style is used and no drop-down button appears.
            if (context != null && context.Instance != null)
            {
                return UITypeEditorEditStyle.DropDown;
            }
            return base.GetEditStyle(context);
        }
    }
}
