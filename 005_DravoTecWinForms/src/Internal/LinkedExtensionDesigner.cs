/*
 * Gives components that implement ILinkedExtension a design-time Chart property, and builds a
 * chart and extension pair for a designer host. Initialize stores the component and hooks
 * component removal; PreFilterProperties and the Chart property both read that stored component,
 * so neither finds an extension before Initialize runs. Setting Chart relinks, refreshes the chart
 * designer's action list, reports the change and refreshes the property grid. While no chart is
 * linked, the grid shows only Chart and a few base properties.
 */
using System;
using Chart = DravoTec.WinForms.Chart;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace DravoTec.WinForms.Internal
{
    public class LinkedExtensionDesigner : ComponentDesigner
    {
        /// <summary>
        /// This name is used as the grid key and is also set by reflection in CreateComponentsCore.
        /// It must therefore match the Chart property here and on extension types.
        /// </summary>
        const string CHART_PROPERTY = "Chart";
        /// <summary>
        /// The getter returns this text when unlinked, and the setter treats any string as a
        /// request to unlink.
        /// </summary>
        const string CHART_NOT_LINKED = "Select a Chart";
        private IComponent m_component;
        /// <summary>
        /// When false, PreFilterProperties keeps every property and only swaps in the designer's
        /// Chart entry.
        /// </summary>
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
            // These four entries are saved before any clearing, so they survive even when the list
            // is emptied. Any entry that is absent comes out null and is skipped below.
            PropertyDescriptor[] baseDescriptors = new PropertyDescriptor[] { (PropertyDescriptor) properties["Name"], (PropertyDescriptor) properties["DynamicProperties"], (PropertyDescriptor) properties["ID"], (PropertyDescriptor) properties["EnableViewState"] };
            ILinkedExtension extension = this.m_component as ILinkedExtension;
            // An extension with no chart, or a component that is not an extension, shows only
            // Chart and the saved entries.
            if (extension == null || extension.Chart == null)
            {
                properties.Clear();
            }
            // The designer's descriptor replaces the component's own. The grid then reads and
            // writes through the designer property with its drop-down editor.
            properties[CHART_PROPERTY] = TypeDescriptor.GetProperties(this).Find(CHART_PROPERTY, false);
            for (int i = 0; i < baseDescriptors.Length; i++)
            {
                PropertyDescriptor descriptor = baseDescriptors[i];
                if (descriptor != null)
                {
                    properties[descriptor.Name] = descriptor;
                }
            }
        }
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            IComponentChangeService changeService = (IComponentChangeService) this.GetService(typeof(IComponentChangeService));
            if (changeService != null)
            {
                changeService.ComponentRemoving += new ComponentEventHandler(this.OnComponentRemoving);
            }
            // PreFilterProperties and Chart find no extension until this field is set.
            this.m_component = component;
        }
        private void OnComponentRemoving(object sender, ComponentEventArgs e)
        {
            // This handler runs for every component removed. Only removing this extension or its
            // linked chart drops the link; when unlinked, Chart returns the placeholder string,
            // which no component equals.
            if (e.Component == this.m_component || e.Component == this.Chart)
            {
                // Null is not a string, so the setter's else branch sets the extension's chart to
                // null. UpdateComponentDesigner then finds no chart and does nothing.
                this.Chart = null;
                IComponentChangeService changeService = (IComponentChangeService) this.GetService(typeof(IComponentChangeService));
                if (changeService != null)
                {
                    // A new delegate for the same method and target compares equal, so this
                    // removes the earlier subscription.
                    changeService.ComponentRemoving -= new ComponentEventHandler(this.OnComponentRemoving);
                }
            }
        }
        /// <summary>
        /// With this default, resetting the property in the grid sets the placeholder string, which
        /// the setter treats as an unlink.
        /// </summary>
        [
        DefaultValue(CHART_NOT_LINKED),
        Editor(typeof(DropDownEditor), typeof(UITypeEditor))
        ]
        public object Chart
        {
            get
            {
                ILinkedExtension extension = this.m_component as ILinkedExtension;
                object chart = (extension != null) ? extension.Chart : null;
                return (chart == null) ? (object) CHART_NOT_LINKED : chart;
            }
            set
            {
                ILinkedExtension extension = this.m_component as ILinkedExtension;
                if (extension != null)
                {
                    IComponentChangeService changeService = (IComponentChangeService) this.m_component.Site.GetService(typeof(IComponentChangeService));
                    // The old chart's designer is refreshed before the link drops, since
                    // UpdateComponentDesigner acts only on the chart currently linked.
                    if (value is string)
                    {
                        this.UpdateComponentDesigner();
                        extension.Chart = null;
                    }
                    else
                    {
                        // A value that is neither a string nor a Chart becomes null here and also
                        // unlinks. The new chart's designer is refreshed after linking.
                        extension.Chart = value as Chart;
                        this.UpdateComponentDesigner();
                    }
                    if (changeService != null)
                    {
                        // Reports a change to the component as a whole, with no member or values,
                        // so the host records it as modified.
                        changeService.OnComponentChanged(this.m_component, null, null, null);
                    }
                    // The grid queries the properties again, which reruns PreFilterProperties and
                    // shows or hides the others for the new link state.
                    TypeDescriptor.Refresh(this.m_component);
                    return;
                }
                else
                {
                    // The component is not an ILinkedExtension, so the attach-failure warning is
                    // shown and nothing changes.
                    LinkedExtensionDesigner.ShowChartWarning(true);
                }
            }
        }
        /// <summary>
        /// The linked chart's designer is found through the chart's site. A method named
        /// RefreshActionList is then invoked on it by name, with no arguments.
        /// </summary>
        private void UpdateComponentDesigner()
        {
            ILinkedExtension extension = this.m_component as ILinkedExtension;
            if (extension != null)
            {
                DravoTec.WinForms.Chart chart = extension.Chart;
                if (chart != null)
                {
                    IDesignerHost host = ((IComponent) chart).Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                    if (host != null)
                    {
                        IDesigner designer = host.GetDesigner(chart);
                        if (designer != null)
                        {
                            designer.GetType().InvokeMember("RefreshActionList", BindingFlags.InvokeMethod, null, designer, new object[0]);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// False reports that no chart was found; true reports a chart that the extension could not
        /// attach to.
        /// </summary>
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
        /// Creates a new chart and a new instance of extensionType, links them and adds both to the
        /// host's container. They are returned in the order chart, then extension.
        /// </summary>
        public static IComponent[] CreateComponentsCore(IDesignerHost host, Type extensionType)
        {
            IComponent chartComponent = null;
            IComponent extensionComponent = null;
            ITypeResolutionService typeResolver = (ITypeResolutionService) host.GetService(typeof(ITypeResolutionService));
            if (typeResolver != null)
            {
                // References the chart assembly, one named after it with .Adornments, and the
                // extension's assembly. A failure skips the references after it but is swallowed,
                // and creation goes on.
                try
                {
                    typeResolver.ReferenceAssembly(typeof(Chart).Assembly.GetName());
                    string chartAssemblyName = typeof(Chart).Assembly.GetName().Name;
                    Assembly adornmentsAssembly = Assembly.Load(chartAssemblyName + ".Adornments");
                    typeResolver.ReferenceAssembly(adornmentsAssembly.GetName());
                    typeResolver.ReferenceAssembly(extensionType.Assembly.GetName());
                }
                catch
                {
                }
            }
            // Types are resolved through the resolution service, when available, rather than typeof, so the
            // project's referenced copy is instantiated. Both types need a public parameterless
            // constructor.
            Type chartType = (typeResolver != null) ? typeResolver.GetType(typeof(Chart).FullName) : typeof(Chart);
            chartComponent = (IComponent) chartType.GetConstructor(Type.EmptyTypes).Invoke(null);
            extensionType = (typeResolver != null) ? typeResolver.GetType(extensionType.FullName) : extensionType;
            extensionComponent = (IComponent) extensionType.GetConstructor(Type.EmptyTypes).Invoke(null);
            try
            {
                // The extension is linked by setting its Chart property by name. If that fails,
                // the warning is shown, but both components are still added and returned.
                extensionType.InvokeMember(CHART_PROPERTY, BindingFlags.SetProperty, null, extensionComponent, new object[] { chartComponent });
            }
            catch
            {
                ShowChartWarning(true);
            }
            // With no container, both components are returned without being added.
            if (host.Container != null)
            {
                host.Container.Add(chartComponent);
                host.Container.Add(extensionComponent);
            }
            return new IComponent[] { chartComponent, extensionComponent };
        }
    }
}
