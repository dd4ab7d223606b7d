/*
 * Runs a separately loaded wizard for a design-time component and writes its result back to that
 * component through the IDesignHost context. ShowWizard brackets AttachExecute with a
 * component-change notification and turns exceptions into an error display. AttachExecute creates
 * the WizardHost on first use and passes it the platform, component, designer, rectangle, start
 * node, serialized preview and data source. It then shows the dialog modally and applies the
 * returned stream and data source. StartTimer must run before any wizard is shown, because
 * AttachExecute and the tick handler use the timer it creates.
 */
namespace DravoTec.Designer 
{
	using System;
	using System.ComponentModel.Design.Serialization;
	using System.Data;
	using System.Data.SqlClient;
	using System.Drawing;
	using System.Reflection;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing.Design;
	using System.IO;

	using System.Windows.Forms;
	using DravoTec;

	class DesignerWizard
	{
		/// <summary>
		/// Every later operation reads the component, host, ID, window rectangle and services
		/// through this context.
		/// </summary>
		public DesignerWizard(IDesignHost context)
		{
			_controlManagerContext = context;
		}

		IComponent ChartDesignerControl // property
		{
			get
			{
				return _controlManagerContext.Component;
			}
		}
#region boot-strapping

		/// <summary>
		/// The timer is created but not enabled; AttachExecute starts it after each wizard run, and
		/// its tick disposes the WizardHost so the next run builds a new one.
		/// </summary>
		internal void StartTimer()
		{
			_managingTimer = new Timer();
			_managingTimer.Interval = 20000;//20 sec
			_managingTimer.Tick += new EventHandler(HandleOnShutdown);
		}

		/// <summary>
		/// Runs only when _ensureWizardFactory creates a new WizardHost, so the config file is read
		/// again after each timer disposal.
		/// </summary>
		void OnManagingBegin(ISFXDesignerHostService designerHost)
		{
			// For a BaseName of "DravoTec" this loads "DravoTec.Wizard.Config.xml" from the host's
			// base path.
			_wizardFactory.LoadConfigFile(_controlManagerContext.ID + ".Wizard.Config.xml", designerHost.BasePath);
		}

		/// <summary>
		/// An empty rectangle makes CreateParentWnd compute the wizard bounds with CreateUiBounds;
		/// the final-state metadata is discarded.
		/// </summary>
		internal bool TryShow(string startNodeName)
		{
			object designerMetadata;
			return ShowWizard(startNodeName, Rectangle.Empty, false, out designerMetadata);
		}

		internal bool TryShowAt(string startNodeName, Rectangle pt)
		{
			object designerMetadata;
			return ShowWizard(startNodeName, pt, false, out designerMetadata);
		}

		internal bool ShowWizard(string startNodeName, Rectangle pt, bool reloadIntans, out object designerMetadata)
		{
			designerMetadata = null;
			// A null or empty start node returns false without touching the context or the wizard.
			if(String.IsNullOrEmpty(startNodeName))
				return false;
			try 
			{
				IComponentChangeService changeService;
				// Because of the short-circuit, the wizard is not shown when OnComponentChanging
				// fails, and OnComponentChanged is raised only when AttachExecute reports a
				// change.
				if(_controlManagerContext.OnComponentChanging(null, out changeService) && AttachExecute(startNodeName, pt, reloadIntans, out designerMetadata))
				{
					changeService.OnComponentChanged(ChartDesignerControl, null, null, null);
					_controlManagerContext.RefreshExtensions();
					_controlManagerContext.RefreshActionList();
					return true;
				}
			}
			catch(Exception error) 
			{
				// The factory can still be null if the exception came before _ensureWizardFactory
				// ran.
				if(_wizardFactory != null)
					_wizardFactory.CloseComponentPreview();
				_controlManagerContext.ShowError(error);
			}
			return false;
		}

