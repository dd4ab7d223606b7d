/*
 * Gives a chart component design-time support inside Visual Studio-style hosts. It does this in
 * two ways: by implementing IDesignHost, so an external wizard host can read and change the
 * component's data source, extensions, random-data file and persisted state, and by supplying
 * designer verbs and a smart-tag action list. Almost every access to the component goes through
 * reflection by member name, and dotted paths such as "ToolBar.Visible" are walked by
 * FixPropertyName. SetPropertyValue wraps each write in ComponentChanging/ComponentChanged so the
 * host records it. The Component setter must run before most members, because it caches the site's
 * services. The nested ChartDesignerActionList builds its items once per instance, and
 * RefreshActionList discards the cached instance so the next request rebuilds it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Web.UI.Design.WebControls;
using Microsoft.Win32;

namespace DravoTec.Designer
{

    // >>>> designer class

    public sealed partial class ChartDesigner : IExternalDesigner, IDesignHost
    {

        // >> fields

        internal const string ProductName = "DravoTec";

        /// <summary>
        /// Host service that ChartDesigner reads its style flags and base path from. The
        /// constructor sets an ELDEVEXDesignerHostEmpty instance, and the Component setter replaces
        /// it only when the site offers an ISFXDesignerHostService.
        /// </summary>
        private ISFXDesignerHostService m_ELDEVEXDesignerHost;
        /// <summary>
        /// Copied from the host's BasePath each time the host service is assigned. The Resource
        /// Center executable path is built under this folder.
        /// </summary>
        private string												m_physicalPath;
        /// <summary>
        /// Kept between clicks so a second launch can bring the running Resource Center window
        /// forward instead of starting another process.
        /// </summary>
        private Process                 m_ResourceCenterProcess;
        /// <summary>
        /// Type resolution service taken from the component's site. When it is null, SetDataSource
        /// looks provider types up in the component's own assembly instead.
        /// </summary>
        private ITypeResolutionService				m_Service;
        private IComponent						    	m_Component;
        /// <summary>
        /// Created on first access to Verbs and reused afterwards.
        /// </summary>
        private DesignerVerbCollection			m_Verbs;
        private ComponentDesigner						m_Designer;
        private DesignerActionService    		m_ActionService;
        /// <summary>
        /// Cached smart-tag list. RefreshActionList sets it to null, and GetActionLists creates a
        /// new one on demand.
        /// </summary>
        private ChartDesignerActionList			m_ActionList;

        // **** external wizard extensions *****

        private readonly DesignerWizard m_WizardHandler;

        // >> constructor

        public ChartDesigner()
        {
            // Installed before anything else because the ELDEVEXDesignerHost setter reads BasePath,
            // and later code uses m_physicalPath.
            ELDEVEXDesignerHost = new ELDEVEXDesignerHostEmpty();

            // The wizard handler receives a back-reference to this designer, and its timer is
            // started at construction.
            m_WizardHandler = new DesignerWizard(this);
            m_WizardHandler.StartTimer();
        }

        /// <summary>
        /// Internal so the nested action list shows wizards through the same handler instance as
        /// the designer.
        /// </summary>
        internal DesignerWizard WizardHandler
        {
            get { return m_WizardHandler; }
        }

        // >>>> implementation of IDesignHost

        // >> properties, methods and events

        Form IDesignHost.ExternalForm
        {
            // No external form is supplied, so callers of ExternalForm always get null.
            get { return null; }
        }

        string IDesignHost.ID
        {
            // The ID reported to the host is the ProductName constant.
            get { return ProductName; }
        }

        /// <summary>
        /// For each extension that implements an interface named IExtensionX and is also an
        /// IComponent, raises ComponentChanged on that extension's own site service. Extensions
        /// that match neither test are passed over silently.
        /// </summary>
        void IDesignHost.RefreshExtensions()
        {
            Type extensionInterface;
            IComponent extensionComponent;
            IComponentChangeService changeService;

            // The value of Extensions is cast to IEnumerable, so the component must return an
            // enumerable here.
            IEnumerable extensions = (IEnumerable)GetPropertyValue("Extensions");
            foreach (object extension in extensions)
            {

                // GetInterface matches by simple name, so an IExtensionX from any namespace
                // qualifies.
                extensionInterface = extension.GetType().GetInterface("IExtensionX");

                if (null != extensionInterface && extension is IComponent)
                {
                    extensionComponent = extension as IComponent;
                    changeService = (IComponentChangeService)extensionComponent.Site.GetService(typeof(IComponentChangeService));
                    if (null != changeService)
                    {
                        changeService.OnComponentChanged(extensionComponent, null, null, null);
                    }
                }
            }

        }

        /// <summary>
        /// Finds the interface named "&lt;component namespace&gt;.Internal.IContainerX" and reads
        /// License through it, then returns that license's "&lt;namespace&gt;.Internal.ILicense"
        /// interface type. For example, a component in namespace A.B gets
        /// "A.B.Internal.IContainerX". Callers read license members through licenseType, as
        /// GetRefToken does with Serial.
        /// </summary>
        internal static void ResolveLicense(object component, out Type licenseType, out object license)
        {
            Type componentType = component.GetType();
            Type type = componentType.GetInterface(componentType.Namespace + ".Internal.IContainerX");
            license = type.InvokeMember("License", BindingFlags.GetProperty, null, component, null);
            licenseType = license.GetType().GetInterface(componentType.Namespace + ".Internal.ILicense");
        }

        string[] IDesignHost.ExtensionsInfo
        {
            get
            {
                List<string> extensionsInfo;
                string text;
                Type extensionInterface;
                object extensionInfo;

                // Uses "as", so a missing or non-enumerable Extensions value makes the whole
                // property return null.
                IEnumerable extensions = m_Component.GetType().InvokeMember("Extensions", BindingFlags.GetProperty, null, m_Component, null) as IEnumerable;
                if (null == extensions)
                {
                    return null;
                }
                extensionsInfo = new List<string>();
                foreach (object extension in extensions)
                {
                    // Reset on every pass so an extension without IExtensionX, or with a null
                    // ExtensionInfo, adds nothing.
                    text = string.Empty;
                    extensionInterface = extension.GetType().GetInterface("IExtensionX");
                    if (null != extensionInterface)
                    {
                        extensionInfo = extensionInterface.InvokeMember("ExtensionInfo", BindingFlags.GetProperty, null, extension, new object[0]);
                        if (null != extensionInfo)
                        {
                            text = (string)extensionInfo.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, extensionInfo, new object[0]);
                        }
                    }
                    if (!string.IsNullOrEmpty(text))
                    {
                        extensionsInfo.Add(text);
                    }
                }
                // An empty result is reported as null, never as an empty array, matching the case
                // with no Extensions value.
                if (extensionsInfo.Count <= 0)
                {
                    return null;
                }
                // Sorted with the default string comparer, so the order does not depend on the
                // component's extension order.
                extensionsInfo.Sort();
                return extensionsInfo.ToArray();
            }
        }

        void IDesignHost.RefreshActionList()
        {
            this.RefreshActionList();
        }

        /// <summary>
        /// Sets sToken to true when the current DataSource's type is named CrosstabDataProvider. In
        /// WinForms mode it also unwraps that provider through IDataProviderEx to the inner source.
        /// Otherwise sToken is set to false only when the host style has ResetCrosstab, and is left
        /// as the caller passed it in any other case.
        /// </summary>
        object IDesignHost.GetDataSource(bool bIsWinForms, ref bool sToken)
        {
            Type dataProviderInterface;

            object dataSource = GetPropertyValue("DataSource");

            if (dataSource != null && dataSource.GetType().Name.Equals("CrosstabDataProvider"))
            {
                sToken = true;
                if (bIsWinForms)
                {
                    dataProviderInterface = dataSource.GetType().GetInterface("IDataProviderEx");
                    if (null != dataProviderInterface)
                    {
                        // new object[1] passes one null argument to GetDataSource.
                        dataSource = dataProviderInterface.InvokeMember("GetDataSource", BindingFlags.InvokeMethod, null, dataSource, new object[1]);
                    }
                }
            }
            else if ((m_ELDEVEXDesignerHost.Style & DesignerHostStyles.ResetCrosstab) != 0)
            {
                sToken = false;
            }

            // In web mode the returned value is always the DataSourceID. The crosstab check above
            // only affects sToken here.
            if (!bIsWinForms)
            {
                dataSource = GetPropertyValue("DataSourceID");
            }
            return dataSource;
        }

        /// <summary>
        /// When bRefreshExtension is set, the incoming source is wrapped in a newly created
        /// crosstab provider, which is assigned to DataSource, and the designer is told through
        /// OnExternalDataSourceSet. In web mode the provider is not given the source: the original
        /// value goes to DataSourceID and the provider goes to DataSource. Without the refresh
        /// flag, web mode clears DataSource while WinForms assigns the raw value. Every path ends
        /// by rebuilding the action list.
        /// </summary>
        void IDesignHost.SetDataSource(IComponent component, bool bIsWinForms, string restrictions, object xObj, bool bRefreshExtension)
        {
            object originalValue;
            object crosstabProvider;
            const string CrosstabDataProvider = "DravoTec.WinForms.DataProviders.CrosstabDataProvider";
            string providerTypeName;
            Type providerType;
            PropertyInfo dataSourceProperty;
            MethodInfo methodInfo;

            // Saved because xObj is later overwritten with the provider or null, while web mode
            // still needs the original value for DataSourceID.
            originalValue = xObj;

            if (bRefreshExtension)
            {
                try
                {
                    crosstabProvider = null;
                    providerType = null;

                    providerTypeName = CrosstabDataProvider;
                    if (!bIsWinForms)
                    {
                        // Swaps the "WinForms" segment of the type name for restrictions. For
                        // example, restrictions "Web" gives a name with ".Web.DataProviders." in
                        // that position.
                        providerTypeName = providerTypeName.Replace("WinForms", restrictions);
                    }

                    if (null == m_Service)
                    {
                        providerType = this.Component.GetType().Assembly.GetType(providerTypeName);
                    }
                    else
                    {
                        providerType = this.m_Service.GetType(providerTypeName, false);
                    }
                    if (null != providerType)
                    {
                        // Needs a public parameterless constructor. Without one, GetConstructor
                        // returns null, the call throws and the catch below leaves xObj as it was.
                        crosstabProvider = providerType.GetConstructor(Type.EmptyTypes).Invoke(null);
                    }

                    if (bIsWinForms)
                    {
                        // When the provider type cannot be resolved, crosstabProvider is null and
                        // this throws; the empty catch then leaves xObj unchanged, so the raw
                        // source is assigned without a provider.
                        dataSourceProperty = crosstabProvider.GetType().GetProperty("DataSource");
                        if (null != dataSourceProperty)
                        {
                            dataSourceProperty.SetValue(crosstabProvider, xObj, null);
                        }
                    }

                    // In web mode xObj becomes the provider, or null when the type was not found.
                    xObj = crosstabProvider;
                    // The hook is optional: the designer is told only when its type has a public
                    // OnExternalDataSourceSet method.
                    methodInfo = this.Designer.GetType().GetMethod("OnExternalDataSourceSet");
                    if (null != methodInfo)
                    {
                        object[] arguments = new object[1];
                        arguments[0] = xObj;
                        methodInfo.Invoke(this.Designer, arguments);
                    }
                }
                catch
                {
                }
            }
            else if (!bIsWinForms)
            {
                xObj = null;
            }

            // DataSourceID is written before DataSource, and each write raises its own change
            // notification through SetPropertyValue.
            if (!bIsWinForms)
            {
                this.SetPropertyValue("DataSourceID", originalValue);
            }

            this.SetPropertyValue("DataSource", xObj);
            this.RefreshActionList();
        }

        void IDesignHost.SetRandomDataFile(IComponent component, string FileName)
        {
            // The dotted path makes SetPropertyValue read RandomData and then set File on that
            // object.
            this.SetPropertyValue("RandomData.File", FileName);
        }

        void IDesignHost.WizardHandler(object comp, EventArgs args)
        {
            OnWizardHandler(comp, args);
        }

        string IDesignHost.GetRandomDataFile(IComponent component, Type T)
        {
            return (string)GetPropertyValue("RandomData.File");
        }

        MemoryStream IDesignHost.SerializeObject(IComponent component, Type T)
        {
            return SerializeObject(component, T);
        }

        /// <summary>
        /// Despite its name, this overload imports component state from the stream, and it does
        /// nothing when the stream is null.
        /// </summary>
        void IDesignHost.SerializeObject(IComponent component, Type T, MemoryStream xStream)
        {
            if (null == xStream)
            {
                return;
            }
            this.DeserializeComponent(component, T, xStream);
        }

        ISFXDesignerHostService IDesignHost.ELDEVEXDesignerHost
        {
            get { return m_ELDEVEXDesignerHost; }
        }

        ComponentDesigner IDesignHost.ParentDesigner
        {
            get
            {
                return this.Designer;
            }
        }

        IComponent IDesignHost.Host
        {
            get
            {
                return this.Component;
            }
        }

        IComponent IDesignHost.Component
        {
            get { return this.Component; }
        }

        Rectangle IDesignHost.Window
        {
            get
            {
                // No window bounds are supplied, so callers always get Rectangle.Empty.
                return Rectangle.Empty;
            }
        }

        // >> methods and events

        public bool OnComponentChanging(PropertyDescriptor propertyDescriptor, out IComponentChangeService service)
        {
            // Returns false with a null service when there is no component or site, so callers
            // skip their write. If raising ComponentChanging throws, the error is shown and false
            // is returned. On true, the caller owns the matching OnComponentChanged call on the
            // returned service.
            service = null;
            if (null == this.m_Component || null == this.m_Component.Site)
            {
                return false;
            }
            service = (this.m_Component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService);
            try
            {
                service.OnComponentChanging(this.m_Component, propertyDescriptor);
                return true;
            }
            catch (Exception e)
            {
                ShowError(e);
                return false;
            }
        }

        bool IDesignHost.OnComponentChanging(PropertyDescriptor propertyDescriptor, out IComponentChangeService service)
        {
            return OnComponentChanging(propertyDescriptor, out service);
        }

        /// <summary>
        /// Prefers the host's IUIService so the error appears in the IDE's own dialog. Without a
        /// site or service it falls back to a plain message box showing only the exception message.
        /// </summary>
        public void ShowError(Exception e)
        {
            if (m_Component != null && m_Component.Site != null)
            {
                IUIService service = (IUIService)m_Component.Site.GetService(typeof(IUIService));
                if (service != null)
                {
                    service.ShowError(e);
                    return;
                }
            }
            MessageBox.Show(e.Message);
        }

        void IDesignHost.ShowError(Exception e)
        {
            this.ShowError(e);
        }

        /// <summary>
        /// Reads Type, MainAssembly and Object from the event args by reflection, because their
        /// type is not known here. It re-resolves the type by full name through AssemblyLoader and
        /// the type resolution service, creates an instance with the parameterless constructor and
        /// stores it in args.Object. If either step fails, Object stays untouched. It serves as
        /// CreateObjectDelegate in DeserializeComponent and behind IDesignHost.WizardHandler.
        /// </summary>
        private void OnWizardHandler(object designer, EventArgs args)
        {
            Type type = args.GetType().GetProperty("Type").GetValue(args, null) as Type;
            Assembly assembly = args.GetType().GetProperty("MainAssembly").GetValue(args, null) as Assembly;
            type = AssemblyLoader.GetExternalType(type.FullName, type.Assembly.FullName, m_Service, assembly);
            if (null != type)
            {
                ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
                if (null != constructor)
                {
                    object value = constructor.Invoke(null);
                    PropertyInfo property = args.GetType().GetProperty("Object");
                    property.SetValue(args, value, null);
                }
            }
        }

        // >>>> properties for ChartDesigner

        private ISFXDesignerHostService ELDEVEXDesignerHost
        {
            get
            {
                return m_ELDEVEXDesignerHost;
            }
            set
            {
                // The path is refreshed together with the service, so m_physicalPath always
                // follows the current host.
                m_ELDEVEXDesignerHost = value;
                m_physicalPath = m_ELDEVEXDesignerHost.BasePath;
            }
        }

        public DesignerVerbCollection Verbs
        {
            get
            {
                // Built on first access with three verbs (About, Resource Center, Check for
                // Updates), then reused.
                if (null == m_Verbs)
                {
                    m_Verbs = new DesignerVerbCollection();
                    m_Verbs.Add(new DesignerVerb("About DravoTec...", new EventHandler(this.HandleAbout)));
                    m_Verbs.Add(new DesignerVerb("Launch Resource Center", new EventHandler(this.InvokeResourceCenter)));
                    m_Verbs.Add(new DesignerVerb("Check for Updates", new EventHandler(this.HandleCheckForUpdates)));
                }
                return m_Verbs;
            }
        }

        public IComponent Component
        {
            get
            {
                return m_Component;
            }
            // The assigned component must already be sited, since its services are read at once.
            // Its type resolution and host services are cached here. The host service replaces the
            // current one only when the site provides it, and in that case ProductInfo.InstallPath
            // is also set to the host's assembly folder.
            set
            {
                ISFXDesignerHostService hostService;
                m_Component = value;
                m_ActionService = (DesignerActionService)m_Component.Site.GetService(typeof(DesignerActionService));
                m_Service = (ITypeResolutionService)m_Component.Site.GetService(typeof(ITypeResolutionService));
                hostService = (ISFXDesignerHostService)m_Component.Site.GetService(typeof(ISFXDesignerHostService));

                if (null != hostService)
                {
                    this.ELDEVEXDesignerHost = hostService;
                    ProductInfo.InstallPath = hostService.AssemblyFolder;
                }
            }
        }

        public ComponentDesigner Designer
        {
            get
            {
                return m_Designer;
            }
            set
            {
                m_Designer = value;
            }
        }

        public DesignerActionListCollection GetActionLists(IList baseList)
        {
            DesignerActionListCollection actionLists;

            // The cached list is reused, so its items are built once until RefreshActionList
            // discards it.
            if (null == m_ActionList)
            {
                m_ActionList = new ChartDesignerActionList(this);
            }

            if (null != baseList)
            {
                // The base lists are cleared so only this designer's smart-tag items appear.
                baseList.Clear();
            }
            actionLists = new DesignerActionListCollection();
            actionLists.Add(m_ActionList);
            return actionLists;
        }

        /// <summary>
        /// Drops the cached list, then raises ComponentChanged with the Dock descriptor so the
        /// designer asks for action lists again. A component with no Dock property (a web control,
        /// for example) only has its cache cleared. The event is also skipped when
        /// OnComponentChanging fails.
        /// </summary>
        public void RefreshActionList()
        {
            object value;
            IComponentChangeService componentChangeService;

            m_ActionList = null;

            value = TypeDescriptor.GetProperties(this.Component)["Dock"];
            if (value == null)
            {
                return;
            }
            if (!OnComponentChanging(null, out componentChangeService))
            {
                return;
            }
            componentChangeService.OnComponentChanged(this.Component, value as PropertyDescriptor, null, null);
        }

        /// <summary>
        /// Opens the extension manager, passing the site container only for WinForms controls.
        /// Returned plugins are announced per component in WinForms, or handed to the designer's
        /// AddExtensions method by reflection otherwise. A null result stops before any change
        /// event is raised.
        /// </summary>
        private void HandleLaunchWizard(object sender, EventArgs e)
        {
            IComponentChangeService service;
            bool isWinFormsControl;
            IComponent[] plugins;
            IContainer container;

            service = null;
            if (!this.OnComponentChanging(null, out service))
            {
                return;
            }

            isWinFormsControl = this.Component is Control;

            container = isWinFormsControl ? this.Component.Site.Container : null;
            plugins = ExtensionManager.Launch(m_Service, container, this.Component.GetType(), false);
            if (null == plugins)
            {
                return;
            }

            if (isWinFormsControl)
            {
                ChartDesignerHelpers.NotifyComponentsChanged(plugins, sender);
            }
            else
            {
                m_Designer.GetType().InvokeMember("AddExtensions", BindingFlags.InvokeMethod, null, m_Designer, new object[2] { plugins, m_Component });
            }

            service.OnComponentChanged(this.Component, null, null, null);
            this.RefreshActionList();
        }

        /// <summary>
        /// When the earlier process is still running and has a main window, that window is restored
        /// if minimized or brought to the front otherwise, and no new process starts. A HasExited
        /// call that throws counts as exited. Otherwise the old handle is closed and the executable
        /// is started from the "Help And Samples" folder under m_physicalPath.
        /// </summary>
        private void InvokeResourceCenter(object sender, EventArgs e)
        {
            bool hasExited = false;
            IntPtr hWnd = IntPtr.Zero;
            if (m_ResourceCenterProcess != null)
            {
                try
                {
                    hasExited = m_ResourceCenterProcess.HasExited;
                    if (!hasExited)
                    {
                        hWnd = m_ResourceCenterProcess.MainWindowHandle;
                    }
                }
                catch
                {
                    hasExited = true;
                }
                if (!hasExited && hWnd != IntPtr.Zero)
                {
                    if (NativeMethods.IsIconic(hWnd))
                    {
                        NativeMethods.OpenIcon(hWnd);
                    }
                    else
                    {
                        NativeMethods.SetForegroundWindow(hWnd);
                    }
                    return;
                }
                m_ResourceCenterProcess.Close();
            }
            m_ResourceCenterProcess = new Process();
            m_ResourceCenterProcess.StartInfo.CreateNoWindow = false;
            m_ResourceCenterProcess.StartInfo.UseShellExecute = false;
            m_ResourceCenterProcess.StartInfo.WorkingDirectory = Path.Combine(m_physicalPath, "Help And Samples");
            m_ResourceCenterProcess.StartInfo.FileName = Path.Combine(m_ResourceCenterProcess.StartInfo.WorkingDirectory, "DravoTec.ResourceCenter.exe");
            try
            {
                m_ResourceCenterProcess.Start();
            }
            catch (Win32Exception ex)
            {
                // Here the file path is the message text and the exception message is the caption.
                MessageBox.Show(m_ResourceCenterProcess.StartInfo.FileName, ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void HandleCheckForUpdates(object sender, EventArgs e)
        {
            // Configuration details built from the component are appended as the query string of
            // the update-check page.
            String configParameters = ChartDesignerHelpers.BuildAssemblyQueryString(this.Component);
            ChartDesignerHelpers.NavigateToUrl("http://support.vendor.example/CheckForUpdates/?" + configParameters);
        }

        private void HandleAbout(object sender, EventArgs e)
        {
            // The About dialog gets the host service and the chart, and is shown modally.
            AboutForm formAbout = new AboutForm(m_ELDEVEXDesignerHost);
            formAbout.SetChart(this.Component);
            formAbout.ShowDialog();
        }

        // >>>> internal methods for ChartDesigner

        private MemoryStream SerializeObject(object target, Type targetType)
        {
            // Calls the target's Export into a new stream, then rewinds it to position 0 so the
            // caller reads from the start.
            MemoryStream memoryStream = new MemoryStream();
            targetType.InvokeMember("Export", BindingFlags.InvokeMethod, null, target, new object[]
            {
            memoryStream
            });
            memoryStream.Position = 0L;
            return memoryStream;
        }

        /// <summary>
        /// On runtime major version below 4, and only with a type resolution service, it imports
        /// through a binary reader from IContainerX.CreateBinaryReader. Its CreateObjectDelegate is
        /// set to OnWizardHandler so stored types are resolved through that service. On runtime 2.0
        /// this path is taken; on 4.x, or when no reader or service exists, Import receives the raw
        /// stream.
        /// </summary>
        private void DeserializeComponent(object target, Type targetType, Stream sr)
        {
            if (Environment.Version.Major < 4)
            {
                object reader = targetType.GetInterface("IContainerX").InvokeMember("CreateBinaryReader", BindingFlags.InvokeMethod, null, target, new object[] { sr });
                if (null != reader && null != m_Service)
                {
                    PropertyInfo property = reader.GetType().GetInterface("IPersistBase").GetProperty("CreateObjectDelegate");
                    property.SetValue(reader, new EventHandler(OnWizardHandler), null);

                    targetType.InvokeMember("Import", BindingFlags.InvokeMethod, null, target, new object[] { reader });
                    return;
                }
            }

            targetType.InvokeMember("Import", BindingFlags.InvokeMethod, null, target, new object[] { sr });
        }

        private object GetPropertyValue(string propertyName)
        {
            // Starts from the chart component, and FixPropertyName may move obj to a nested
            // object.
            object obj = m_Component;
            FixPropertyName(ref propertyName, ref obj);
            // For "RandomData.File", this reads component.RandomData and then File on the result.
            return obj.GetType().InvokeMember(propertyName, System.Reflection.BindingFlags.GetProperty, null, obj, null);
        }

        private void SetPropertyValue(string propertyName, object value)
        {
            object obj = m_Component;
            PropertyDescriptor propertyDescriptor = null;
            // A descriptor is looked up only for non-dotted names, so nested writes raise their
            // change events with a null descriptor.
            if (!FixPropertyName(ref propertyName, ref obj))
            {
                propertyDescriptor = TypeDescriptor.GetProperties(obj)[propertyName];
            }
            IComponentChangeService service;
            if (OnComponentChanging(propertyDescriptor, out service))
            {
                // Runs only when ComponentChanging succeeded, which keeps each write paired with
                // exactly one ComponentChanged.
                obj.GetType().InvokeMember(propertyName, System.Reflection.BindingFlags.SetProperty, null, obj, new object[]
	        {
		        value
	        });
                // Reported on the top component even when the value was set on a nested object, so
                // the host records the chart as changed.
                service.OnComponentChanged(m_Component, propertyDescriptor, null, null);
            }
        }

        /// <summary>
        /// For a name without dots, returns false and changes nothing. For "A.B.C", it moves
        /// component to component.A.B, sets propertyName to "C" and returns true.
        /// </summary>
        private static bool FixPropertyName(ref string propertyName, ref object component)
        {
            string[] array;
            if (!propertyName.Contains("."))
            {
                return false;
            }
            array = propertyName.Split(new char[] { '.' });
            for (int i = 0; i < array.Length - 1; i++)
            {
                component = component.GetType().InvokeMember(array[i], BindingFlags.GetProperty, null, component, null);
            }
            propertyName = array[array.Length - 1];
            return true;
        }


        #region Classs: ActionList

        /// <summary>
        /// Smart-tag panel for the chart. Its public methods and properties are bound by name from
        /// the items it builds.
        /// </summary>
        public class ChartDesignerActionList : DesignerActionList
        {

            /// <summary>
            /// Matches the five Extension0 to Extension4 methods. ExtensionInfo stops counting at
            /// this many extensions.
            /// </summary>
            private const int MaxPlugins = 5;

            #region Fields

            private ChartDesigner m_ChartDesigner;
            private IComponent m_Component;
            private bool m_WinFormMode;
            private ArrayList m_plugins;
            private DesignerActionItemCollection m_PropertyItemCollection;
            /// <summary>
            /// Merged ActionMap of all extensions, mapping an action name to the text to show. It
            /// stays null until an extension supplies a map.
            /// </summary>
            private StringDictionary sd;
            /// <summary>
            /// Promotion ID read from the registry. GetRefToken writes it first into the token.
            /// </summary>
            private string pStr;
            private string promoUrl;

            #endregion

            public ChartDesignerActionList(ChartDesigner designer)
                : base(designer.Component)
            {
                // AutoShow makes the host open this panel automatically. WinForms mode is decided
                // once, from whether the component is a Control.
                AutoShow = true;
                m_ChartDesigner = designer;
                m_Component = m_ChartDesigner.Component;
                m_WinFormMode = m_Component is Control;
            }

            #region Helper methods

            /// <summary>
            /// Replaces the default text when an extension mapped this action name. A
            /// StringDictionary value may be null, and a null text makes the AddItem helpers skip
            /// the item.
            /// </summary>
            private string GetActionText(string methodName, string actionText)
            {
                if (null != sd)
                {
                    if (sd.ContainsKey(methodName))
                        actionText = sd[methodName];
                }
                return actionText;
            }

            private void AddPropertyItem(string methodName, string actionText, string dialogText, IComponent relatedComponent)
            {
                actionText = GetActionText(methodName, actionText);
                if (actionText == null)
                {
                    return;
                }
                DesignerActionPropertyItem item = new DesignerActionPropertyItem(methodName, actionText, dialogText);
                // RelatedComponent lets the property item edit a component other than this list's
                // own.
                item.RelatedComponent = relatedComponent;
                m_PropertyItemCollection.Add(item);
            }

            private void AddPropertyItem(string methodName, string actionText, string dialogText)
            {
                AddPropertyItem(methodName, actionText, dialogText, null);
            }

            private void AddMethodItem(string methodName, string actionText, string dialogText)
            {
                actionText = GetActionText(methodName, actionText);
                if (actionText == null)
                {
                    return;
                }
                DesignerActionMethodItem item = new DesignerActionMethodItem(this, methodName, actionText, dialogText);
                m_PropertyItemCollection.Add(item);
            }

            #endregion


            /// <summary>
            /// Built once per list instance and then returned as is. New items appear only after
            /// RefreshActionList replaces the list. The groups are Gallery, Data, Wizard, Tools,
            /// Internet (web only), Extensions, Support, Promotion and Layout (WinForms only).
            /// Extensions are read first because their action maps can rename items added below.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                string galleryResourceString;
                DesignerActionItemCollection DAIC;
                Control oCtl; 

                if (m_PropertyItemCollection == null)
                {
                    m_ChartDesigner.WizardHandler.Noop();
                    DAIC = ExtensionInfo(out galleryResourceString);

                    m_PropertyItemCollection = new DesignerActionItemCollection();
                    // galleryResourceString holds the value of the last extension visited, even
                    // when null, and then the default text is used.
                    AddMethodItem("SelectGallery", string.IsNullOrEmpty(galleryResourceString) ? "Select Chart Gallery" : galleryResourceString, "Gallery");
                    // WinForms edits DataSource and web edits DataSourceID. Both map to properties
                    // on this list.
                    AddPropertyItem(m_WinFormMode ? "DataSource" : "DataSourceID", "Choose Data Source:", "Data", m_Component);
                    
                    AddMethodItem("DataWizard", "Adjust Data to Chart", "Data");
                    
                    if (this.IsDataSourceSet() && this.IsDataBindingSet())
                    {
                        AddMethodItem("PreviewData", "Preview Chart with Data...", "Data");
                    }

                    AddMethodItem("AutoFormat", "Auto Format", "Wizard");

                    if (this.ComponentSupportsGallery())
                    {
                        AddMethodItem("AxisPanes", "Configure Axes and Panes", "Wizard");
                    }

                    AddMethodItem("LegendTitlesLabels", "Configure Legend, Titles and Point Labels", "Wizard");
                    AddMethodItem("EditChart", "Edit Chart In-Place", "Wizard");
                    AddPropertyItem("DataGrid", "Enable Data Grid", "Tools");
                    AddPropertyItem("ToolBar", "Enable ToolBar", "Tools");

                    if (!m_WinFormMode)
                    {
                        AddPropertyItem("RenderFormat", "Choose Renderer:", "Internet");
                    }

                    AddMethodItem("ExtensionManager", "Add Extensions...", "Extensions");
                    // ExtensionInfo adds only method items, so the cast in this foreach holds.
                    foreach (DesignerActionMethodItem current in DAIC)
                    {
                        m_PropertyItemCollection.Add(current);
                    }

                    AddMethodItem("SampleCenter", "Launch Resource Center...", "Support");
                    AddMethodItem("CheckForUpdates", "Check for Updates...", "Support");
                    AddMethodItem("AboutDravoTec", "About DravoTec...", "Support");
                    ProductPromotion();

                    if (m_WinFormMode)
                    {
                        oCtl = (Control)m_Component;
                        // The label reflects the current state: a Fill-docked control offers
                        // undocking, and any other state offers docking.
                        AddMethodItem("Dock", (oCtl.Dock == DockStyle.Fill) ? "Undock from parent container" : "Dock in parent container", "Layout");
                    }
                }

                return m_PropertyItemCollection;
            }

            #region Collect extensions

            /// <summary>
            /// Counts every extension that has an ExtensionInfo, even one without wizard pages, so
            /// the num in "Extension{num}" equals that extension's index in m_plugins. For example,
            /// A with null pages and B with pages "P" give m_plugins [null, "P"] and a single item
            /// "Extension1", which opens "P".
            /// </summary>
            private DesignerActionItemCollection ExtensionInfo(out string galleryResourceString)
            {
                Type extensionInterface;
                object extensionInfo;
                string name;
                string actionText;
                string wizardPages;
                StringDictionary stringDictionary;

                DesignerActionItemCollection designerActionItemCollection = new DesignerActionItemCollection();
                galleryResourceString = null;
                m_plugins = new ArrayList();
                IEnumerable extensions = (IEnumerable)GetPropertyValue("Extensions");
                
                int num = 0;
                foreach (object current in extensions)
                {
                    extensionInterface = current.GetType().GetInterface("IExtensionX");

                    if (null == extensionInterface)
                        continue;

                    extensionInfo = extensionInterface.InvokeMember("ExtensionInfo", BindingFlags.GetProperty, null, current, null);
                    // As in ExtensionsInfo, an extension returning null ExtensionInfo is skipped.
                    if (null == extensionInfo)
                        continue;
                    name = (string)extensionInfo.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, extensionInfo, null);
                    actionText = (string)extensionInfo.GetType().InvokeMember("ActionText", BindingFlags.GetProperty, null, extensionInfo, null);
                    wizardPages = (string)extensionInfo.GetType().InvokeMember("WizardPages", BindingFlags.GetProperty, null, extensionInfo, null);
                    stringDictionary = (StringDictionary)extensionInfo.GetType().InvokeMember("ActionMap", BindingFlags.GetProperty, null, extensionInfo, null);

                    if (null != stringDictionary)
                    {
                        if (null == this.sd)
                        {
                            // A separate dictionary is used so no extension's own ActionMap is
                            // changed by the merge.
                            this.sd = new StringDictionary();
                        }
                        foreach (string key in stringDictionary.Keys)
                        {
                            // A later extension's mapping for the same action name replaces an
                            // earlier one.
                            this.sd[key] = stringDictionary[key];
                        }
                    }

                    // Overwritten by each counted extension, so the last one decides the gallery
                    // text.
                    galleryResourceString = (string)extensionInfo.GetType().InvokeMember("SelectChartGallery", BindingFlags.GetProperty, null, extensionInfo, null);

                    if (null != wizardPages)
                    {
                        designerActionItemCollection.Add(new DesignerActionMethodItem(this, string.Format("Extension{0}", num), actionText, "Extensions"));
                    }
                    this.m_plugins.Add(wizardPages);
                    num++;

                    // After five counted extensions the loop stops, so later extensions add
                    // neither items nor ActionMap entries.
                    if (num >= MaxPlugins)
                        break;
                }

                return designerActionItemCollection;
            }

            #endregion

            #region Calltable shims

            private object GetPropertyValue(string propertyName)
            {
                return this.m_ChartDesigner.GetPropertyValue(propertyName);
            }

            private void SetPropertyValue(string propertyName, object value)
            {
                this.m_ChartDesigner.SetPropertyValue(propertyName, value);
            }

            /// <summary>
            /// Passes the current Gallery value to IGalleryType.GetProperties on GalleryAttributes
            /// and checks bit 0x1000 of the long it returns. That bit decides whether the
            /// axes-and-panes item is offered.
            /// </summary>
            private bool ComponentSupportsGallery()
            {
                object galleryTypeValue = GetPropertyValue("Gallery");
                object galleryAttributesValue = GetPropertyValue("GalleryAttributes");
                Type galleryTypeBase = galleryAttributesValue.GetType().GetInterface("IGalleryType");
                long flags = (long)galleryTypeBase.InvokeMember("GetProperties", BindingFlags.InvokeMethod, null, galleryAttributesValue, new object[] { galleryTypeValue });
                return (flags & 0x1000L) != 0L;
            }

            /// <summary>
            /// WinForms mode checks that DataSource is non-null. Web mode reads the
            /// DataBoundControlDesigner's DataSourceID and treats "(None)" as unset. With any other
            /// designer, the result is false.
            /// </summary>
            private bool IsDataSourceSet()
            {
                object bindingSourceValue = null;
                if (m_WinFormMode)
                {
                    bindingSourceValue = GetPropertyValue("DataSource");
                }
                else
                {
                    DataBoundControlDesigner designer = m_ChartDesigner.m_Designer as DataBoundControlDesigner;
                    if (designer != null)
                    {
                        bindingSourceValue = designer.DataSourceID;
                        if ((string)bindingSourceValue == "(None)")
                        {
                            bindingSourceValue = null;
                        }
                    }
                }
                return bindingSourceValue != null;
            }

            private bool IsDataBindingSet()
            {
                return false;
            }

            /// <summary>
            /// Attributed with IListSource so the property grid offers its data source picker. The
            /// getter unwraps an IDataProviderEx provider to its inner source, and keeps the
            /// provider itself when that returns null.
            /// </summary>
            [AttributeProvider(typeof(IListSource))]
            public object DataSource
            {
                get
                {
                    object objectValue = GetPropertyValue("DataSource");
                    if (objectValue == null)
                        return null;
                    Type objectType = objectValue.GetType().GetInterface("IDataProviderEx");
                    if (objectType != null)
                    {
                        object providerValue = objectType.InvokeMember("GetDataSource", BindingFlags.InvokeMethod, null, objectValue, new object[1]);
                        if (providerValue != null)
                            objectValue = providerValue;
                    }
                    return objectValue;
                }

                set
                {
                    SetPropertyValue("DataSource", value);
                }
            }

            /// <summary>
            /// DataSourceIDConverter supplies the list of choices. An empty or missing ID is shown
            /// as "(None)", which IsDataSourceSet also reads as unset.
            /// </summary>
            [TypeConverter(typeof(DataSourceIDConverter))]
            public string DataSourceID
            {
                get
                {
                    string dataSourceID = null;
                    DataBoundControlDesigner designer = m_ChartDesigner.m_Designer as DataBoundControlDesigner;
                    if (designer != null)
                    {
                        dataSourceID = designer.DataSourceID;
                    }
                    if (String.IsNullOrEmpty(dataSourceID))
                    {
                        return "(None)";
                    }
                    return dataSourceID;
                }
                set
                {
                    // The write runs through InvokeTransactedChange, so it becomes one named
                    // transaction. A wait cursor is shown on the active form, when there is one,
                    // while the change runs.
                    Form fo = Form.ActiveForm;
                    if (fo != null)
                    {
                        fo.Cursor = Cursors.WaitCursor;
                        System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(m_Component, new System.Web.UI.Design.TransactedChangeCallback(this.SetDataSourceIDProperty), value, "Setting DataSource");
                        fo.Cursor = Cursors.Default;
                    }
                    else
                    {
                        System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(m_Component, new System.Web.UI.Design.TransactedChangeCallback(this.SetDataSourceIDProperty), value, "Setting DataSource");
                    }
                }
            }

            /// <summary>
            /// Writes through the component's own PropertyDescriptor so the designer's DataSourceID
            /// handling runs. Returning true commits the transaction.
            /// </summary>
            private bool SetDataSourceIDProperty(object arg)
            {
                string dataSourceName = (string)arg;
                PropertyDescriptor property = TypeDescriptor.GetProperties(this.m_Component)["DataSourceID"];
                property.SetValue(this.m_Component, dataSourceName);
                return true;
            }


            #endregion

            #region "Actions"


            public bool ShowWizard(string pageName)
            {
                // Page names are plain strings handed to the wizard handler. The bool from TryShow
                // is passed on unchanged.
                return m_ChartDesigner.WizardHandler.TryShow(pageName);
            }

            public bool ShowWizard(string pageName, out object finalState)
            {
                // Uses an empty rectangle and true, and returns the wizard's final state through
                // finalState.
                return m_ChartDesigner.WizardHandler.ShowWizard(pageName, Rectangle.Empty, true, out finalState);
            }

            public void SelectGallery()
            {
                this.ShowWizard("DravoTec.SelectGallery");
            }

            /// <summary>
            /// Reads the Promotion key under ProductInfo.RegistryPath in HKLM. When both From and
            /// To parse (invariant culture, local time) and now falls within them, inclusive, a
            /// ShowPromotion item is added. A missing or unparseable date adds nothing. The Name
            /// default is "Promotion".
            /// </summary>
            private void ProductPromotion()
            {
                RegistryKey registryKey;
                string name;
                DateTime dtFrom;
                DateTime dtTo;
                DateTime dtNow;
                bool visited;

                registryKey = Registry.LocalMachine.OpenSubKey(ProductInfo.RegistryPath + @"\Promotion");
                if (registryKey == null)
                {
                    return;
                }

                if (DateTime.TryParse((string)registryKey.GetValue("From"), CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dtFrom)
                    && DateTime.TryParse((string)registryKey.GetValue("To"), CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dtTo))
                {
                    dtNow = DateTime.Now;
                    if (dtNow >= dtFrom && dtNow <= dtTo)
                    {
                        name = (string)registryKey.GetValue("Name", "Promotion");
                        this.pStr = (string)registryKey.GetValue("ID", string.Empty);
                        this.promoUrl = (string)registryKey.GetValue("Url", "http://www.vendor.example/promotion/");
                        visited = false;
                        // A missing or unparseable Visited value leaves visited false, so the name
                        // is shown in upper case.
                        bool.TryParse((string)registryKey.GetValue("Visited"), out visited);
                        this.AddMethodItem("ShowPromotion", visited ? name : name.ToUpper(), "Promotion");
                    }
                }

                registryKey.Close();
            }

            /// <summary>
            /// Opens promoUrl with the reference token as the "token" query value, then marks the
            /// promotion as visited. Writing HKLM may need elevated rights, and any failure is
            /// ignored. SetValue stores true as the string "True", which bool.TryParse reads back,
            /// so later builds show the name in normal case.
            /// </summary>
            public void ShowPromotion()
            {
                string token;
                
                token = GetRefToken();

                String retUrl;
                retUrl = promoUrl + "?token=" + token;

                ChartDesignerHelpers.NavigateToUrl(retUrl);

                try
                {
                    RegistryKey rk = Registry.LocalMachine.OpenSubKey(ProductInfo.RegistryPath + @"\Promotion", true);
                    rk.SetValue("Visited", true);
                    rk.Close();
                } catch { }

            }

            public void DataWizard()
            {
                // Like the other wizard actions, this only forwards a fixed page name to
                // ShowWizard.
                this.ShowWizard("DravoTec.DataWizard");
            }

            public void PreviewData()
            {
                MessageBox.Show("Preview Chart with Data");
            }

            public void AutoFormat()
            {
                this.ShowWizard("DravoTec.AutoFormat");
            }

            public void AxisPanes()
            {
                this.ShowWizard("DravoTec.AxisPanes");
            }

            public void LegendTitlesLabels()
            {
                this.ShowWizard("DravoTec.LegendTitlesLabels");
            }

            public void EditChart()
            {
                this.ShowWizard("DravoTec.EditChart");
            }

            public void ExtensionManager()
            {
                // Goes through the same path as the extension-manager flow, with the component as
                // sender.
                m_ChartDesigner.HandleLaunchWizard(m_Component, EventArgs.Empty);
            }

            private void InvokeExtension(int index)
            {
                // Looks up the wizard pages stored by ExtensionInfo at the same index as the
                // clicked item.
                this.m_ChartDesigner.WizardHandler.TryShow(this.m_plugins[index] as string);
            }

            public void Extension0()
            {
                // DesignerActionMethodItem binds "Extension{n}" to these methods by name, so they
                // must stay public and keep this naming.
                this.InvokeExtension(0);
            }
            public void Extension1()
            {
                this.InvokeExtension(1);
            }
            public void Extension2()
            {
                this.InvokeExtension(2);
            }
            public void Extension3()
            {
                this.InvokeExtension(3);
            }
            public void Extension4()
            {
                this.InvokeExtension(4);
            }


            public void AboutDravoTec()
            {
                this.m_ChartDesigner.HandleAbout(this.m_Component, EventArgs.Empty);
            }

            public void SampleCenter()
            {
                this.m_ChartDesigner.InvokeResourceCenter(this.m_Component, EventArgs.Empty);
            }

            public void CheckForUpdates()
            {
                this.m_ChartDesigner.HandleCheckForUpdates(this.m_Component, EventArgs.Empty);
            }
            #endregion

            #region Properties

            public bool ToolBar
            {
                // The dotted path reads ToolBar.Visible. Writes raise change events for the chart
                // with a null descriptor.
                get { return (bool)GetPropertyValue("ToolBar.Visible"); }
                set { SetPropertyValue("ToolBar.Visible", value); }
            }

            public bool DataGrid
            {
                // Bound the same way, through DataGrid.Visible.
                get { return (bool)GetPropertyValue("DataGrid.Visible"); }
                set { SetPropertyValue("DataGrid.Visible", value); }
            }

            [DefaultValue("Image")]
            [Editor(typeof(ExternalEditor), typeof(UITypeEditor))]
            public string RenderFormat
            {
                // Offered only in web mode. Editing goes through ExternalEditor, and DefaultValue
                // "Image" is what the property grid compares against for reset and bolding.
                get { return (string)GetPropertyValue("RenderFormat"); }
                set { SetPropertyValue("RenderFormat", value); }
            }
            #endregion

            public void Dock()
            {
                // Used only in WinForms mode, where the component is a Control.
                Control eCtl = m_Component as Control;
                // Switches between Fill and None, so any other dock style becomes Fill.
                SetPropertyValue("Dock", (eCtl.Dock == DockStyle.Fill) ? DockStyle.None : DockStyle.Fill);
                // Rebuilds the list so the Dock item's label reflects the new state.
                m_ChartDesigner.RefreshActionList();
            }

            #region PRIVATE methods

            /// <summary>
            /// Writes pStr, the license Serial and the current UTC time (invariant culture) through
            /// a StreamWriter, then Base64-encodes the bytes. ToArray still works after the
            /// writer's Dispose has closed the memory stream. Any failure, including license
            /// lookup, gives an empty token.
            /// </summary>
            private String GetRefToken()
            {
                Type mComponent;
                object serial1;
                string rfToken;
            
                try
                {
                    ChartDesigner.ResolveLicense(m_Component, out mComponent, out serial1);
    
                    string serialString = (string)mComponent.InvokeMember("Serial", System.Reflection.BindingFlags.GetProperty, null, serial1, null);
                    MemoryStream ms = new MemoryStream();
                    StreamWriter sw = new StreamWriter(ms);
                    sw.Write(this.pStr);
                    sw.Write(serialString);
                    String date = DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    sw.Write(date);

                    sw.Flush();

                    sw.Dispose();
                    byte[] bufTk = ms.ToArray();
                    ms.Dispose();

                    rfToken = Convert.ToBase64String(bufTk);

                }
                catch
                {
                    rfToken = "";
                }

                return rfToken;

            }
            #endregion
        }

        #endregion

    }
}
