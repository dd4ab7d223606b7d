#pragma warning disable 1591
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Drawing.Imaging;
#if net40plus
#endif
using System.Reflection;
using System.Resources;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Annotation;

namespace DravoTec.WinForms.Annotation
{
	[ToolboxItem(false), DefaultProperty("Chart"), Designer(typeof(LinkedExtensionDesigner))]
	public class Annotations : Component, IExtensionX, IPaintX, IPersistable, IMouseX, IKeyboardX, ILinkedExtension
	{
		const int VERSION = 0;

        private AnnotationList list;
        private AnnotationToolbarController toolbar;
        private ResourceSet resources;
        private Chart chart;
        private Bitmap measureBitmap;
        private Graphics measureGraphics;
        private MouseEventHandler mouseDownHandler;
        private MouseEventHandler mouseUpHandler;
        private MouseEventHandler mouseMoveHandler;
        private AnnotationEventHandler objectCreatedHandler;
        private EventHandler selectionChangedHandler;
        private EventHandler selectionDeletedHandler;
        private AnnotationEventHandler clickHandler;
        private AnnotationCommandEventHandler internalCommandHandler;
        private AnnotationCommandEventHandler userCommandHandler;

        public Annotations()
            : base()
        {
            this.list = new AnnotationList(this);
            this.toolbar = new AnnotationToolbarController(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (IDisposable obj in this.list)
                    obj.Dispose();

                this.list.Clear();
                this.list.Selection.Clear();

                if (this.resources != null)
                    this.resources.Dispose();

                if (this.toolbar != null)
                {
                    this.toolbar.ReleaseResources();
                    this.toolbar = null;
                }

                if (this.measureGraphics != null)
                {
                    this.measureGraphics.Dispose();
                    this.measureGraphics = null;
                }

                if (this.measureBitmap != null)
                {
                    this.measureBitmap.Dispose();
                    this.measureBitmap = null;
                }

                this.chart = null;
            }

            base.Dispose(disposing);
        }

        void IPersistable.Serialize(bool serializing, IPersistBase p)
        {
            int build = 0;
            int fileVersion = p.FileVersion;

            if ((p.Flags & ObjFlags.Design) != ObjFlags.Design)
                p.Serialize("_Build", ref build, build);

            p.FileVersion = build;
            if (((FileContents)p.FileContents & FileContents.Temporary) == FileContents.Temporary)
                this.list = (AnnotationList)p.Serialize("List", this.list, (string)null, ObjFlags.Persist | ObjFlags.CanCreate | ObjFlags.DeleteMissing);

            // Annotation v0
            p.Serialize("DefaultFillColor", ref this.list.FillColor);
            p.Serialize("DefaultBorderColor", ref this.list.BorderColor);
            p.Serialize("Enabled", ref this.list.UIEnabled, false);

            this.toolbar.SerializeState(serializing, p);

            p.FileVersion = fileVersion;
            if (!serializing)
                ((AnnotationListBase)this.list).Annotations = this;
        }

        internal Graphics MeasureGraphics
        {
            get
            {
                if (this.measureGraphics == null)
                {
                    this.measureBitmap = new Bitmap(1, 1);
                    this.measureGraphics = Graphics.FromImage(this.measureBitmap);
                }

                return this.measureGraphics;
            }
        }

