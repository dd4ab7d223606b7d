using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Web.UI;
using System.ComponentModel.Design;

namespace DravoTec.Designer
{
    /// <summary>
    /// Static helpers only; the struct holds no state and is never meant to be instantiated for
    /// data.
    /// </summary>
    internal struct ChartDesignerHelpers
    {
        internal const double MaxDouble = double.MaxValue;

		/// <summary>
		/// Returns the text after the first delimiter up to the next stopper, or to the end if no
		/// stopper follows. A null delimiter starts at index 0. Example: "A, Version=1.2, C" with
		/// "Version=" and ',' gives "1.2". A delimiter not found gives an empty string.
		/// </summary>
		static internal string ExtractSection (string str, string delimiter, char stopper)
		{
			int s = 0, e;
			if (delimiter != null)
				s = str.IndexOf(delimiter);
			else
				delimiter = "";
			if (s == -1)
				return string.Empty;
			else
				s += delimiter.Length;
			e = str.IndexOf(stopper, s);
			if (e == -1)
				return str.Substring(s);
			else
				return str.Substring(s, e - s);
		}

		/// <summary>
		/// Sets each component's Chart property to the given source inside a change transaction so
		/// the designer records undo and marks the file dirty. Components without a Chart property
		/// fall back to ChartId, set from the source's web control ID.
		/// </summary>
		static internal void NotifyComponentsChanged (IComponent[] comps, object dateSource)
		{
			foreach (IComponent comp in comps)
			{
				IComponentChangeService changeSvc = null;
				if (comp.Site != null)
					changeSvc = (IComponentChangeService) comp.Site.GetService(typeof (IComponentChangeService));
				// Changing must be raised before the property is set, and Changed after, or undo
				// and serialization miss the edit.
				if (changeSvc != null)
					changeSvc.OnComponentChanging(comp, null);
				System.Web.UI.Control webControl = null;
				try
				{
					// SetProperty binding throws MissingMethodException when the component has no
					// such property, which selects the ChartId fallback.
					comp.GetType ().InvokeMember ("Chart", BindingFlags.SetProperty, null, comp, new object[] {dateSource});
				}
				catch (MissingMethodException)
				{
					webControl = dateSource as System.Web.UI.Control;
					if (webControl != null)
					{
						try
						{
							comp.GetType ().InvokeMember ("ChartId", BindingFlags.SetProperty, null, comp, new object[] {webControl.ID});
						}
						catch (MissingMethodException)
						{}
					}
				}
				if (changeSvc != null)
					changeSvc.OnComponentChanged(comp, null, null, null);

                // Drops cached descriptors so the property grid shows the new values.
                TypeDescriptor.Refresh(comp);
			} // foreach comp
		} // NotifyComponentsChanged

		/// <summary>
		/// Returns the Win32 file version of the resolved assembly path as
		/// "major.minor.build.private", or an empty string if resolution or reading fails.
		/// </summary>
		internal static string GetAssemblyFileVersion (string id)
		{
			string filename, version;
			try 
			{
				filename = ProductInfo.ResolvePath(id);
				// The resolved path is expected to omit the extension.
				filename +=	".dll";
				FileVersionInfo info = FileVersionInfo.GetVersionInfo(filename);
				version = string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"{0}.{1}.{2}.{3}", info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
			}
			catch
			{
				version = "";
			}
			return version;
		}

		/// <summary>
		/// Builds "Assembly=name&amp;AssemblyVersion=x&amp;Version=y" for the object's assembly, or
		/// this assembly when obj is null. Values are not URL-encoded.
		/// </summary>
		internal static string BuildAssemblyQueryString (object obj)
		{
            Assembly assy;
            if (obj == null)
                assy = Assembly.GetExecutingAssembly();
            else
                assy = obj.GetType().Assembly;
            StringBuilder sb = new StringBuilder();
            string name = assy.FullName, str;
            // The simple name is the part of FullName before the first comma.
            str = ExtractSection (name, null, ',');
            sb.Append ("Assembly=");
            sb.Append (str);
            sb.Append ("&AssemblyVersion=");
            sb.Append (ExtractSection (name, "Version=", ','));
            sb.Append ("&Version=");
            sb.Append (GetAssemblyFileVersion(str));
            return sb.ToString ();
		}

		static internal void NavigateToUrl (string sender)
		{
			WebBrowser IE = new WebBrowser();
			// Passing true asks the browser to open the address in a new window.
			IE.Navigate (sender, true);
		}

        /// <summary>
        /// Re-registers the property under its own name with Passthrough visibility.
        /// </summary>
        public static void RegisterProperty(string propertyName, object target, IDictionary props)
        {
            RegisterPropertyWithOptions(propertyName, target, props, null, Visibility.Passthrough);
        }

        public static void RegisterPropertyWithOptions(
            string propertyName,
            object target,
            IDictionary props,
            string target_name,
            Visibility visib
        )
        {
            RegisterPropertyWithAttributes(propertyName, target, props, target_name, visib, null);
        }

