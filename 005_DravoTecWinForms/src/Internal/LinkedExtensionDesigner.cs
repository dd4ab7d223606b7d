using System;
using Chart = DravoTec.WinForms.Chart;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace DravoTec.WinForms.Internal
{
    /// <summary>
    /// Designer for an add-on component that implements ILinkedExtension. It exposes a Chart
    /// property on the designer in place of the component's own property.
    /// </summary>
    public class LinkedExtensionDesigner : ComponentDesigner
    {
        const string CHART_PROPERTY = "Chart";
        const string CHART_NOT_LINKED = "Select a Chart";
        private IComponent m_component;
        internal bool addDesignProperties = true;
        public LinkedExtensionDesigner()
        {
        }
        protected override void PreFilterProperties(System.Collections.IDictionary properties)
        {
            // Calls PreFilterProperties so the base property filtering is applied to this dictionary.
            base.PreFilterProperties(properties);
            if (!this.addDesignProperties)
            {
                properties[CHART_PROPERTY] = TypeDescriptor.GetProperties(this).Find(CHART_PROPERTY, false);
                return;
            }
            // Name and the other base entries are captured before any Clear so they can be put
            // back afterwards. Entries that are not present come back as null and are skipped.
            PropertyDescriptor[] propertyDescriptorArray1 = new PropertyDescriptor[] { (PropertyDescriptor) properties["Name"], (PropertyDescriptor) properties["DynamicProperties"], (PropertyDescriptor) properties["ID"], (PropertyDescriptor) properties["EnableViewState"] };
            ILinkedExtension extension1 = this.m_component as ILinkedExtension;
            // While no chart is linked, every other property is removed. The grid then shows only
            // Chart and the captured base entries until a link exists.
            if (extension1 == null || extension1.Chart == null)
            {
                properties.Clear();
            }
            // Replaces the component's own Chart entry with the designer's Chart property. That
            // property returns a placeholder string when no chart is linked.
            properties[CHART_PROPERTY] = TypeDescriptor.GetProperties(this).Find(CHART_PROPERTY, false);
            PropertyDescriptor[] descriptorArray1 = propertyDescriptorArray1;
            for (int num1 = 0; num1 < descriptorArray1.Length; num1++)
            {
                PropertyDescriptor descriptor1 = descriptorArray1[num1];
                if (descriptor1 != null)
                {
                    properties[descriptor1.Name] = descriptor1;
                }
            }
        }
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            IComponentChangeService service1 = (IComponentChangeService) this.GetService(typeof(IComponentChangeService));
            if (service1 != null)
            {
                // Watches removals so the link is cleared when either the extension or its chart
                // is deleted.
                service1.ComponentRemoving += new ComponentEventHandler(this.OnComponentRemoving);
            }
            this.m_component = component;
        }
        private void OnComponentRemoving(object sender, ComponentEventArgs e)
        {
            // Clears the link and unsubscribes only when the removed component is the extension
            // itself or its linked chart.
            if (e.Component == this.m_component || e.Component == this.Chart)
            {
                this.Chart = null;
                IComponentChangeService service1 = (IComponentChangeService) this.GetService(typeof(IComponentChangeService));
                if (service1 != null)
                {
                    service1.ComponentRemoving -= new ComponentEventHandler(this.OnComponentRemoving);
                }
            }
        }
        [
        DefaultValue(CHART_NOT_LINKED),
        Editor(typeof(DropDownEditor), typeof(UITypeEditor))
        ]
        public object Chart
        {
            get
            {
                ILinkedExtension extension1 = this.m_component as ILinkedExtension;
                object obj1 = (extension1 != null) ? extension1.Chart : null;
                // Returns the placeholder text instead of null, so the text also serves as the
                // DefaultValue shown in the grid.
                return (obj1 == null) ? (object) CHART_NOT_LINKED : (object) obj1;
            }
            set
            {
                ILinkedExtension extension1 = this.m_component as ILinkedExtension;
                if (extension1 != null)
                {
                    IComponentChangeService service1 = (IComponentChangeService) this.m_component.Site.GetService(typeof(IComponentChangeService));
                    // A string means the user picked the placeholder, so the link is cleared. The
                    // chart designer is refreshed before the unlink, while the old chart is still
                    // reachable.
                    if (value is string)
                    {
                        this.UpdateComponentDesigner();
                        extension1.Chart = null;
                    }
                    else
                    {
                        // A non-chart object becomes null through the "as" cast. The refresh runs
                        // after the link so the new chart's designer is the one refreshed.
                        extension1.Chart = value as Chart;
                        this.UpdateComponentDesigner();
                    }
                    if (service1 != null)
                    {
                        service1.OnComponentChanged(this.m_component, null, null, null);
                    }
                    // Rebuilds the property list so PreFilterProperties runs again and shows or
                    // hides properties to match the new link state.
                    TypeDescriptor.Refresh(this.m_component);
                    return;
                }
                else
                {
                    LinkedExtensionDesigner.ShowChartWarning(true);
                }
            }
        }
        private void UpdateComponentDesigner()
        {
            ILinkedExtension extension1 = this.m_component as ILinkedExtension;
            if (extension1 != null)
            {
                DravoTec.WinForms.Chart chart1 = extension1.Chart;
                if (chart1 != null)
                {
                    IDesignerHost host1 = ((IComponent) chart1).Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                    if (host1 != null)
                    {
                        IComponent component1 = chart1;
                        if (component1 != null)
                        {
                            IDesigner designer1 = host1.GetDesigner(component1);
                            if (designer1 != null)
                            {
                                // Invoked by name through reflection. A chart designer with no
                                // RefreshActionList method throws here.
                                designer1.GetType().InvokeMember("RefreshActionList", BindingFlags.InvokeMethod, null, designer1, new object[0]);
                            }
                        }
                    }
                }
            }
        }
        internal static void ShowChartWarning(bool linkFailed)
        {
            if (!linkFailed)
            {
                MessageBox.Show("No chart was found in your form.\nPlease drop a Chart from the Toolbox in order to use this extension at design-time.", "Warning ...", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                MessageBox.Show("A chart was found in your form but the extension can not attach to it.\nPlease close the project, re-open it and set the Chart property for this extension using the Property Editor.", "Warning ...", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        /// <summary>
        /// Creates a chart and an extension together and links them. The returned array always
        /// holds the chart first and the extension second.
        /// </summary>
        public static IComponent[] CreateComponentsCore(IDesignerHost host, Type extensionType)
        {
            IComponent chartComponent1 = null;
            IComponent extensionComponent1 = null;
            ITypeResolutionService service1 = (ITypeResolutionService) host.GetService(typeof(ITypeResolutionService));
            if (service1 != null)
            {
                // Assembly reference failures are swallowed, so creation goes on with whatever
                // references were added.
                try
                {
                    service1.ReferenceAssembly(typeof(Chart).Assembly.GetName());
                    string text1 = typeof(Chart).Assembly.GetName().Name;
                    Assembly assembly1 = Assembly.Load(text1 + ".Adornments");
                    service1.ReferenceAssembly(assembly1.GetName());
                    service1.ReferenceAssembly(extensionType.Assembly.GetName());
                }
                catch
                {
                }
            }
            // Types are resolved through the resolution service, when available, rather than typeof, so the
            // project's referenced copy is instantiated. Both types need a public parameterless
            // constructor.
            Type type1 = (service1 != null) ? service1.GetType(typeof(Chart).FullName) : typeof(Chart);
            chartComponent1 = (IComponent) type1.GetConstructor(Type.EmptyTypes).Invoke(null);
            extensionType = (service1 != null) ? service1.GetType(extensionType.FullName) : extensionType;
            extensionComponent1 = (IComponent) extensionType.GetConstructor(Type.EmptyTypes).Invoke(null);
            try
            {
                Type type2 = extensionType;
                string text2 = CHART_PROPERTY;
                BindingFlags flags1 = BindingFlags.SetProperty;
                IComponent component1 = extensionComponent1;
                object[] objArr1 = new object[] { chartComponent1 };
                // Sets the extension's Chart property by reflection. Any failure shows the
                // link-failed warning, but both components are still added and returned.
                type2.InvokeMember(text2, flags1, null, component1, objArr1);
            }
            catch
            {
                ShowChartWarning(true);
            }
            if (host.Container != null)
            {
                // The chart is added before the extension.
                host.Container.Add(chartComponent1);
                host.Container.Add(extensionComponent1);
            }
            return new IComponent[] { chartComponent1, extensionComponent1 };
        }
    }
}