		/// <summary>
		/// AttachExecute
		/// </summary>
		/// <param name="pt">Rectangle where wizard will be opened</param>
		/// <returns>true if content was changed, false if canceled</returns>
		bool AttachExecute(string startNodeName, Rectangle pt, bool reloadIntans, out object designerMetadata)
		{
			designerMetadata = null;
			IComponent designTimeComponent = _controlManagerContext.Host;
			if(designTimeComponent == null)
				return false;
			// Uses the same lock as _ensureWizardFactory and _resetDllReloadDelay, and stops the
			// timer so no tick disposes the WizardHost while the dialog is open.
			lock(ownerUtility)
			{
				// Clearing the cached owner makes FindOwnerRoot capture the window that is active
				// at the start of this run.
				fakeOwner = null;
				_managingTimer.Stop();
				Type type = designTimeComponent.GetType();
				// For a component whose type is DravoTec.WinForms.Chart and an ID of "DravoTec",
				// platform is "WinForms"; any other value takes the non-WinForms path in
				// CreateUiBounds.
				string platform = ResolveDesignerName(_controlManagerContext.ID, type);
				bool isFxForm = platform == "WinForms";
				// The factory must exist before the setters below, since each of them forwards to
				// it.
				_ensureWizardFactory();
				_wizardFactory.SetComponentPlatform(platform);
				_wizardFactory.SetDesignTimeComponent(_controlManagerContext.Component);
				_wizardFactory.SetComponentDesigner(_controlManagerContext.ParentDesigner);
				_wizardFactory.SetComponentRectangle(_controlManagerContext.Window);
				_wizardFactory.SetStartNodeName(startNodeName);
				// Owner is null when no active window is found; that null is then passed to
				// ShowDialog.
				IWin32Window owner = CreateParentWnd(pt, isFxForm);
				_preInitWizard(designTimeComponent, type);
				_resolveDataSource(isFxForm);
				DialogResult result = _wizardFactory.ShowDialog(owner);
				// A null or empty stream means nothing is written back, but the timer restart and
				// RaiseComponentChanged still run.
				MemoryStream buffer = _wizardFactory.UnLoadPreview(result);
				if(buffer != null && buffer.Length > 0)
				{
					// designerMetadata is filled only when reloadIntans is set and the wizard
					// returned data.
					if(reloadIntans)
						designerMetadata = _wizardFactory.GetFinalState();
					//from memory stream
					buffer.Seek(0, SeekOrigin.Begin);
					_controlManagerContext.SerializeObject(designTimeComponent, type, buffer);
					_controlManagerContext.SetRandomDataFile(designTimeComponent, _wizardFactory.GetInitDataString());
					// A DataTable built by the host replaces the wizard's data source; the empty
					// host returns null, so the wizard's value is kept.
					object serialization = _wizardFactory.GetDataSource();
					ISFXDesignerHostService host = _controlManagerContext.ELDEVEXDesignerHost;
					if(host != null)
					{
						DataTable dataTable = host.BuildDesignHostDataTable(null);
						if(dataTable != null)
							serialization = dataTable;
					}
					_controlManagerContext.SetDataSource(designTimeComponent, isFxForm, platform, serialization, _wizardFactory.GetUsingCrossTab());
				}
				_managingTimer.Start();
				// Returns false when the wizard exposes no RaiseComponentChanged method.
				return _wizardFactory.RaiseComponentChanged(result);
			}
		}

		internal void ReloadPage()
		{
			if(_wizardFactory != null)
				_wizardFactory.ReloadCurrentPage();
		}

		/// <summary>
		/// Only recomputes the wizard location and rectangle; no dialog is shown.
		/// </summary>
		internal void ShowDefault()
		{
			if(_wizardFactory != null)
				CreateParentWnd(Rectangle.Empty, false);
		}

		void _preInitWizard(System.ComponentModel.IComponent designTimeComponent, Type type)
		{
			// The preview receives the component's current serialized state and data string, with
			// WizardHandler as its init callback; the stream is closed once LoadPreview returns.
			string serializationData = _controlManagerContext.GetRandomDataFile(designTimeComponent, type);
			MemoryStream memory = _controlManagerContext.SerializeObject(designTimeComponent, type);
			_wizardFactory.LoadPreview(memory, serializationData, new EventHandler(_controlManagerContext.WizardHandler));
			memory.Close();
		}

