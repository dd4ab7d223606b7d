/*
 * Keeps an ordered list of annotation objects that paints them, edits a shared selection and turns
 * mouse input into moves and resizes. PaintObjects runs one pass per PaintBefore value: it scales
 * geometry to the target DPI, shifts anchored objects when the client or plot area changed since
 * the last paint, and draws handles only in the second pass. Mouse input depends on shared state:
 * HandleMouseMove hit-tests and fills HoveredObject and HitState, HandleMouseDown starts tracking
 * from that state, later moves apply uncommitted offsets, and HandleMouseUp or ProcessPointer
 * commits or cancels them. Grouping, z-order changes and clipboard copy and paste all work through
 * Selection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// Represents an Annotation list as a collection in an Annotation object.
	/// </summary>
	public class AnnotationList : AnnotationListBase, IPersistable
	{
		/// <summary>
		/// Initializes a new instance of the AnnotationList class.
		/// </summary>
		/// <param name="annotations">The Annotations collection.</param>
		public AnnotationList(Annotations annotations) : base(annotations)
		{
			// AddNewObject copies these two colors into each new object, and SetPaletteColor
			// replaces them.
			this.FillColor = Color.Transparent;
			this.BorderColor = Color.Black;
			this.ActiveObject = null;
			this.HoveredObject = null;
			this.isTracking = false;
			this.AnnotationType = null;

			// HandleMouseMove indexes this table with the low four bits of HitState, so the order
			// of entries sets which cursor each hit result shows.
			this.cursors = new System.Windows.Forms.Cursor[8];
			this.cursors[0] = System.Windows.Forms.Cursors.Arrow;
			this.cursors[1] = System.Windows.Forms.Cursors.SizeAll;
			this.cursors[2] = System.Windows.Forms.Cursors.SizeWE;
			this.cursors[3] = System.Windows.Forms.Cursors.SizeNS;
			this.cursors[4] = System.Windows.Forms.Cursors.SizeNWSE;
			this.cursors[5] = System.Windows.Forms.Cursors.SizeNESW;
			this.cursors[6] = System.Windows.Forms.Cursors.Cross;
			this.cursors[7] = System.Windows.Forms.Cursors.IBeam;

			// Selection shares the list's Annotations owner, and the Annotations setter keeps the
			// two in step.
			this.Selection = new SelectionList(annotations);

			this.paintedBounds = Rectangle.Empty;
			this.DefaultAttachMode = AttachMode.Point;

			// While this stays false, PaintObjects draws no selection handles.
			this.UIEnabled = false;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationList"/> class.
        /// </summary>
        public AnnotationList(): this(null)
        {
        }

		/// <summary>
		/// Resolved through the owning Annotations and null without one, so painting, mouse
		/// handling and clipboard methods, which use it unchecked, need an owner to be set.
		/// </summary>
		private IContainerX Container
		{
			get
			{
				if (Annotations != null)
					return Annotations.Container;
				return null;
			}
		}

		internal override Annotations Annotations
		{
			get
			{
				return base.Annotations;
			}

			set
			{
				// Selection gets the same owner so both collections resolve the same container.
				base.Annotations = value;
				Selection.Annotations = value;
			}
		}

		/// <summary>
		/// Gets the index of the current object for the Annotation list.
		/// </summary>
		public int CurrentObjectIndex
		{
			get
			{
				// During PaintObjects this is the position of the annotation being processed,
				// counting those skipped by the PaintBefore test; after a full pass it equals
				// Count - 1.
				return this.currentObjectIndex;
			}
		}

		internal void PaintObjects(IGraphicsEx graphics, Rectangle clientRect, bool suppressHandles, bool paintBefore, int targetDpiX, int targetDpiY
		)
		{
			Rectangle bounds, visible;
			Rectangle plotArea, area;
			Rectangle previousArea, scaledClient, scaledPlotArea, currentArea;
			Rectangle scaledLastClient, scaledLastPlotArea;

			Point targetDpi, screenDpi;

			int targetX = 0;
			int targetY = 0;
			int screenX = 0;
			int screenY = 0;
			// With an explicit target DPI, the screen DPI comes from a temporary container
			// Graphics, and rectangles are converted from screen to target DPI below.
			if (targetDpiX != 0 && targetDpiY != 0)
			{
				Graphics screen = this.Container.CreateGraphics();
				screenX = (int)screen.DpiX;
				screenY = (int)screen.DpiY;
				targetX = targetDpiX;
				targetY = targetDpiY;
				screen.Dispose();
			}
			else
			{
				// Without a target DPI, screen and target DPI are both taken from the Graphics
				// being drawn on.
				screenX = targetX = (int)graphics.Graphics.DpiX;
				screenY = targetY = (int)graphics.Graphics.DpiY;
			}

			targetDpi = new Point(targetX, targetY);
			screenDpi = new Point(screenX, screenY);

			// Rebuilt as the union of the bounds of every object painted with a non-empty
			// clientRect.
			this.paintedBounds = Rectangle.Empty;

			// An empty clientRect paints every object with no clipping and no visibility test.
			bool isEmpty = clientRect.IsEmpty;

			plotArea = this.Container.PlotArea;

			// Kept so the clip can be restored after each plot-area-only object is drawn inside
			// plotClip.
			System.Drawing.Region oldClip = graphics.Clip;
			System.Drawing.Region plotClip = new Region(plotArea);
			// Before the first paint lastClientRect is empty, so no change is reported and no
			// anchoring is applied.
			bool clientChanged = this.lastClientRect.IsEmpty ? false : !clientRect.Equals(this.lastClientRect);
			bool plotAreaChanged = this.lastClientRect.IsEmpty ? false : !plotArea.Equals(this.lastClientRect);
			scaledClient = clientRect;
			scaledPlotArea = plotArea;
			scaledLastClient = this.lastClientRect;
			scaledLastPlotArea = this.lastPlotArea;
			GeometryHelpers.ScaleRectangle(ref scaledClient, screenDpi, targetDpi);
			GeometryHelpers.ScaleRectangle(ref scaledPlotArea, screenDpi, targetDpi);
			GeometryHelpers.ScaleRectangle(ref scaledLastClient, screenDpi, targetDpi);
			GeometryHelpers.ScaleRectangle(ref scaledLastPlotArea, screenDpi, targetDpi);
			// Starts at -1 so the first increment yields index 0.
			this.currentObjectIndex = -1;
			foreach (AnnotationObject annotation in this)
			{
				this.currentObjectIndex++;
				// Each object is handled only in the pass whose paintBefore matches its own
				// PaintBefore.
				if (annotation.PaintBefore != paintBefore)
					continue;
				bool plotAreaOnly = annotation.PlotAreaOnly;
				if (plotAreaOnly)
				{
					area = plotArea;
					currentArea = scaledPlotArea;
					// Plot area expressed relative to the client origin, matching how lastPlotArea
					// is stored at the end.
					currentArea.Offset(-scaledClient.X, -scaledClient.Y);
					previousArea = scaledLastPlotArea;
				}
				else
				{
					area = clientRect;
					currentArea = scaledClient;
					previousArea = scaledLastClient;
				}
				bool changed = plotAreaOnly ? plotAreaChanged : clientChanged;
				// Only objects with AttachStatus 0 are re-anchored and shifted into client
				// coordinates; others are painted where they are.
				if (annotation.AttachStatus == 0)
				{
					AnchorStyles anchor = annotation.Anchor;
					if (changed)
					{
						// An unanchored object stays centred: if the area grows from 400 to 500
						// wide, Left increases by 50.
						if (anchor == AnchorStyles.None)
						{
							annotation.Top += (currentArea.Height - previousArea.Height) / 2;
							annotation.Left += (currentArea.Width - previousArea.Width) / 2;
						}
						else
						{
							// Right with Left stretches the width by the growth; Right alone
							// shifts Left by it. Growing by 100 adds 100 to Width or to Left
							// respectively.
							if ((anchor & AnchorStyles.Right) != 0)
							{
								if ((anchor & AnchorStyles.Left) != 0)
									annotation.Width += currentArea.Width - previousArea.Width;
								else
									annotation.Left += currentArea.Width - previousArea.Width;
							}
							if ((anchor & AnchorStyles.Bottom) != 0)
							{
								if ((anchor & AnchorStyles.Top) != 0)
									annotation.Height += currentArea.Height - previousArea.Height;
								else
									annotation.Top += currentArea.Height - previousArea.Height;
							}
							// A plot area can move inside the client, so left- or top-anchored
							// objects follow its origin.
							if (plotAreaOnly)
							{
								if ((anchor & AnchorStyles.Left) != 0)
									annotation.Left += currentArea.Left - previousArea.Left;
								if ((anchor & AnchorStyles.Top) != 0)
									annotation.Top += currentArea.Top - previousArea.Top;
							}
						}
					}
					// Stored positions are relative to the client origin; this moves them to
					// absolute coordinates for drawing and the matching MoveBy below moves them
					// back.
					annotation.MoveBy(scaledClient.Left, scaledClient.Top);
				}
				// When ResizeTo reports a change, the saved bounds are restored after drawing so
				// the DPI scaling lasts only for this paint.
				bool resized = annotation.ResizeTo(targetDpi, screenDpi);
				if (isEmpty)
				{
					annotation.PaintWithContext(graphics);
				}
				else
				{
					bounds = annotation.Bounds;
					this.paintedBounds = Rectangle.Union(this.paintedBounds, bounds);
					// Plot-area-only objects are clipped so their drawing stays inside the plot
					// area.
					if (plotAreaOnly)
						graphics.Clip = plotClip;
					visible = Rectangle.Intersect(area, bounds);
					// Objects whose visible part inside their area has zero area are not drawn.
					if (!GeometryHelpers.HasZeroArea(visible))
						annotation.PaintWithContext(graphics);
					if (plotAreaOnly)
						graphics.Clip = oldClip;
				}
				if (resized)
					annotation.RestoreSavedBounds();
				if (annotation.AttachStatus == 0)
					annotation.MoveBy(-scaledClient.X, -scaledClient.Y);
			}

			if (oldClip != null)
				oldClip.Dispose();
			plotClip.Dispose();

			// The before pass ends here; handles and the stored layout are handled in the after
			// pass.
			if (paintBefore)
				return;

			// Handles are drawn only while the annotation UI is enabled.
			if (this.UIEnabled && !suppressHandles)
			{
				foreach (AnnotationObject selected in this.Selection)
				{
					if (isEmpty)
					{
						selected.PaintHandles(graphics);
					}
					else
					{
						bounds = selected.Bounds;
						// Handle visibility is tested against the whole client rectangle, even for
						// plot-area-only objects.
						visible = Rectangle.Intersect(clientRect, bounds);
						if (!GeometryHelpers.HasZeroArea(visible))
							selected.PaintHandles(graphics);
					}
				}
			}
			// Stored relative to the client origin so the next paint can compare it with
			// currentArea computed the same way.
			plotArea.Offset(-clientRect.X, -clientRect.Y);
			this.lastPlotArea = plotArea;
			this.lastClientRect = clientRect;
		}

		/// <summary>
		/// Needs a public parameterless constructor; returns null for a null type or when no such
		/// constructor exists.
		/// </summary>
		internal AnnotationObject AddNewObject(Type type, int x, int y, int width, int height)
		{
			ConstructorInfo constructor = null;
			if (type == null)
				return null;
			constructor = type.GetConstructor(new System.Type[0]);
			if (constructor == null)
				return null;
			AnnotationObject annotation = (AnnotationObject)constructor.Invoke(System.Reflection.BindingFlags.Default, null, new object[0], System.Globalization.CultureInfo.CurrentCulture);
			if (annotation == null)
				return null;
			// The object is added and attached first, then moved by (x, y) and resized by (width,
			// height) from its default geometry.
			Add(annotation);
			annotation.SetAttach(this.DefaultAttachMode, null);
			base.modified = true;
			annotation.MoveBy(x, y, true);
			annotation.ResizeBy(width, height, true, (HitFlag)2624);
			annotation.Color = this.FillColor;
			annotation.Border.Color = this.BorderColor;
			return annotation;
		}

		internal bool IsMultiSelection()
		{
			// True only for two or more selected objects.
			return HasSelection() ? (this.Selection.Count > 1) : false;
		}

		internal bool CanEditSelected()
		{
			// True only when exactly one object is selected and that object reports IsEditing.
			return (this.IsMultiSelection() || !this.HasSelection() ? false : this.Selection[0].IsEditing());
		}

		internal void ClearSelection(bool refresh)
		{
			// Completes the pending state of every selected object.
			this.Selection.CompleteAll();
		}

		internal Rectangle GetSelectionBounds()
		{
			return this.Selection.GetVisibleBounds();
		}

		internal bool HasSelection()
		{
			return (this.Selection.Count != 0);
		}

		internal void DeselectAll()
		{
			// Passing null with multiSelect false deselects every object and empties Selection.
			this.SelectObject(null, false, false);
		}

        internal void SetActiveObject(AnnotationObject annotation)
        {
			// The previous active object is told it lost selection before the new one is told it
			// gained it, so at most one object is active.
			if (this.ActiveObject != null)
			{
				this.ActiveObject.OnSelectedChanged(false);
			}
			this.ActiveObject = annotation;
			if (this.ActiveObject != null)
			{
				this.ActiveObject.OnSelectedChanged(true);
			}
		}

		internal void MoveSelection(int dx, int dy, bool commit)
		{
			base.modified = true;
			// Passing commit false gives a live preview during a drag; ProcessPointer passes true
			// to finish it.
			this.Selection.Arrange(dx, dy, commit, true);
		}

		internal bool DeleteSelection()
		{
			if (!this.HasSelection())
			{
				return false;
			}
			base.modified = true;
			// A hovered object that is about to be removed is forgotten so later mouse handling
			// does not use it.
			if (this.HoveredObject != null && this.HoveredObject.GetSelected())
			{
				this.HitState = HitFlag.NoHit;
				this.HoveredObject = null;
			}
			this.ClearSelection(true);
			foreach (AnnotationObject annotation in this.Selection)
			{
				this.Remove(annotation);
			}
			// Selection is emptied only after the loop, because the loop walks it while removing
			// its objects from the list.
			this.Selection.Clear();
			return true;
		}

		internal void MoveSelectionWithFlags(int dx, int dy, bool commit, HitFlag flags)
		{
			base.modified = true;
			this.Selection.ProcessHit(dx, dy, commit, flags);
		}

		internal void GroupSelection()
		{
			if (this.IsMultiSelection())
			{
				base.modified = true;
				AnnotationGroup group = new AnnotationGroup();
				if (group != null)
				{
					// Walking the list rather than Selection keeps the members in their current
					// z-order inside the group.
					foreach (AnnotationObject annotation in this)
					{
						if (annotation.GetSelected())
						{
							group.AddMember(annotation);
						}
					}
					group.RecalcBounds();
					// The members leave the list, the group is added on top and becomes the only
					// selected object.
					this.DeleteSelection();
					this.Add(group);
					this.SelectObject(group, false, false);
				}
			}
		}

		internal void UngroupSelection()
		{
			// The cast below requires the single selected object to be an AnnotationGroup.
			if (this.CanEditSelected())
			{
				base.modified = true;
				this.ClearSelection(true);
                AnnotationObject selected = this.Selection[0];
				AnnotationGroup group = (AnnotationGroup)selected;
				this.DeselectAll();
				// The members become the selection, the group leaves the list and ReinsertSelected
				// appends the members on top, selected.
				foreach (AnnotationObject member in group.Members)
				{
					this.Selection.Add(member);
				}
				this.List.Remove(group);
				this.ClearSelection(true);
				this.ReinsertSelected(true);
				this.ClearSelection(true);
			}
		}

		internal void BringSelectionToFront()
		{
			// Rebuilds the list as unselected objects in their old order followed by selected ones
			// in Selection order, which is the order they were selected in.
			System.Collections.ArrayList others = new System.Collections.ArrayList(this.Count);
			foreach (AnnotationObject annotation in this.List)
			{
				if (!this.Selection.Contains(annotation))
				{
					others.Add(annotation);
				}
			}
			this.List.Clear();
            foreach (object item in others)
            {
                List.Add(item);
            }
            foreach (object item in this.Selection)
            {
                List.Add(item);
            }
			this.ClearSelection(false);
		}

		internal void SendSelectionToBack()
		{
			// Mirror of BringSelectionToFront: selected objects first, so they are drawn beneath
			// the rest.
			System.Collections.ArrayList others = new System.Collections.ArrayList(this.Count);
			foreach (AnnotationObject annotation in this.List)
				if (!this.Selection.Contains(annotation))
					others.Add(annotation);

			List.Clear();

            foreach (object item in this.Selection)
                List.Add(item);

			foreach (object item in others)
				this.List.Add(item);
			this.ClearSelection(false);
		}

		internal void SetPaletteColor(int index, bool fill)
		{
			base.modified = true;
			// The index must be inside the container's palette array.
			Color color = this.Container.GetPaletteColors()[index];
			if (fill)
			{
				this.FillColor = color;
				// The color becomes the default for new objects and is applied to every selected
				// object.
				this.Selection.SetAttribute(StdAttr.Color, 0, color);
			}
			else
			{
				this.BorderColor = color;
				this.Selection.SetAttribute(StdAttr.BorderColor, 0, color);
			}
			this.ClearSelection(true);
		}

		internal AnnotationObject HitTestObject(Point point, ref HitFlag hit)
		{
			int index;
			HitFlag selectedHit, objectHit;
			AnnotationObject annotation = null;

			// Selected objects are tested first, topmost first, with HitTest, so their handles win
			// over objects drawn above them.
			index = this.Selection.Count-1;
			while (index >= 0)
			{
				annotation = this.Selection[index];
				hit = (selectedHit = annotation.HitTest(point));
				if (selectedHit > 0)
					return annotation;
				index--;
			}
			// Then every object from the top of the z-order down with HitTestPixel. hit is
			// overwritten by each test, so after a miss it holds the result for the bottom object.
			index = this.Count-1;
			while (index >= 0)
			{
				annotation = this[index];
				hit = (objectHit = annotation.HitTestPixel(point));
				if (objectHit > 0)
					return annotation;
				index--;
			}
			return null;
		}

		internal void CopySelection()
		{
			IPersistBase writer;
			// The selection is serialized into memory and handed to the clipboard through
			// StreamRewinder; clipboard errors are swallowed and the data is not kept after the
			// application exits.
			Stream stream = new MemoryStream();
			writer = Container.CreateBinaryWriter(stream);
			writer.Serialize("Selection", this.Selection, null, (ObjFlags)4);
			try
			{
				Clipboard.SetDataObject(new StreamRewinder(stream), false);
			}
			catch
			{
			}
		}

		internal void PasteSelection()
		{
			object data = null;
			try
			{
				// A clipboard error or data of another type leaves the list unchanged.
				data = Clipboard.GetDataObject().GetData(typeof(StreamRewinder));
			}
			catch
			{
				return;
			}

			StreamRewinder content = data as StreamRewinder;
			if (content == null)
				return;

			IPersistBase reader = Container.CreateBinaryReader(content.RewindStream());
			// The current selection is cleared before the deserialized objects replace it and
			// become the new selection.
			this.DeselectAll();
			this.Selection = (SelectionList)reader.Serialize("Selection", this.Selection, null, (ObjFlags)4);
			// The deserialized list gets this list's owner again.
			this.Selection.Annotations = this.Annotations;

			foreach (AnnotationObject annotation in this.Selection)
			{
				Add(annotation);
				// Pasted copies are offset by 10 pixels in each direction so they do not cover the
				// originals.
				annotation.MoveBy(10, 10, true);
				annotation.SetSelected(true);
			}
		}

		internal bool SelectObject(AnnotationObject annotation, bool multiSelect, bool keepSelected)
		{
			bool isSelected;
			AnnotationObject target;
			if (annotation == null)
			{
				isSelected = false;
				target = null;
			}
			else
			{
				target = annotation;
				isSelected = target.GetSelected();
			}

			// Returns false only when the object is already selected and keepSelected is set;
			// every other path returns true.
			if (isSelected && keepSelected)
				return false;

			// Selecting anything other than the active object deactivates it.
			if (annotation != this.ActiveObject)
				this.SetActiveObject(null);

			// With multiSelect, clicking a selected object toggles it out of the selection.
			if (isSelected && !keepSelected && multiSelect)
			{
				if (this.Selection.Contains(annotation))
					this.Selection.Remove(annotation);
				target.SetSelected(false);
				return true;
			}

			// A single selection first clears every other selected object.
			if (!multiSelect)
			{
				foreach (AnnotationObject other in this.Selection)
				{
					other.SetSelected(false);
				}
				this.Selection.Clear();
			}

			if (target != null)
			{
				this.Selection.Add(target);
				target.SetSelected(true);
			}
			return true;
		}

		internal void ReinsertSelected(bool select)
		{
			base.modified = true;
			foreach (AnnotationObject annotation in this.Selection)
			{
				if (select)
				{
					annotation.SetSelected(true);
				}
				// Each selected object is appended to the list, so it ends up on top.
				this.Add(annotation);
			}
		}

		internal bool HandleMouseDown(Point point, bool multiSelect)
		{
			// Relies on HoveredObject and HitState from the preceding HandleMouseMove; without a
			// hovered object the press is not handled.
			if (this.HoveredObject == null)
			{
				return false;
			}
			// When the hovered object was already selected, one flag is removed from HitState.
			if ((this.HitState & HitFlag.Select) == HitFlag.Select && !this.SelectObject(this.HoveredObject, multiSelect, true))
			{
				this.HitState &= ~((HitFlag)32);
			}
			// Activation returns without starting a drag.
			if ((this.HitState & HitFlag.Activate) == HitFlag.Activate)
			{
				this.SetActiveObject(this.HoveredObject);
				return true;
			}
			if (multiSelect)
			{
				this.HitState |= HitFlag.Multi;
			}
			this.isTracking = true;
			this.isDragging = false;
			this.LastMousePoint = point;
			this.DragStartPoint = point;
			// The bounds at drag start are invalidated when the drag is committed.
			this.dragBounds = this.GetSelectionBounds();
			return true;
		}

		internal bool HandleMouseMove(Point point, bool constrain)
		{
			AnnotationObject hovered = null;
			DravoTec.WinForms.Internal.GraphicsEx graphics = null;
			Size size = Size.Empty;
			Control control = (Control)this.Container.Window;

			if (!this.isTracking)
			{
				// While AnnotationType is set, hovering shows a cross and no hit test runs.
				if (this.AnnotationType != null)
				{
					control.Cursor = Cursors.Cross;
					return true;
				}
				// The hit test writes HitState directly, which later selects the cursor and the
				// drag behaviour.
				hovered = this.HitTestObject(point, ref this.HitState);
				this.HoveredObject = hovered;
				if (hovered != null)
				{
					control.Cursor = this.cursors[(int)this.HitState & 15];
					return true;
				}
				control.Cursor = Cursors.Arrow;
				return false;
			}

			control.Cursor = this.cursors[(int)this.HitState & 15];
			// When HitState contains every bit of this mask, mouse movement changes nothing.
			if ((this.HitState & (HitFlag)80) == (HitFlag)80)
			{
				return true;
			}

			// A move to the same point does no work.
			if (point.X == this.LastMousePoint.X && point.Y == this.LastMousePoint.Y)
			{
				return true;
			}

			graphics = new DravoTec.WinForms.Internal.GraphicsEx(this.Container.CreateGraphics());
			// From the second step of a drag the selection is drawn once before and once after the
			// new offset is applied.
			if (this.isDragging)
			{
				this.Selection.PaintSafely(graphics);
			}

			// The offset is measured from DragStartPoint, not the last point, so each uncommitted
			// move carries the total: start (100,100) and point (130,110) give (30,10).
			this.ComputeResizeSize(ref size, point, this.HitState, constrain);

			if ((this.HitState & HitFlag.Move) == HitFlag.Move)
			{
				this.MoveSelection(size.Width, size.Height, false);
			}
			else
			{
				this.MoveSelectionWithFlags(size.Width, size.Height, false, HitState);
			}

			this.Selection.PaintSafely(graphics);
			graphics.Dispose();
			this.isDragging = true;
			this.LastMousePoint = point;
			return true;
		}

		internal bool HandleMouseUp(Point point, bool constrain)
		{
			return this.ProcessPointer(point, constrain, false);
		}

		/// <summary>
		/// Ends tracking; a press without dragging becomes a click selection, and cancel undoes the
		/// drag.
		/// </summary>
		internal bool ProcessPointer(Point point, bool constrain, bool cancel)
		{
			Size size;

			if (!isTracking)
				return false;

			// While the Capture flag is set, tracking continues and the call reports false.
			if ((HitState & HitFlag.Capture) == HitFlag.Capture)
				return false;

			this.isTracking = false;
			if (!isDragging)
			{
				this.SelectObject(this.HoveredObject, (this.HitState & HitFlag.Multi) == HitFlag.Multi, (this.HitState & HitFlag.Select) == HitFlag.Select);
				return true;
			}

			if (cancel)
			{
				DravoTec.WinForms.Internal.GraphicsEx graphics = new DravoTec.WinForms.Internal.GraphicsEx(this.Container.CreateGraphics());
				this.Selection.PaintSafely(graphics);
				graphics.Dispose();

				// Cancelling commits a zero move, or deletes the selection while AnnotationType is
				// set.
				if (this.AnnotationType == null)
				{
					this.MoveSelection(0, 0, true);
				}
				else
				{
					this.DeleteSelection();
				}
				return true;
			}

			size = new System.Drawing.Size(0, 0);
			this.ComputeResizeSize(ref size, point, this.HitState, constrain);
			if ((this.HitState & HitFlag.Move) == HitFlag.Move)
			{
				this.MoveSelection(size.Width, size.Height, true);
			}
			else
			{
				this.MoveSelectionWithFlags(size.Width, size.Height, true, this.HitState);
			}
			this.ClearSelection(false);
			// Repaints the area the selection covered when the drag began.
			this.Container.Invalidate(this.dragBounds);
			return true;
		}

		/// <summary>
		/// With constrain, a move keeps only the larger axis and a resize uses it for both: a delta
		/// of (30,-10) gives (30,0) for a move and (30,30) for a resize; (-10,40) gives (0,40) or
		/// (40,40).
		/// </summary>
		internal void ComputeResizeSize(ref Size size, Point point, HitFlag flags, bool constrain)
		{
			size.Width = point.X - this.DragStartPoint.X;
			size.Height = point.Y - this.DragStartPoint.Y;
			if (constrain)
			{
				int width, height;
				width = Math.Abs(size.Width);
				height = Math.Abs(size.Height);
				if (width > height)
				{
					if ((this.HitState & HitFlag.Move) != 0)
					{
						size.Height = 0;
					}
					else
					{
						size.Height = size.Width;
					}
				}
				else
				{
					if ((this.HitState & HitFlag.Move) != 0)
					{
						size.Width = 0;
					}
					else
					{
						size.Width = size.Height;
					}
				}
			}
		}

        void IPersistable.Serialize(bool load, IPersistBase persist)
		{
			// Persisting the last client and plot rectangles lets the first paint after loading
			// compare against the saved layout for anchoring.
			GeometryHelpers.SerializeRectangle(load, persist, "Paint", ref this.lastClientRect);
			GeometryHelpers.SerializeRectangle(load, persist, "Draw", ref this.lastPlotArea);
        }

        /// <summary>
        /// Called in response to the Clear method.
        /// </summary>
        protected override void OnClear()
        {
            base.OnClear();
        }

		/// <summary>
		/// When set, hovering shows a cross cursor and a cancelled drag deletes the selection.
		/// </summary>
		internal Type AnnotationType;
		internal Color FillColor, BorderColor;
		internal bool UIEnabled;
		internal Point DragStartPoint, LastMousePoint;
		/// <summary>
		/// Shared by hit testing and all mouse handlers; written through a ref parameter in
		/// HandleMouseMove.
		/// </summary>
		internal HitFlag HitState;
		internal AnnotationObject HoveredObject;

		private Rectangle paintedBounds;
		private System.Windows.Forms.Cursor[] cursors;
		private Rectangle dragBounds;
		/// <summary>
		/// Set after the first effective move; HandleMouseMove repaints before moving only once
		/// this is true, and ProcessPointer treats a press without it as a click.
		/// </summary>
		private bool isDragging;
		private bool isTracking;
		/// <summary>
		/// Both rectangles are kept relative to the client origin and are updated only by the after
		/// pass of PaintObjects or by loading.
		/// </summary>
		private Rectangle lastPlotArea;
		private Rectangle lastClientRect;
		private int currentObjectIndex;
		internal SelectionList Selection;
		internal AnnotationObject ActiveObject;
		internal AttachMode DefaultAttachMode;
	}
}
