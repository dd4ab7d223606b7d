/*
 * Supplies the property-grid drop-down editing for chart properties. ExternalEditor picks a list
 * control by the edited property's name, has it fill itself from the current value, shows it
 * through the Windows Forms editor service, and then asks it for the chosen value. Each list
 * control derives from ListDropDown, which closes the drop-down as soon as the list selection
 * changes, and implements IExternalEditor, so Init runs before the drop-down opens and
 * GetCurrentValue runs after it closes. For border and background lists, the result is a type name
 * that ExternalEditor adapts to the host product, loads and instantiates. CfxCollectionEditor
 * separately writes edited collection items back through reflection and tells the designer about
 * the change.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using System.Drawing;
using System.Reflection;
using System.ComponentModel.Design;

namespace DravoTec.Designer
{
    /// <summary>
    /// Shared drop-down editor for several chart properties; which list is shown depends only on
    /// the property's name.
    /// </summary>
    public sealed class ExternalEditor : UITypeEditor
    {
        public ExternalEditor() : base()
        {
        }

        #region Boilerplate for all chart types

        /// <summary>
        /// Yields null when the control does not implement IExternalEditor, which makes EditValue
        /// fall back to the base editor.
        /// </summary>
        private IExternalEditor ObjectExternalEditor(object o)
        {
            return o as IExternalEditor;
        }

        /// <summary>
        /// Any missing context, instance, provider or editor service returns the value unchanged,
        /// so the property is left as it was.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context == null)
            {
                return value;
            }

            if (context.Instance == null)
            {
                return value;
            }

            if (provider == null)
            {
                return value;
            }

            IWindowsFormsEditorService edSvc = provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (edSvc == null)
            {
                return value;
            }

            PropertyDescriptor pd = context.PropertyDescriptor;
            Control ctrlUi = null;
            string aTypeName = pd.Name;

            // Matching is on the property name, so any property with one of these names gets the
            // list; an unknown name leaves ctrlUi null and falls through to the base editor.
            switch (aTypeName)
            {
                case "Border":
                    ctrlUi = new BorderEditor();
                    break;
                case "Background":
                    ctrlUi = new BackgroundEditor();
                    break;
                case "Gallery":
                case "GalleryAttributes":
                    ctrlUi = new GalleryEditor();
                    break;
                case "Palette":
                    ctrlUi = new SchemeEditor();
                    break;
                case "RenderFormat":
                    ctrlUi = new WriterEditor();
                    break;
            }

            if (ctrlUi == null)
            {
                return base.EditValue(context, provider, value);
            }

            IExternalEditor iExternEditor = ObjectExternalEditor(ctrlUi);
            if (iExternEditor == null)
            {
                return base.EditValue(context, provider, value);
            }

            // Init must fill and select the list before DropDownControl shows it; DropDownControl
            // blocks until the drop-down closes, after which GetCurrentValue reads the final
            // selection.
            iExternEditor.Init(context, edSvc, value);
            ctrlUi.Visible = true;
            edSvc.DropDownControl(ctrlUi);
            object result = iExternEditor.GetCurrentValue(context, provider, value);

            // Border and Background lists return a namespace-qualified type name, or null when the
            // selection did not change, which keeps the existing object.
            if (aTypeName == "Border" || aTypeName == "Background")
            {
                if (result == null)
                {
                    return value;
                }

                string typeName = (string)result;
                IComponent iCompo = context.Instance as IComponent;
                ICustomTypeDescriptor icust = context.Instance as ICustomTypeDescriptor;
                string productName;
                string fullName = string.Empty;

                // The product name comes from the custom type descriptor's class name when there
                // is one, otherwise from the instance's runtime type.
                if (icust != null)
                {
                    productName = DesignerWizard.StripPrefix("DravoTec", icust.GetClassName());
                }
                else
                {
                    productName = DesignerWizard.ResolveDesignerName("DravoTec", context.Instance.GetType());
                }

                // The list returns WinForms type names; for another product such as WebForms,
                // every "WinForms" in the name is replaced so the type is taken from that
                // product's assembly.
                if (productName != "WinForms")
                {
                    typeName = typeName.Replace("WinForms", productName);
                }

                // The instance must be a sited component here, since its site supplies the type
                // resolution service and its assembly is passed to the loader.
                ITypeResolutionService tpi = (ITypeResolutionService)iCompo.Site.GetService(typeof(ITypeResolutionService));

                if (tpi != null)
                {
                    // With a resolution service, the assembly name is the full name of the
                    // assembly that defines the resolved type.
                    fullName = tpi.GetType(typeName).Assembly.FullName;
                }
                else
                {
                    // Without a type resolution service the namespace is used as the assembly
                    // name, e.g. "DravoTec.WinForms.Adornments.ImageBorder" gives
                    // "DravoTec.WinForms.Adornments".
                    fullName = typeName.Substring(0, typeName.LastIndexOf('.'));
                }

                Type type = AssemblyLoader.LoadType(typeName, fullName, tpi, iCompo.GetType().Assembly);

                // The adornment type needs a public parameterless constructor; the new instance
                // replaces the old value rather than changing it.
                ConstructorInfo ci = type.GetConstructor(Type.EmptyTypes);
                result = ci.Invoke(null);
                // Refresh makes the property grid re-read the component's properties, since the
                // new adornment type can expose different sub-properties.
                TypeDescriptor.Refresh(iCompo);
            }

            return result;
        }//EditValue

        #endregion

        /// <summary>
        /// Lets the user resize the drop-down holding the list control.
        /// </summary>
        public override bool IsDropDownResizable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Drop-down style is offered only when there is an instance, the same condition EditValue
        /// checks before showing a list.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null && context.Instance != null)
            {
                return UITypeEditorEditStyle.DropDown;
            }
            return base.GetEditStyle(context);
        }

    }
    #region Base List Control used in all listbox type controls of design mode editors
    /// <summary>
    /// Base for the list editors: a borderless list box filling the control, and a selection change
    /// closes the drop-down.
    /// </summary>
    [ToolboxItem(false)]
    internal class ListDropDown : Control
    {
        /// <summary>
        /// Filled by each derived Init; the items and their order determine what GetCurrentValue
        /// returns.
        /// </summary>
        protected ListBox listBox;
        /// <summary>
        /// Stays null until StartDropDown, so selection changes made earlier do not try to close
        /// anything.
        /// </summary>
        protected IWindowsFormsEditorService editorService;
        /// <summary>
        /// Index selected at Init time; GetCurrentValue compares against it to tell whether the
        /// user changed anything, and -1 means nothing matched.
        /// </summary>
        protected int selectedIndex;

        /// <summary>
        /// Sorted sets the list box's sorting; a derived Init may change it again before adding
        /// items.
        /// </summary>
        public ListDropDown(bool Sorted)
        {
            // Create a list box.
            listBox = new ListBox();

            // Controls the parents for this ControlList.
            listBox.Parent = this;

            // Make sure the ListBox is visible to the user.
            listBox.Visible = true;

            // Dock the list box to fill the entire ListDropDown Window.
            listBox.Dock = DockStyle.Fill;

            // Make sure there is no blank area in the ListBox.
            listBox.IntegralHeight = false;

            // Remove Border
            listBox.BorderStyle = System.Windows.Forms.BorderStyle.None;

            listBox.Sorted = Sorted;
        }//ListDropDown

        /// <summary>
        /// Closing on every selection change means one click both picks an item and ends the edit,
        /// returning control to EditValue.
        /// </summary>
        internal void OnListSelectionChanged(object sender, EventArgs e)
        {
            //editorService holds the service object responsible for displaying drop-down controls.
            //It is necessary to call the CloseDropDown method of this service object to close the list box
            //after a selection has been made.
            if (editorService != null)
            {
                editorService.CloseDropDown();
            }
        }//OnListSelectionChanged


        /// <summary>
        /// Called last in each Init, so the initial SelectedIndex assignment happens before the
        /// handler is attached and does not close the drop-down at once.
        /// </summary>
        protected bool StartDropDown(ITypeDescriptorContext context,
            IWindowsFormsEditorService editorService, object value)
        {
            // Save value of editorService indicating this is the service
            // responsible for showing the UI (the ListBox).
            this.editorService = editorService;

            // EventHandler for ListBox, since actual object edited is the ListBox.
            listBox.SelectedIndexChanged += new System.EventHandler(OnListSelectionChanged);

            // Provide a return value indicating success of setup.
            this.Height = listBox.ItemHeight * listBox.Items.Count + 10;
            return true;
        }//StartDropDown
    }
    #endregion
    #region Adornments
    /// <summary>
    /// Offers the two border kinds; the chosen one is returned as a type name that EditValue
    /// instantiates.
    /// </summary>
    internal sealed class BorderEditor : ListDropDown, IExternalEditor
    {
        public BorderEditor() : base(false)
        {
        }

        bool IExternalEditor.Init(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value)
        {
           // Add items to the list box of this ControlList.
            selectedIndex = listBox.Items.Add("Simple Border");

            int imageIndex = listBox.Items.Add("Image Skin");
            if (value.GetType().Name == "ImageBorder")
                selectedIndex = imageIndex;

            // Select item in the list because the existing value was passed in.
            listBox.SelectedIndex = selectedIndex;

            // Return True to indicate things have been set up ok.
            return base.StartDropDown(context, edSvc, value);
        }//Init

        /// <summary>
        /// Null means the selection is unchanged and EditValue keeps the existing border; otherwise
        /// the name is always in the WinForms namespace and adapted later.
        /// </summary>
        object IExternalEditor.GetCurrentValue(ITypeDescriptorContext context, IServiceProvider provider, object value) 
        {
            if (selectedIndex == listBox.SelectedIndex)
                return null;

            string itemStr = (string)listBox.SelectedItem;

            if (itemStr == "Image Skin")
            {
                return "DravoTec.WinForms.Adornments.ImageBorder";

            }
            else
            {
                return "DravoTec.WinForms.Adornments.SimpleBorder";

            }//if
        }//GetCurrentValue
    }//BorderEditor
    #endregion
    #region Chart3D Background
    /// <summary>
    /// Offers the three background kinds, matched to the current value by its runtime type name.
    /// </summary>
    internal sealed class BackgroundEditor : ListDropDown, IExternalEditor
    {
        public BackgroundEditor() : base(false)
        {
        }

        bool IExternalEditor.Init(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value)
        {
            // Add items to the list box of this ControlList.
            this.selectedIndex = this.listBox.Items.Add("Solid Color");

            int GradientIndex = listBox.Items.Add("Gradient");
            int ImageIndex = listBox.Items.Add("Image");

            if (value.GetType().Name == "GradientBackground")
            {
                this.selectedIndex = GradientIndex;
            }

            if (value.GetType().Name == "ImageBackground")
            {
                this.selectedIndex = ImageIndex;
            }

            // Select item in the list because the existing value was passed in.
            listBox.SelectedIndex = this.selectedIndex;

            // Return True to indicate things have been set up ok.
            return base.StartDropDown(context, edSvc, value);
        }//Init

        /// <summary>
        /// Null signals no change; any item other than Gradient or Image maps to the solid
        /// background type.
        /// </summary>
        object IExternalEditor.GetCurrentValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (this.selectedIndex == listBox.SelectedIndex)
                return null;

            string itemStr = (string)listBox.SelectedItem;

            if (itemStr == "Gradient")
            {
                return "DravoTec.WinForms.Adornments.GradientBackground";
            }
            else if (itemStr == "Image")
            {
                return "DravoTec.WinForms.Adornments.ImageBackground";
            }
            else
            {
                return "DravoTec.WinForms.Adornments.SolidBackground";
            }//if
        }//GetCurrentValue
    }//BackgroundEditor
    #endregion
    #region Chart3dGalleryType
    /// <summary>
    /// Lists the names of the enum type declared by the instance's Gallery property, whether the
    /// edited property is Gallery or GalleryAttributes.
    /// </summary>
    internal sealed class GalleryEditor : ListDropDown, IExternalEditor
    {
        public GalleryEditor() : base(false)
        {
        }

        bool IExternalEditor.Init(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value)
        {

            object obj = context.Instance;
            Type type = obj.GetType();

            // The current selection is read from the instance's Gallery property through
            // reflection, not from the passed value.
            PropertyInfo pi = type.GetProperty("Gallery");            
            Type t = pi.PropertyType;
            
            string[] enumNames = Enum.GetNames(t);

            string name = pi.GetValue(obj, null).ToString();

            // Stays -1 if the current value's name matches none of the enum names, leaving the
            // list with nothing selected.
            selectedIndex = -1;
            foreach (string aName in enumNames)
            {
                int aIndex = listBox.Items.Add(aName);
                if (aName == name)
                    selectedIndex = aIndex;
            }

            // Select item in the list because the existing value was passed in.
            listBox.SelectedIndex = selectedIndex;

            // Return True to indicate things have been set up ok.
            return base.StartDropDown(context, edSvc, value);
        }//Init
        /// <summary>
        /// Parses the selected enum name back into a value of the Gallery property's enum type, or
        /// returns null when the selection is unchanged.
        /// </summary>
        object IExternalEditor.GetCurrentValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (selectedIndex == listBox.SelectedIndex)
                return null;
            else
            {
                object obj = context.Instance;
                Type type = obj.GetType();
                PropertyInfo pi = type.GetProperty("Gallery");
                Type t = pi.PropertyType;

                return Enum.Parse(t, listBox.SelectedItem.ToString());
            }//if
        }//GetCurrentValue
    }//GalleryEditor
    #endregion
    #region Writers
    /// <summary>
    /// Offers the built-in output writer names plus any custom writers listed in the registry, and
    /// returns the chosen name as a string.
    /// </summary>
    internal sealed class WriterEditor : ListDropDown, IExternalEditor
    {
        /// <summary>
        /// Original value, returned when the list has no selection.
        /// </summary>
        private string value_Before;
        /// <summary>
        /// Starts at Int32.MaxValue so that, before Init counts the built-in entries, no index is
        /// treated as a custom writer.
        /// </summary>
        private int ListCountBefore =  Int32.MaxValue;

        public WriterEditor() : base(false)
        { 
        }
        bool IExternalEditor.Init(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value)
        {
            ListBox.ObjectCollection items = listBox.Items;
            
            //Standard writer types
            items.Add("Auto");
            items.Add(".NET");
            items.Add("Image");

            //Store Standard writer types count ( included in list )
            ListCountBefore = items.Count;

            //Additional custom writers. Read Writer item names from registry.
            System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.InvariantCulture;
            // Custom writers are the subkeys of an OutputWriters key under the product's registry
            // path in the local machine hive; without that key only the built-in names appear.
            string subkey = String.Format( provider, @"{0}\OutputWriters", ProductInfo.RegistryPath );
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( subkey );
            if (key != null)
            {
                int SubkeyCount = key.SubKeyCount;
                string[] names = key.GetSubKeyNames();
                for (int i = 0; i < SubkeyCount; i++)
                {
                    items.Add(names[i]);
                }//for

                key.Close();
            }

            selectedIndex = -1;
            value_Before = (string)value;

            int itemIndex = 0;
            // Comparison ignores case, so a stored value "image" selects the Image entry; the
            // first match wins.
            foreach (string name in items)
            {
                if (string.Compare(name, value_Before, true) == 0)
                {
                    selectedIndex = itemIndex;
                    break;
                }
                itemIndex++;
            }

            listBox.SelectedIndex = selectedIndex;
            Height = 70;

            // Return True to indicate things have been set up ok.
            return this.StartDropDown(context, edSvc, value);
        }//Init

        /// <summary>
        /// Returns the selected name even when it equals the original; only an empty selection
        /// returns the original value.
        /// </summary>
        object IExternalEditor.GetCurrentValue(ITypeDescriptorContext context, IServiceProvider provider, object value) 
        {
            int currentIndex = listBox.SelectedIndex;

            //nothing selected
            if (currentIndex == -1)
                return value_Before;

            string writerName = (string)listBox.SelectedItem;

            // For a custom writer, the type resolution service adds a reference to the assembly
            // named after the writer, so the project can load it.
            if (currentIndex >= ListCountBefore && provider != null)
            {
                IComponent instance = null;
                // From a smart-tag action list, the edited component is the list's Component
                // rather than the instance itself.
                if (context.Instance is DesignerActionList)
                {
                    instance = ((DesignerActionList)context.Instance).Component;
                }
                else
                {
                    instance = context.Instance as IComponent;
                }

                if (instance != null)
                {
                    ITypeResolutionService trs = 
                        (ITypeResolutionService)instance.Site.GetService(typeof(ITypeResolutionService));
                    AssemblyName an = new AssemblyName("DravoTec.WebForms.Writer." + writerName);
                    trs.ReferenceAssembly(an);
                }
            }//If additional Writer

            return writerName;
        }
    }//WriterEditor
    #endregion 
    #region Palettes
    /// <summary>
    /// Offers a fixed list of palette names and returns the chosen name as a string.
    /// </summary>
    internal sealed class SchemeEditor: ListDropDown, IExternalEditor
    {
        public SchemeEditor() : base(true)
        {
        }

        bool IExternalEditor.Init(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value)
        {
            // Sorting requested in the constructor is turned off here, so the list keeps this
            // insertion order with Default first.
            listBox.Sorted = false;
            ListBox.ObjectCollection items = listBox.Items;

            items.Add("Default");
            items.Add("DravoTec6.DravoTec6");
            items.Add("DravoTec6.EarthTones");
            items.Add("DravoTec6.ModernBusiness");
            items.Add("DravoTec6.Alternate");
            items.Add("Nature.Sky");
            items.Add("Mesa.Mesa");
            items.Add("Nature.Adventure");
            items.Add("HighContrast.HighContrast");
            items.Add("DarkPastels.Pastels");
            items.Add("DarkPastels.AltPastels");
            items.Add("DravoTec5.DravoTec5");
            items.Add("Schemes.Colorful");
            items.Add("Schemes.Classic");
            items.Add("Schemes.Professional");
            items.Add("Schemes2.Autumn");
            items.Add("Schemes2.Oceanica");
            items.Add("Schemes2.Brown Sugar");
            items.Add("Schemes2.Slate");
            items.Add("Schemes3.Sand & Sky");
            items.Add("Schemes3.Rainy Day");
            items.Add("Schemes3.Snowy Pine");
            items.Add("Schemes3.Lilacs in Mist");
            items.Add("Schemes4.Mocha");
            items.Add("Schemes4.Black & Blue 1");
            


            // Defaults to Default at index 0 when the value matches no entry; matching is exact
            // and case-sensitive.
            selectedIndex = 0;
            int count = items.Count;
            for (int i = 0; i < count; ++i)
            {
                if ((string)items[i] == (string)value)
                {
                    selectedIndex = i;
                    break;
                }
            }

            // Select item in the list because the existing value was passed in.
            listBox.SelectedIndex = selectedIndex;
            Height = 160;

            // Return True to indicate things have been set up ok.
            return base.StartDropDown(context, edSvc, value);
        }//Init

        /// <summary>
        /// Returns the original value when the selection is unchanged, otherwise the selected
        /// palette name.
        /// </summary>
        object IExternalEditor.GetCurrentValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (selectedIndex == listBox.SelectedIndex)
                return value;
            else
            {
                return listBox.SelectedItem;
            }
        }//GetCurrentValue
    }//SchemeEditor
    #endregion 
    #region Setting of CFX collections chart elements
    /// <summary>
    /// Provides an editor for editing collections of Chart Elements.
    /// </summary>
    public sealed class CfxCollectionEditor : CollectionEditor
    {
        /// <summary>
        /// Runtime type of the edited collection; its Clear, Add and get_Item methods are found
        /// through reflection.
        /// </summary>
        Type cType;

        /// <summary>
        /// Creates a new instance of the CfxCollectionEditor class.
        /// </summary>
        public CfxCollectionEditor(System.Type type) : base(typeof(System.Collections.CollectionBase))
        {
            this.cType = type;
        }

        /// <summary>
        /// Clears the edited collection, adds all the items and notifies the designer of the change.
        /// </summary>
        protected override object SetItems(object editValue, Object[] value)
        {
            // Clearing first and then adding each item in order leaves the collection holding
            // exactly the editor's items, in the editor's order.
            MethodInfo clear = cType.GetMethod("Clear");
            clear.Invoke(editValue, new object[] { });

            MethodInfo mi = cType.GetMethod("Add");
            object[] p = new object[1];
            for (int i = 0; i < value.Length; ++i)
            {
                p[0] = value[i];
                mi.Invoke(editValue, p);
            }//for

            int lastdotpos = this.cType.FullName.LastIndexOf('.');
            // EndEdit is called through an interface in the Internal namespace beside the
            // collection type, e.g. "DravoTec.WinForms.SeriesList" gives
            // "DravoTec.WinForms.Internal.ICollectionEditable".
            String iceName = String.Format("{0}.Internal.ICollectionEditable", this.cType.FullName.Substring(0, lastdotpos));
            ChartDesignerHelpers.InvokeInterfaceMethod(editValue, iceName, "EndEdit", new object[] { });

            //Notify the designer so that the owning component is saved and redrawn
            if (Context == null)
                return editValue;

            // The designer is notified only when the context's instance is a component; the old
            // and new values passed are null.
            IComponent iCompo = Context.Instance as IComponent;
            if (iCompo == null)
                return editValue;

            IComponentChangeService service = iCompo.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (service == null)
                return editValue;

            service.OnComponentChanged(iCompo, Context.PropertyDescriptor, null, null);
            return editValue;
        }
        /// <summary>
        /// Gets the member type.
        /// </summary>
        protected override Type CreateCollectionItemType()
        {
            // The indexer's getter return type is taken as the item type the collection editor
            // creates and lists.
            MethodInfo mi = this.cType.GetMethod("get_Item");
            return mi.ReturnType;
        }

    }
    #endregion

}