		void _resolveDataSource(bool isFxForm)
		{
			// The wizard's current cross-tab flag is the starting value; the context may change it
			// through ref, and the result is stored before the data source.
			bool oldNum = _wizardFactory.GetUsingCrossTab();
			object serialization = _controlManagerContext.GetDataSource(isFxForm, ref oldNum);
			_wizardFactory.SetUsingCrossTab(oldNum);
			_wizardFactory.SetDataSource(serialization);
		}

		/// <summary>
		/// Walks from the type up through its base types and returns the first segment after the
		/// prefix. For example, "DravoTec" with DravoTec.WinForms.Chart gives "WinForms".
		/// </summary>
		internal static string ResolveDesignerName(string basicComponentName, Type type)
		{
			// If a type's FullName has no usable segment after the prefix, its base type is tried
			// next; null is returned once the chain ends.
			while(type != null)
			{
				string str = StripPrefix(basicComponentName, type.FullName);
				if(str != null)
					return str;
				type = type.BaseType;
			}
			return null;
		}

		internal static string StripPrefix(string basic, string complete)
		{
			if(!complete.StartsWith(basic))
				return null;
			// The +1 skips the dot after the prefix. If there is no later dot the result is null,
			// so "DravoTec.Chart" gives null.
			int start = basic.Length + 1;
			int end = complete.IndexOf('.', start);
			if(end < 0)
				return null;
			// For "DravoTec.WinForms.Chart", start is 9 and end is 17, giving Substring(9, 8) =
			// "WinForms".
			return complete.Substring(start, end - start);
		}

#endregion

#region wizard ui
		/// <summary>
		/// For WinForms, the bounds are the host control's size at its screen position, found
		/// through its parent. Otherwise a non-empty context window is used as is; failing that,
		/// the web control's Width and Height are used.
		/// </summary>
		Rectangle CreateUiBounds(bool isFxForm, Point location)
		{
			Size size;
			Point point;
			if(isFxForm)
			{
				Control owner = _controlManagerContext.Host as Control;
				size = owner.Size;
				point = owner.Parent.PointToScreen(owner.Location);
			}
			else
			{
				System.Web.UI.WebControls.WebControl webControl = _controlManagerContext.Host as System.Web.UI.WebControls.WebControl;
				Rectangle componentRectangle = _controlManagerContext.Window;
				if(!componentRectangle.IsEmpty)
				{
					size = componentRectangle.Size;
					point = componentRectangle.Location;
				}
				else if(IsInDesignMode)
				{
					size = new Size((int)webControl.Width.Value, (int)webControl.Height.Value);
					// With location (500,100) and width 300, this gives (185,100); the branch
					// below gives (204,109).
					point = new Point(location.X - size.Width - 15, location.Y);
				}
				else
				{
					size = new Size((int)webControl.Width.Value, (int)webControl.Height.Value);
					point = new Point(location.X - size.Width + 4, location.Y + 9);
				}
			}
			return new Rectangle(point, size);
		}

		IWin32Window CreateParentWnd(Rectangle pt, bool isFxForm)
		{
			Point point;
			// When no owner window is found, neither the location nor the rectangle is set and
			// null is returned.
			IWin32Window res = FindOwnerRoot(out point);
			if(res == null)
				return null;
			ISFXDesignerHostService host = _controlManagerContext.ELDEVEXDesignerHost;
			if(host != null)//for unknown reason the extender control wants this point
				point = host.ModifyWizardLocation(point);
			_wizardFactory.SetLocation(point);
			// A caller-supplied rectangle takes precedence over the computed bounds.
			if(pt.IsEmpty)
				_wizardFactory.SetComponentRectangle(CreateUiBounds(isFxForm, point));
			else
				_wizardFactory.SetComponentRectangle(pt);
			return res;
		}

#endregion

		void _ensureWizardFactory()
		{
			lock(ownerUtility)
			{
				if(_wizardFactory == null)
				{
					ISFXDesignerHostService host = _controlManagerContext.ELDEVEXDesignerHost;
					_wizardFactory = new WizardHost(host, _controlManagerContext.ID);
					OnManagingBegin(host);
				}
				// Extensions are pushed on every call, so a reused WizardHost still gets the
				// current list.
				_wizardFactory.SetExtensions(_controlManagerContext.ExtensionsInfo);
			}
		}