        /// <summary>
        /// Adds/replaces a property to/in the properties collection and 
        /// optionally assigns a new name to the property.
        /// </summary>
        /// <p>
        /// <b>Notes:</b>
        /// <ul>
        /// <li> If target_name is not set, then the new name is taken
        /// from propertyName.</li>
        /// <li> If there is an existing property with the same name 
        /// (after the name change), then the properties collection 
        /// is updated, else a new element is added.</li>
        /// <li> If the name changes and the visibility includes Passthrough, 
        /// the entry under the original name is removed from the 
        /// properties collection.</li>
        /// </ul>
        /// </p>
        /// <param name="propertyName">
        /// The name of the property which need to be added/replaced
        /// in the properties collection (props).
        /// </param>
        /// <param name="target">
        /// A reference to an object which contains the property given by 
        /// target_name. Typically, this is the designed object, like 
        /// the chart.
        /// </param>
        /// <param name="props">
        /// The properties collection where the new property should be 
        /// added/replaced.
        /// </param>
        /// <param name="target_name">
        /// This is the name the property given by property_name will 
        /// get when inserted in the collection. If it is not defined 
        /// (null) then the name of the property will not be changed.
        /// </param>
		/// <param name="visib">
		/// Specifies what is made with the property in the design: 
		/// where its attributes are taken from, whether it is made 
		/// browsable and whether the original entry is removed.
		/// </param>
		/// <param name="attrs">
		/// Additional attributes for the added property, used when the 
		/// attributes are taken from the existing entry. With Browsable 
		/// set, the first Browsable attribute is made true.
		/// </param>
		public static void RegisterPropertyWithAttributes (
			string propertyName, 
			object target, 
			IDictionary props, 
			string target_name,
			Visibility visib,
			Attribute[] attrs)
		{
			Type type;
			PropertyInfo pi;
			PropertyDescriptor pd;
			Attribute[] attribs;
			int c, an = default(int);
			BrowsableAttribute browsable;
            object[] cattrs;
            pd = (PropertyDescriptor)props[propertyName];
			type = target.GetType ();
			if (target_name == null)
				target_name = propertyName;
			// pi is null if target has no public property with this name, and the code below then
			// throws.
			pi = type.GetProperty (target_name);
			// Without NoEffect, attributes come from the target property's own declaration and
			// attrs is ignored; with it, they come from the existing entry in props plus attrs, so
			// that entry must exist.
			if ((visib & Visibility.NoEffect) == 0)
			{
				cattrs = (object[]) pi.GetCustomAttributes (false);
				attribs = new Attribute[cattrs.Length];
				cattrs.CopyTo (attribs, 0);
			}
			else
			{
	            if (attrs != null)
	                an = attrs.Length;
				System.ComponentModel.AttributeCollection attr_col = pd.Attributes;
				c = attr_col.Count;
				attribs = new Attribute[c + an];
				attr_col.CopyTo (attribs, 0);
				if (an != 0)
					attrs.CopyTo (attribs, c);
			}
			if ((visib & Visibility.Browsable) != 0)
			{
				// Only the first Browsable attribute is replaced; if none exists, none is added.
				for (c = 0; c < attribs.Length; c ++)
				{
					browsable = attribs[c] as BrowsableAttribute;
					if (browsable != null)
					{
						attribs[c] = new BrowsableAttribute (true);
						break;
					}
				}
			}
			pd = TypeDescriptor.CreateProperty (target.GetType(), target_name, pi.PropertyType, attribs);
			// With Passthrough and a changed name the old entry is dropped, so the property
			// appears only under the new name.
			if (target_name != propertyName && (visib & Visibility.Passthrough) != 0)
				props.Remove(propertyName);
			props[target_name] = pd;
        }

		/// <summary>
		/// Reads a property through its getter, non-public getters included. Returns null when the
		/// property or getter is missing or the getter throws.
		/// </summary>
		public static object GetPropertyValue (object obj, string name)
		{
			try
			{
				PropertyInfo pi = obj.GetType().GetProperty (name);
                MethodInfo m = pi.GetGetMethod(true);
                return m.Invoke(obj, new object [] {});
            }
			catch
			{}
			return null;
		}

		/// <summary>
		/// Finds the named interface on the object's type, ignoring case, and calls the method
		/// through it. Returns null when the interface or method is missing or the call throws, so
		/// null results and failures look alike.
		/// </summary>
		public static object InvokeInterfaceMethod (object o, string typeName, string method, object[] parms)
		{
			object result = null;
			try
			{
				Type t = o.GetType ();
				Type i = t.GetInterface (typeName, true);
				if (i == null)
					return null;

				MethodInfo m = i.GetMethod (method);
				if (m != null)
					result = m.Invoke (o, parms);
			}
			catch
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Calls a public method found by name. Ambiguous overloads throw inside and yield null.
		/// </summary>
		public static object InvokeObjectMethod (object o, string method, object[] parms)
		{
			object result = null;
			try
			{
				Type t = o.GetType();
				MethodInfo m;
				m = t.GetMethod (method);
				if (m != null)
					result = m.Invoke (o, parms);
			}
			catch
			{
				result = null;
			}
			return result;
		}
		/// <summary>
		/// Resources are read from the manifest under the "Res." prefix relative to the namespace
		/// of the type from GetResourcesFolder.
		/// </summary>
		public static Bitmap LoadBitmapResource (string name)
		{
			Type t;
			string n;
			GetResourcesFolder(out t, out n);
			return new Bitmap (t, n + name);
		}

		public static Icon LoadIconResource (string name)
		{
			Type t;
			string n;
			GetResourcesFolder(out t, out n);
			return new Icon (t, n + name);
		}

		static void GetResourcesFolder (out Type resFolderType, out string nameSpace)
		{
			resFolderType = typeof (DravoTec.Designer.ManagedTools);
			nameSpace = "Res.";
		}
	}
}
