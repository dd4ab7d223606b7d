namespace DravoTec.Designer
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Data;
	using System.Drawing;
	using System.Drawing.Design;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	[Flags]
	public enum DesignerHostStyles
	{
		None = 0,
		ResetCrosstab = 1
	}

	/// <summary>
	/// How a registered property shows: Passthrough hands it on to the target under its own name,
	/// NoEffect leaves the property unchanged, Browsable shows it in the property grid.
	/// </summary>
	[Flags]
	public enum Visibility
	{
		None = 0,
		Passthrough = 1,
		NoEffect = 2,
		Browsable = 4
	}

	/// <summary>
	/// What the design host (the IDE or another designer) offers the chart's designer.
	/// </summary>
	public interface ISFXDesignerHostService
	{
		string BasePath { get; }
		string AssemblyFolder { get; }
		string ProjectPath { get; }
		DataTable BuildDesignHostDataTable(object builder);
		TypeConverter GetDataSourceTypeConverter(out bool supportsDesignTimeData, out bool requiresDesignTimeData);
		LicenseInfo ReadLicense();
		DesignerHostStyles Style { get; }
		Point ModifyWizardLocation(Point point);
		void OnCreatedPreviewControl(Control preview);
	}

	/// <summary>
	/// The chart designer as its wizard sees it.
	/// </summary>
	public interface IDesignHost
	{
		Form ExternalForm { get; }
		string ID { get; }
		string[] ExtensionsInfo { get; }
		void RefreshExtensions();
		void RefreshActionList();
		object GetDataSource(bool isWinForms, ref bool token);
		void SetDataSource(IComponent component, bool isWinForms, string restrictions, object value, bool refreshExtensions);
		void SetRandomDataFile(IComponent component, string fileName);
		string GetRandomDataFile(IComponent component, Type type);
		void WizardHandler(object component, EventArgs args);
		MemoryStream SerializeObject(IComponent component, Type type);
		void SerializeObject(IComponent component, Type type, MemoryStream stream);
		ISFXDesignerHostService ELDEVEXDesignerHost { get; }
		ComponentDesigner ParentDesigner { get; }
		IComponent Host { get; }
		IComponent Component { get; }
		Rectangle Window { get; }
		bool OnComponentChanging(PropertyDescriptor propertyDescriptor, out IComponentChangeService service);
		void ShowError(Exception e);
	}

	/// <summary>
	/// A designer the chart's component designer hands its verbs and smart tags to.
	/// </summary>
	public interface IExternalDesigner
	{
		DesignerVerbCollection Verbs { get; }
		IComponent Component { get; set; }
		ComponentDesigner Designer { get; set; }
		DesignerActionListCollection GetActionLists(IList components);
		void RefreshActionList();
	}

	/// <summary>
	/// A drop-down value editor the chart's type editors hand their work to.
	/// </summary>
	public interface IExternalEditor
	{
		bool Init(ITypeDescriptorContext context, IWindowsFormsEditorService editorService, object value);
		object GetCurrentValue(ITypeDescriptorContext context, IServiceProvider provider, object value);
	}

	/// <summary>
	/// A Win32 RECT: a left, b top, c right, d bottom.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct NativeRect
	{
		public int a, b, c, d;
	}

	/// <summary>
	/// Win32 NCCALCSIZE_PARAMS, as WM_NCCALCSIZE hands it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct NcCalcSizeData
	{
		public Rect Rect0, Rect1, Rect2;
		public IntPtr WindowPos;

		[StructLayout(LayoutKind.Sequential)]
		public struct Rect
		{
			public int Left, Top, Right, Bottom;
		}
	}

	internal static class NativeMethods
	{
		[DllImport("user32.dll")]
		internal static extern bool IsIconic(IntPtr window);

		[DllImport("user32.dll")]
		internal static extern bool OpenIcon(IntPtr window);

		[DllImport("user32.dll")]
		internal static extern bool SetForegroundWindow(IntPtr window);
	}

	/// <summary>
	/// Finds types in the design host's assemblies, blends colours, and gets a window's DC.
	/// </summary>
	internal static class AssemblyLoader
	{
		/// <summary>
		/// Through the type service when there is one, else from the named assembly, else from the
		/// given assembly.
		/// </summary>
		internal static Type LoadType(string typeName, string assemblyName, ITypeResolutionService typeService, Assembly fallback)
		{
			Type type = typeService != null ? typeService.GetType(typeName, false) : null;
			if (type == null)
				type = Type.GetType(typeName + ", " + assemblyName, false);
			if (type == null && fallback != null)
				type = fallback.GetType(typeName, false);
			if (type == null)
				throw new TypeLoadException("Cannot load " + typeName + " from " + assemblyName);
			return type;
		}

		/// <summary>
		/// The type as the design host loaded it, so that its instances match the host's types.
		/// </summary>
		internal static Type GetExternalType(string typeName, string assemblyName, ITypeResolutionService typeService, Assembly fallback)
		{
			Type type = typeService != null ? typeService.GetType(typeName + ", " + assemblyName, false) : null;
			return type ?? LoadType(typeName, assemblyName, typeService, fallback);
		}

		/// <summary>
		/// The colour faded toward white; amount 0 keeps it, 255 gives white.
		/// </summary>
		internal static Color Hide(Color color, int amount)
		{
			return Color.FromArgb(color.A, color.R + (255 - color.R) * amount / 255, color.G + (255 - color.G) * amount / 255, color.B + (255 - color.B) * amount / 255);
		}

		[DllImport("user32.dll")]
		internal static extern IntPtr GetWindowDC(IntPtr window);

		[DllImport("user32.dll")]
		internal static extern int ReleaseDC(IntPtr window, IntPtr dc);
	}

	/// <summary>
	/// Anchors the designer's embedded images (Res.charticon.ico, Res.new.gif).
	/// </summary>
	internal sealed class ManagedTools
	{
	}

	/// <summary>
	/// Shows the product, the chart's assembly version and the licensee.
	/// </summary>
	internal sealed class AboutForm : Form
	{
		readonly Label text = new Label();
		readonly ISFXDesignerHostService host;

		public AboutForm(ISFXDesignerHostService host)
		{
			this.host = host;
			LayOut(this, "About " + ChartDesigner.ProductName, new Size(320, 120), text);
		}

		/// <summary>Makes the form a fixed dialog holding the text above an OK button.</summary>
		internal static void LayOut(Form form, string title, Size size, Label text)
		{
			form.Text = title;
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MaximizeBox = form.MinimizeBox = false;
			form.ClientSize = size;
			text.Dock = DockStyle.Fill;
			text.Padding = new Padding(12);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Dock = DockStyle.Bottom;
			form.Controls.Add(text);
			form.Controls.Add(ok);
			form.AcceptButton = ok;
		}

		public void SetChart(IComponent chart)
		{
			LicenseInfo license = host != null ? host.ReadLicense() : null;
			text.Text = string.Format("{0} {1}\r\nLicensed to: {2} {3}", ChartDesigner.ProductName,
				chart != null ? chart.GetType().Assembly.GetName().Version.ToString() : "",
				license != null ? license.UserName : null, license != null ? license.Company : null);
		}
	}

	/// <summary>
	/// Tells that some added extensions are not referenced by the project, or are referenced in
	/// another version.
	/// </summary>
	internal sealed class WarnAboutReferenceProblem : Form
	{
		public WarnAboutReferenceProblem()
		{
			Label text = new Label();
			text.Text = "Some of the extensions added are not referenced by the project, or are referenced in another version. Add references to their assemblies before building.";
			AboutForm.LayOut(this, ChartDesigner.ProductName, new Size(360, 110), text);
		}
	}
}