		internal void Noop()
		{
		}

		/// <summary>
		/// Returns early when there is nothing to dispose; otherwise the next AttachExecute
		/// recreates the host and reloads its config.
		/// </summary>
		void _resetDllReloadDelay()
		{
			lock(ownerUtility)
			{
				if(_wizardFactory == null)
					return;
				_wizardFactory.Dispose();
				_wizardFactory = null;
				_managingTimer.Stop();
			}
		}

		void HandleOnShutdown(object sender, EventArgs e)
		{
			_resetDllReloadDelay();
		}

		/// <summary>
		/// The value is computed once and cached in static fields shared by all instances.
		/// isOnceInit is set before the checks, so an early false from any missing link stays
		/// cached too.
		/// </summary>
		bool IsInDesignMode
		{
			get
			{
				if(isOnceInit)
					return knownInDesignMode;
				isOnceInit = true;
				knownInDesignMode = false;

				IComponent component = _controlManagerContext.ParentDesigner.Component;
				if(component == null)
					return false;
				ISite designTimeComponentSite = component.Site;
				if(designTimeComponentSite == null)
					return false;
				IDesignerHost host = (IDesignerHost)designTimeComponentSite.GetService(typeof(IDesignerHost));
				if(host == null)
					return false;
				IComponent rootComponent = host.RootComponent;
				if(rootComponent == null)
					return false;
				ISite siteRoot = rootComponent.Site;
				if(siteRoot == null)
					return false;
				IDictionaryService service = (IDictionaryService)siteRoot.GetService(typeof(IDictionaryService));
				if(service == null)
					return false;
				// Only a bool stored under this key counts; any other value yields false.
				object value = service.GetValue("ExtenderControlFeaturesPresent");
				if(!(value is bool))
					return false;
				knownInDesignMode = (bool)value;
				return knownInDesignMode;
			}
		}

		/// <summary>
		/// Gets the owner root.
		/// </summary>
		/// <param name="point">The point.</param>
		/// <returns></returns>
		IWin32Window FindOwnerRoot(out Point point)
		{
			NativeRect zRect = default(NativeRect);
			IntPtr handleOwner;
			// The first call in a run stores the active window; later calls reuse it, and a zero
			// handle is cached too, so those calls also return null.
			if(fakeOwner == null)
			{
				handleOwner = DateConverter.GetActiveWindow();
				fakeOwner = new WindowHandle(handleOwner);
			}
			else
				handleOwner = fakeOwner.Handle;
			if(handleOwner == IntPtr.Zero)
			{
				point = Point.Empty;
				return null;
			}
			DateConverter.GetWindowRect(handleOwner, ref zRect);
			point = new Point(zRect.a, zRect.b);
			return fakeOwner;
		}

		/// <summary>
		/// Wraps a raw window handle as an IWin32Window so it can be passed as the dialog owner.
		/// </summary>
		class WindowHandle: IWin32Window 	
		{
			IntPtr handleImpl;
			public WindowHandle(IntPtr handle)
			{
				handleImpl = handle;
			}
			IntPtr IWin32Window.Handle
			{
				get 
				{
					return handleImpl;
				}
			}
		}
		/// <summary>
		/// Wraps the wizard instance and reaches its members only by name through reflection. When
		/// the instance is null or a member is absent, getters return null or false and setters and
		/// void calls do nothing. In that case ShowDialog returns Abort and RaiseComponentChanged
		/// returns false.
		/// </summary>
		class WizardHost: IDisposable
		{
			readonly object factoryInstance; 
			public WizardHost(object designerHost, string baseName)
			{
				// An empty base name falls back to "DravoTec", giving the assembly "DravoTec.Wizard"
				// and the type "DravoTec.Wizard.Wizard".
				if(String.IsNullOrEmpty(baseName))
					baseName = "DravoTec";
				const string wizard = "Wizard";
				string assemblyName = String.Format("{0}.{1}", baseName, wizard);
				string typeName = String.Format("{0}.{1}.{2}", baseName, wizard, wizard);
				try
				{
					// The first attempt loads the assembly by name with the executing assembly's
					// version; on failure it is loaded from the path that ProductInfo resolves.
					AssemblyName assemName = new AssemblyName(assemblyName);
					assemName.Version = Assembly.GetExecutingAssembly().GetName().Version;
					Assembly assemblyWizard = Assembly.Load(assemName);
					factoryInstance = assemblyWizard.CreateInstance(typeName);
				}
				catch
				{
					try
					{
						Assembly assemblyWizard = Assembly.LoadFrom(ProductInfo.ResolvePath(assemblyName + ".dll"));
						factoryInstance = assemblyWizard.CreateInstance(typeName);
						// Throwing sends a null instance from the path load into the catch below,
						// which shows the load message.
						if(factoryInstance == null)
							throw new Exception();
					}
					catch
					{
						factoryInstance = null;
						MessageBox.Show(String.Format("Can not load {0} {1} assembly.", baseName, wizard));
					}
				}
				if(factoryInstance != null)
					SetPrefix(baseName);
				// The empty placeholder host is never passed to the wizard, so the wizard's own
				// property keeps its value.
				if(!(designerHost is ELDEVEXDesignerHostEmpty))
				{
					_CallSetProperty("ELDEVEXDesignerHost", designerHost);
				}
			}

