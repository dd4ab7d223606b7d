/*
 * Adapts any object whose members match IExternalDesigner's names to that interface, forwarding
 * each property access and method call through late-bound reflection on the wrapped object's
 * runtime type, so the object need not implement the interface itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection;

namespace DravoTec.Designer
{
    internal sealed class ExternalDesignerProxy : IExternalDesigner
    {
        /// <summary>
        /// Target of every forwarded call, set once by the constructor; if it is null, each member
        /// throws when it calls GetType on it.
        /// </summary>
        private Object _value = null;

        public ExternalDesignerProxy (Object obj)
        {
            this._value = obj;
        }

		#region IExternalDesigner Members

		DesignerVerbCollection IExternalDesigner.Verbs
		{
			// The member is looked up by name at call time, so a missing member or a mismatched
			// return type only shows up as an exception when it is used.
			get { return (DesignerVerbCollection) this._value.GetType().InvokeMember("Verbs", BindingFlags.GetProperty, null, this._value, null); }
		}

		System.ComponentModel.IComponent IExternalDesigner.Component
		{
			get { return (System.ComponentModel.IComponent) _value.GetType().InvokeMember("Component", BindingFlags.GetProperty, null, _value, null); }
			set { _value.GetType().InvokeMember("Component", BindingFlags.SetProperty, null, _value, new object[]{ value }); }
		}

		System.ComponentModel.Design.ComponentDesigner IExternalDesigner.Designer
		{
			get { return (System.ComponentModel.Design.ComponentDesigner) _value.GetType().InvokeMember("Designer", BindingFlags.GetProperty, null, _value, null); }
			set { _value.GetType().InvokeMember("Designer", BindingFlags.SetProperty, null, _value, new object[]{ value }); }
		}

		DesignerActionListCollection IExternalDesigner.GetActionLists(System.Collections.IList components)
		{
			return (DesignerActionListCollection) _value.GetType().InvokeMember("GetActionLists", BindingFlags.InvokeMethod, null, _value, new object[]{ components });
		}

		void IExternalDesigner.RefreshActionList()
		{
			_value.GetType().InvokeMember("RefreshActionList", BindingFlags.InvokeMethod, null, _value, new object[]{});
		}

		#endregion
	}
}