        internal string GetObjectIndexText()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}", this.list.CurrentObjectIndex);
        }

        bool IExtensionX.Attach(IContainerX c)
        {
            if (c == null)
                this.toolbar.DetachFromContainer();
            else
                this.toolbar.AttachToContainer(c);

            this.chart = c as Chart;

            foreach (AnnotationObject obj in this.list)
                obj.SetOwner(this);

            return c == null;
        }

        ExtensionInfo IExtensionX.ExtensionInfo
        {
            get 
            {
                ExtensionInfo info = new ExtensionInfo();
                info.Name = "Annotation";
                info.Version = (short)VERSION;
                return info;
            }
        }

        bool IExtensionX.InitializeCommands(CommandCollection commands)
        {
            if (this.chart != null && this.list.UIEnabled)
                this.toolbar.AddToolBarCommand(commands);

            return false;
        }

        IUIObject IExtensionX.GetUIObjectFromString(string[] reference)
        {
            if (reference.Length != 1)
                return null;

            int index = Int32.Parse(reference[0]);
            return this.List[index];
        }

        bool IPaintX.PaintBackground(IGraphicsEx g, Rectangle rect, bool exporting, int plotAreaStart, int plotAreaEnd)
        {
            return false;
        }

        bool IPaintX.PaintBefore(IGraphicsEx g, Rectangle rect, bool exporting, int plotAreaStart, int plotAreaEnd)
        {
            this.list.PaintObjects(g, rect, exporting, true, plotAreaStart, plotAreaEnd);
            return false;
        }

        bool IPaintX.PaintAfter(IGraphicsEx g, Rectangle rect, bool exporting, int plotAreaStart, int plotAreaEnd)
        {
            this.list.PaintObjects(g, rect, exporting, false, plotAreaStart, plotAreaEnd);
            return false;
        }

        bool IPaintX.PaintRecalc(IGraphicsEx g, Rectangle rect, bool exporting)
        {
            return false;
        }

        bool IMouseX.MouseDown(MouseEventArgs e)
        {
            if (!this.list.UIEnabled)
            {
                if (e.Button != MouseButtons.Left)
                    return false;

                AnnotationObject ob = this.HitTest(e.X, e.Y);
                return this.FollowLink(ob, false);
            }

            this.OnMouseDown(e);

            Keys modifierKeys = Control.ModifierKeys;
            bool isVisible = false;

            if (e.Clicks > 1)
            {
                if (e.Button == MouseButtons.Left)
                    isVisible = this.EndCapture(e.X, e.Y, modifierKeys);
                else if (e.Button == MouseButtons.Right)
                    isVisible = this.HasSelection(e.X, e.Y, modifierKeys);
            }
            else
            {
                if (e.Button == MouseButtons.Left)
                    isVisible = this.HandleMouseDownSelect(e.X, e.Y, modifierKeys);
                else if (e.Button == MouseButtons.Right)
                    isVisible = this.FinishSelection(e.X, e.Y, modifierKeys);
            }

            return isVisible;
        }

        bool IMouseX.MouseUp(MouseEventArgs e)
        {
            if (!this.list.UIEnabled)
                return false;

            Keys modifierKeys = Control.ModifierKeys;
            bool isVisible = false;
            this.OnMouseUp(e);

            if (e.Button == MouseButtons.Left)
                isVisible = this.HandleMouseUpCreate(e.X, e.Y, modifierKeys);
            else if (e.Button == MouseButtons.Right)
                isVisible = this.BeginModify(e.X, e.Y, modifierKeys);

            return isVisible;
        }

        bool IMouseX.MouseMove(MouseEventArgs e)
        {
            AnnotationObject ob = this.HitTest(e.X, e.Y);

            if (!this.list.UIEnabled || (ob != null && !ob.AllowModify && !ob.AllowMove))
            {
                if (!this.FollowLink(ob, true))
                    return false;

                this.SetHandCursor();
                return true;
            }

            this.OnMouseMove(e);

            Keys modifierKeys = Control.ModifierKeys;

            if (!this.list.HandleMouseMove(new Point(e.X, e.Y), (modifierKeys & Keys.Shift) == Keys.Shift))
                return false;

            return true;
        }

        private void SetHandCursor()
        {
            try
            {
                ((Control)Container.Window).Cursor = Cursors.Hand;
            }
            catch (System.Security.SecurityException)
            {
            }

            return;
        }

        internal bool HandleMouseDownSelect(int X, int Y, Keys modifierKeys)
        {
            Point Location = Point.Empty;
            AnnotationObject ob = null;

            Location = new Point(X, Y);
            if (this.list.HoveredObject != null && (this.list.HitState & HitFlag.Capture) == HitFlag.Capture)
            {
                this.list.HoveredObject.HitTestPoint(X, Y);

                Point pt;
                this.list.DragStartPoint = pt = Location;
                this.list.LastMousePoint = pt;

                return true;
            }

            ob = this.list.AddNewObject(this.list.AnnotationType, X, Y, 0, 0);
            if (ob != null)
            {
                this.list.HoveredObject = ob;
                this.list.HitState = HitFlag.Select | HitFlag.BoundsAll | HitFlag.Modify;
                this.list.HitState |= this.list.HoveredObject.HitTestPoint(X, Y);
            }
            else
            {
                AnnotationObject hovered = this.list.HoveredObject;
                if (hovered != null && !hovered.AllowModify && !hovered.AllowMove && this.FollowLink(hovered, false))
                    return true;
            }

            if (this.list.HandleMouseDown(Location, modifierKeys == Keys.Shift))
                return true;

            if ((modifierKeys & Keys.Shift) != Keys.Shift)
            {
                this.list.DeselectAll();
                this.OnSelectionChanged(EventArgs.Empty);
                this.toolbar.UpdateCommandStates();
            }

            return false;
        }

        internal bool HandleMouseUpCreate(int X, int Y, Keys modifierKeys)
        {
            Point Location = new Point(X, Y);

            if (this.list.HandleMouseUp(Location, modifierKeys == Keys.Shift))
            {
                if (this.list.AnnotationType != null)
                    this.OnObjectCreated(new AnnotationEventArgs(this.list.HoveredObject));

                this.OnSelectionChanged(EventArgs.Empty);
                this.list.AnnotationType = null;
                this.toolbar.UpdateCommandStates();
                return true;
            }

            return false;
        }

        internal bool FinishSelection(int X, int Y, Keys modifierKeys)
        {
            if (this.list.HoveredObject == null)
                return false;

            if ((this.list.HitState & HitFlag.Modify) != HitFlag.Modify)
                return false;

            this.list.SelectObject(this.list.HoveredObject, (modifierKeys & Keys.Shift) == Keys.Shift, true);

            this.OnSelectionChanged(EventArgs.Empty);

            return true;
        }

        internal bool BeginModify(int X, int Y, Keys modifierKeys)
        {
            Point p = Point.Empty;

            if (this.list.HoveredObject == null)
                return false;

            if ((this.list.HitState & HitFlag.Modify) == 0)
                return false;

            p.X = X;
            p.Y = Y;

            this.toolbar.ShowContextMenu(p, Mode.Option9);
            this.toolbar.UpdateCommandStates();

            return true;
        }

        internal bool EndCapture(int X, int Y, Keys modifierKeys)
        {
            if ((this.list.HitState & HitFlag.Capture) == HitFlag.Capture)
            {
                this.list.HitState &= ~HitFlag.Capture;

                this.HandleMouseUpCreate(X, Y, modifierKeys);
                return true;
            }

            return this.FollowLink(this.list.HoveredObject, false);
        }

        internal bool HasSelection(int X, int Y, Keys modifierKeys)
        {
            if (this.list.HoveredObject != null)
                return true;

            return false;
        }

        private bool FollowLink(AnnotationObject ob, bool browserTarget)
        {
            Link l = (ob != null ? ob.Link : null);
            if (l != null && !((ILink)l).IsEmpty)
            {
                this.Container.NavigateToHyperlink((ILink)l, browserTarget);
                return true;
            }

            return false;
        }

        bool IKeyboardX.KeyDown(KeyEventArgs e)
        {
            if (!this.list.UIEnabled)
                return false;

            Keys keyData = e.KeyData;
            Keys keys = e.KeyCode;
            bool control = false;

            System.Drawing.Point Location = Point.Empty;
            AnnotationObject ob;
            Control window;

            if ((keyData & Keys.Control) != 0)
                control = true;

            switch (keys)
            {
                case Keys.Escape:
                    Location.X = Location.Y = 0;
                    if (!this.list.ProcessPointer(Location, false, true))
                        return false;
                    return true;

                case Keys.Insert:
                    window = (Control)Container.Window;
                    Location = window.PointToClient(Control.MousePosition);
                    if ((ob = this.list.AddNewObject(this.list.AnnotationType, Location.X, Location.Y, 50, 50)) != null)
                    {
                        this.OnObjectCreated(new AnnotationEventArgs(ob));
                        this.list.SelectObject(ob, false, false);
                        this.OnSelectionChanged(EventArgs.Empty);
                        this.toolbar.UpdateCommandStates();
                    }
                    return true;

                case Keys.Delete:
                    if (this.list.DeleteSelection())
                    {
                        this.OnSelectionDeleted(EventArgs.Empty);
                        this.toolbar.UpdateCommandStates();
                        return true;
                    }
                    break;

                case Keys.C:
                    if (control)
                        this.list.CopySelection();
                    break;

                case Keys.V:
                    if (control)
                        this.list.PasteSelection();
                    break;

                case Keys.X:
                    if (control)
                    {
                        this.list.CopySelection();
                        this.list.DeleteSelection();
                        this.OnSelectionDeleted(EventArgs.Empty);
                    }
                    break;
            }

            return false;
        }

        bool IKeyboardX.KeyUp(KeyEventArgs e)
        {
            return false;
        }

        bool IKeyboardX.SetFocus(bool state)
        {
            return false;
        }


        internal static string GetResourceName(string t_strResource)
        {
            return (typeof(Annotations).Namespace + "." + t_strResource);
        }

        internal static ResourceManager CreateResourceManager(string t_strResource, Type t_tCultureType)
        {
            return new ResourceManager(GetResourceName(t_strResource), typeof(Annotations).Assembly, t_tCultureType);
        }

        internal ResourceSet GetResourceSet(string t_strResource, Type t_tCultureType)
        {
            ResourceManager l_rm = CreateResourceManager(t_strResource, t_tCultureType);
            return l_rm.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
        }

        internal void EnsureResources()
        {
            if (this.resources == null)
            {
                this.resources = this.GetResourceSet("Strings", (System.Type)null);
            }
        }

        internal string GetLocalizedString(string t_strID)
        {
            if (this.resources == null)
            {
                this.EnsureResources();
            }

            return this.resources.GetString(t_strID);
        }


        //Internal

        internal IContainerX Container
        {
            get
            {
                return this.chart;
            }
        }

        internal bool HasEvent
        {
            get { return clickHandler != null; }
        }

        [Browsable(false)]
        public Chart Chart
        {
            get
            {
                return chart;
            }
            set
            {
                if (chart != value)
                {
                    if (chart != null)
                        chart.Extensions.Remove(this);

                    if (value != null)
                        value.Extensions.Add(this);
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Type NewObjectType
        {
            get
            {
                return this.list.AnnotationType;
            }
            set
            {
                this.list.AnnotationType = value;
                this.toolbar.UpdateCommandStates();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AnnotationList List
        {
            get
            {
                return this.list;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AnnotationListBase SelectionList
        {
            get
            {
                return this.list.Selection;
            }
        }

        [DefaultValue(false)]
        public bool EnableUI
        {
            get
            {
                return this.list.UIEnabled;
            }
            set
            {
                this.list.UIEnabled = value;
                this.toolbar.UpdateCommandStates();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ToolBar ToolBar
        {
            get
            {
                return this.toolbar.GetToolBar();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CommandCollection Commands
        {
            get
            {
                return this.toolbar.GetCommands();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color DefaultFillColor
        {
            get
            {
                return this.list.FillColor;
            }
            set
            {
                this.list.FillColor = value;
                this.toolbar.UpdateCommandStates();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color DefaultBorderColor
        {
            get
            {
                return this.list.BorderColor;
            }
            set
            {
                this.list.BorderColor = value;
                this.toolbar.UpdateCommandStates();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsDirty
        {
            get
            {
                return ((AnnotationListBase)this.list).modified;
            }
            set
            {
                ((AnnotationListBase)this.list).modified = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AnnotationObject HitTest(int x, int y)
        {
            HitFlag hitFlag = HitFlag.NoHit;
            return this.List.HitTestObject(new Point(x, y), ref hitFlag);
        }



        //Events

        public event MouseEventHandler MouseDown
        {
            add
            {
                mouseDownHandler += value;
            }
            remove
            {
                mouseDownHandler -= value;
            }
        }

        public event MouseEventHandler MouseUp
        {
            add
            {
                mouseUpHandler += value;
            }
            remove
            {
                mouseUpHandler -= value;
            }
        }

        public event MouseEventHandler MouseMove
        {
            add
            {
                mouseMoveHandler += value;
            }
            remove
            {
                mouseMoveHandler -= value;
            }
        }

        public event AnnotationEventHandler ObjectCreated
        {
            add
            {
                objectCreatedHandler += value;
            }
            remove
            {
                objectCreatedHandler -= value;
            }
        }

        public event EventHandler SelectionChanged
        {
            add
            {
                selectionChangedHandler += value;
            }
            remove
            {
                selectionChangedHandler -= value;
            }
        }

        public event EventHandler SelectionDeleted
        {
            add
            {
                selectionDeletedHandler += value;
            }
            remove
            {
                selectionDeletedHandler -= value;
            }
        }

        private event AnnotationEventHandler Click
        {
            add
            {
                clickHandler += value;
            }
            remove
            {
                clickHandler -= value;
            }
        }

        public event AnnotationCommandEventHandler InternalCommand
        {
            add
            {
                internalCommandHandler += value;
            }
            remove
            {
                internalCommandHandler -= value;
            }
        }

        public event AnnotationCommandEventHandler UserCommand
        {
            add
            {
                userCommandHandler += value;
            }
            remove
            {
                userCommandHandler -= value;
            }
        }

        protected internal virtual void OnMouseDown(MouseEventArgs e)
        {
            if (mouseDownHandler != null)
            {
                mouseDownHandler(this, e);
            }
        }

        protected internal virtual void OnMouseUp(MouseEventArgs e)
        {
            if (mouseUpHandler != null)
            {
                mouseUpHandler(this, e);
            }
        }

        protected internal virtual void OnMouseMove(MouseEventArgs e)
        {
            if (mouseMoveHandler != null)
            {
                mouseMoveHandler(this, e);
            }
        }

        protected internal virtual void OnObjectCreated(AnnotationEventArgs e)
        {
            if (objectCreatedHandler != null)
            {
                objectCreatedHandler(this, e);
            }
        }

        protected internal virtual void OnSelectionChanged(EventArgs e)
        {
            if (selectionChangedHandler != null)
            {
                selectionChangedHandler(this, e);
            }
        }

        protected internal virtual void OnSelectionDeleted(EventArgs e)
        {
            if (selectionDeletedHandler != null)
            {
                selectionDeletedHandler(this, e);
            }
        }

        protected internal virtual void OnInternalCommand(AnnotationCommandEventArgs e)
        {
            if (internalCommandHandler != null)
            {
                internalCommandHandler(this, e);
            }
        }

        protected internal virtual void OnUserCommand(AnnotationCommandEventArgs e)
        {
            if (userCommandHandler != null)
            {
                userCommandHandler(this, e);
            }
        }

        protected internal virtual void OnClick(AnnotationEventArgs e)
        {
            if (clickHandler != null)
            {
                clickHandler(this, e);
            }
        }
    }
}