			public object GetInstance()
			{
				return factoryInstance;
			}

#region remote call wizard
			public void Dispose()
			{
				IDisposable disposable = factoryInstance as IDisposable;
				if(disposable != null)
					disposable.Dispose();
			}

			public object GetComponentDesigner()
			{
				return _CallGetProperty("ComponentDesigner");
			}

			public void SetComponentDesigner(object value)
			{
				_CallSetProperty("ComponentDesigner", value);
			}

			public object GetFinalState()
			{
				return _CallGetProperty("FinalState");
			}

			public bool GetShowNumbers()
			{
				// A missing instance or property gives null, which these bool getters report as
				// false.
				object res = _CallGetProperty("ShowNumbers");
				if(res == null)
					return false;
				return (bool)res;
			}

			public void SetShowNumbers(bool value)
			{
				_CallSetProperty("ShowNumbers", value);
			}

			public string GetInitDataString()
			{
				object res = _CallGetProperty("InitDataString");
				return (string)res;
			}

			public void SetInitDataString(string value)
			{
				_CallSetProperty("InitDataString", value);
			}

			public bool GetMinimizeBox()
			{
				object res = _CallGetProperty("MinimizeBox");
				if(res == null)
					return false;
				return (bool)res;
			}

			public void SetMinimizeBox(bool value)
			{
				_CallSetProperty("MinimizeBox", value);
			}

			public bool GetUsingCrossTab()
			{
				object res = _CallGetProperty("UsingCrossTab");
				if(res == null)
					return false;
				return (bool)res;
			}

			public void SetUsingCrossTab(bool value)
			{
				_CallSetProperty("UsingCrossTab", value);
			}

			public object GetDataSource()
			{
				return _CallGetProperty("DataSource");
			}

			public void SetDataSource(object value)
			{
				_CallSetProperty("DataSource", value);
			}

			public IComponent GetDesignTimeComponent()
			{
				return (IComponent)_CallGetProperty("DesignTimeComponent");
			}

			public void SetDesignTimeComponent(IComponent value)
			{
				_CallSetProperty("DesignTimeComponent", value);
			}

			public string GetComponentPlatform()
			{
				return (string)_CallGetProperty("ComponentPlatform");
			}

			public void SetComponentPlatform(string value)
			{
				_CallSetProperty("ComponentPlatform", value);
			}

			public void SetComponentRectangle(Rectangle value)
			{
				_CallSetProperty("ComponentRectangle", value);
			}

			public void SetLocation(Point value)
			{
				_CallSetProperty("Location", value);
			}

			public string GetStartNodeName()
			{
				return (string)_CallGetProperty("StartNodeName");
			}

			public void SetStartNodeName(string value)
			{
				_CallSetProperty("StartNodeName", value);
			}

			public void InitializeForm(Form root)
			{
				MethodInfo method = _GetMethodInfo("Initialize", new Type[1]{typeof(Form)});
				if(method == null)
					return;
				object[] args = new object[1] {root};
				method.Invoke(factoryInstance, args);
			}

			public bool RaiseComponentChanged(DialogResult ret)
			{
				MethodInfo method = _GetMethodInfo("RaiseComponentChanged", new Type[1]{typeof(DialogResult)});
				if(method == null)
					return false;
				object[] args = new object[1]{ret};
				return (bool)method.Invoke(factoryInstance, args);
			}

			public void SetPrefix(string basicComponentName)
			{
				MethodInfo method = _GetMethodInfo("SetPrefix", new Type[1]{typeof(string)});
				if(method == null)
					return;
				object[] args = new object[1]{basicComponentName};
				method.Invoke(factoryInstance, args);
			}

			public void SetExtensions(string[] extensions)
			{
				MethodInfo method = _GetMethodInfo("SetExtensions", new Type[1]{typeof(string[])});
				if(method == null)
					return;
				object[] args = new object[1]{extensions};
				method.Invoke(factoryInstance, args);
			}

			public void LoadConfigFile(string configFileName, string fullPath)
			{
				MethodInfo method = _GetMethodInfo("LoadConfigFile", new Type[2]{typeof(string), typeof(string)});
				if(method == null)
					return;
				object[] args = new object[2]{configFileName, fullPath};
				method.Invoke(factoryInstance, args);
			}

			public void LoadPreview(System.IO.MemoryStream serialized, string watermarkRoot, EventHandler onPreviewInit)
			{
				MethodInfo method = _GetMethodInfo("LoadPreview", new Type[3]{typeof(MemoryStream), typeof(string), typeof(EventHandler)});
				if(method == null)
					return;
				object[] args = new object[3]{serialized, watermarkRoot, onPreviewInit};
				method.Invoke(factoryInstance, args);
			}

			public DialogResult ShowDialog(IWin32Window root)
			{
				MethodInfo method = _GetMethodInfo("ShowDialog", new Type[1]{typeof(IWin32Window)});
				if(method == null)
					return DialogResult.Abort;
				return (DialogResult)method.Invoke(factoryInstance, new Object[1] {root});
			}

			public System.IO.MemoryStream UnLoadPreview(DialogResult ret)
			{
				MethodInfo method = _GetMethodInfo("UnLoadPreview", new Type[1]{typeof(DialogResult)});
				if(method == null)
					return null;
				object[] args = new object[1]{ret};
				return (MemoryStream)method.Invoke(factoryInstance, args);
			}

			public void ReloadCurrentPage()
			{
				MethodInfo method = _GetMethodInfo("ReloadCurrentPage", Type.EmptyTypes);
				if(method == null)
					return;
				method.Invoke(factoryInstance, null);
			}

			/// <summary>
			/// Matches a public method by its exact parameter types.
			/// </summary>
			MethodInfo _GetMethodInfo(string method, Type[] args)
			{
				if(factoryInstance == null)
					return null;
				return factoryInstance.GetType().GetMethod(method, args);
			}

			object _CallGetProperty(string key)
			{
				if(factoryInstance == null)
					return null;
				PropertyInfo prop = factoryInstance.GetType().GetProperty(key);
				if(prop == null)
					return null;
				return prop.GetValue(factoryInstance, null);
			}

			void _CallSetProperty(string key, object value)
			{
				if(factoryInstance == null)
					return;
				PropertyInfo prop = factoryInstance.GetType().GetProperty(key);
				if(prop == null)
					return;
				prop.SetValue(factoryInstance, value, null);
			}

			/// <summary>
			/// CloseComponentPreview
			/// </summary>
			public void CloseComponentPreview()
			{
				MethodInfo method = _GetMethodInfo("CloseComponentPreview", Type.EmptyTypes);
				if(method == null)
					return;
				method.Invoke(factoryInstance, null);
			}
#endregion
		}

		WizardHost _wizardFactory;
		Timer _managingTimer;
		/// <summary>
		/// Lock object shared by AttachExecute, _ensureWizardFactory and _resetDllReloadDelay.
		/// </summary>
		object ownerUtility = new object();
		IDesignHost _controlManagerContext;
		/// <summary>
		/// Owner window of the wizard.
		/// </summary>
		IWin32Window fakeOwner;
		static bool knownInDesignMode, isOnceInit;
	}
}
