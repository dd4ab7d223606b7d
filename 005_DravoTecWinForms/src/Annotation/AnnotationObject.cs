using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// <para>Abstract base annotation object that support annotations .</para>
	///	</summary>
	public abstract class AnnotationObject: MarshalByRefObject, IPersistable, IDisposable, IUIObject {
		#region Internal definitions

		protected const int HandleSize = 3;

		private const HitFlag BodyHitFlag = (HitFlag)0x20;
		private const HitFlag MoveHitFlag = (HitFlag)0x11;
		private const HitFlag ModifyHitFlag = (HitFlag)0x4000;
		private const HitFlag HandleHitFlag = (HitFlag)0x40;

		private const AttachOperation ToLogicalOperation = (AttachOperation)0;
		private const AttachOperation ToDeviceOperation = (AttachOperation)1;

		private const Rank DefaultPermissions = (Rank)3;
		private const ElementColor DefaultBorderColor = (ElementColor)3;
		private const ObjFlags LogicalPositionFlags = (ObjFlags)32;

		private const UIValue LinkValueId = (UIValue)2;
		private const UIValue CollectionValueId = (UIValue)5;
		private const UIString DisplayNameStringId = (UIString)1;
		#endregion

		#region Internal variables

		internal Rectangle RawBounds;
		internal Rectangle DisplayBounds;
		internal Rectangle CommittedBounds;
		internal Rectangle SavedBounds;

		internal bool IsSelected;
		internal bool IsVisible;

		internal Annotations OwnerAnnotations;
		internal IContainerX Container;

		internal object TagData;
		internal Link LinkValue;
		internal Rank Permissions;

		internal Color BackColor;

		internal Line BorderLine;

		internal int PatternValue;

		internal bool PaintFirst;

		internal bool PlotOnly;

		internal AnchorStyles AnchorStyle;

		internal Brush FillBrush;
		internal Pen BorderPen;

		internal double[] AttachValues;
		internal AttachMode AttachStatus;

		internal StringAlignment HorizontalAlign;
		internal StringAlignment VerticalAlign;
		#endregion

		#region External variables

		private IUIObject parent;
		private string displayName;

		#endregion

		#region Protected methods

		/// <summary>
		/// Draws the annotation.
		/// </summary>
		protected abstract void IntPaint(DravoTec.WinForms.Internal.IGraphicsEx gx, bool hitTest, Rectangle r);
		
		/// <summary>
		/// Initializes a new instance of the <see cref='DravoTec.WinForms.Annotation.AnnotationObject'/> class.
		/// </summary>
		protected AnnotationObject() {
			IsSelected = false;

			// magically done by C#
			AttachValues = null;

			Permissions = DefaultPermissions;
			BackColor = Color.Transparent;
			BorderLine = new Line(DefaultBorderColor);
			BorderLine.Color = Color.Black;

			AttachStatus = AttachMode.None;

			IsVisible = true;

			PatternValue = -1;

			AnchorStyle = AnchorStyles.Left|AnchorStyles.Top;

			VerticalAlign = HorizontalAlign = StringAlignment.Center;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref='DravoTec.WinForms.Annotation.AnnotationObject'/> class.
		/// </summary>
		protected AnnotationObject(Rectangle rc)
			: this() {
			this.RawBounds = rc;

			RefreshBounds();
		}

		/// <summary>
		/// Gets or sets the annotation object bounds.
		/// </summary>
		public Rectangle ObjectBounds {
			get {
				return this.RawBounds;
			}

			set {
				this.RawBounds = value;
				RefreshBounds();
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Annotations"/> that is painted before or below the annotation.
		/// </summary>
		public bool PaintBefore {
			get {
				return PaintFirst;
			}

			set {
				PaintFirst = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of the attachment.
		/// </summary>
		/// <value>The type of the attachment.</value>
		protected virtual AttachMode ObjectAttachMode {
			get {return AttachStatus;}
		}

		/// <summary>
		/// Gets the object attach info.
		/// </summary>
		/// <returns></returns>
		protected virtual double[] GetObjectAttachInfo() {
			return AttachValues;
		}

		/// <summary>
		/// Commits the current bounds and, when requested, recomputes the attachment.
		/// </summary>
		protected virtual void CommitBounds(bool reAttach) {
			// Attachment is recomputed only with a container and an active attach mode, since
			// SolveAttach needs the container's axes.
			if (reAttach && this.Container != null && this.AttachStatus != AttachMode.None)
				ApplyAttachment();
			// CommittedBounds keeps the raw orientation for later moves, while DisplayBounds is
			// normalized to positive size for layout and hit boxes.
			this.CommittedBounds = this.RawBounds;
			this.DisplayBounds = NormalizeRect(RawBounds);
		}
		#endregion

		#region Internal methods

		internal virtual object GetStdAttr(StdAttr attr, int subSeries) {
			object retVal = null;
			switch (attr) {
				case StdAttr.Enable: 
					retVal = Permissions;
					break;
				case StdAttr.Visible: 
					retVal = IsVisible;
					break;
				case StdAttr.Color: 
					retVal = BackColor;
					break;
				case StdAttr.Pattern: 
					retVal = PatternValue;
					break;
				case StdAttr.Border: 
					retVal = BorderLine;
					break;
				case StdAttr.BorderColor:
				case StdAttr.BorderStyle:
				case StdAttr.BorderWidth:
				case StdAttr.Attach: 
					retVal = null;
					break;
				case StdAttr.Link: 
					retVal = LinkValue;
					break;
			}
			return retVal; 
		}


		internal virtual void SetStdAttr(StdAttr whatAttr, int subSeries, object val) {
			switch (whatAttr) {
				case StdAttr.Color:
					BackColor = (System.Drawing.Color) val;
					break;
				case StdAttr.Border:
					BorderLine = (Line)val;
					break;
				case StdAttr.BorderColor:
					BorderLine.Color = (System.Drawing.Color)val;
					break;
				case StdAttr.BorderWidth:
					BorderLine.Width = (int)val;
					break;
				case StdAttr.BorderStyle:
					BorderLine.Style = (System.Drawing.Drawing2D.DashStyle)val;
					break;
				case StdAttr.Pattern:
					PatternValue = (int) val;
					break;
				case StdAttr.Enable:
					Permissions = (Rank)val;
					break;
				case StdAttr.Visible:
					IsVisible = (bool) val;
					break;
				case StdAttr.Link:
					LinkValue = (Link) val;
					break;
			}
		}


		internal virtual HitFlag HitTestPixel(Point pt) {
			Rectangle r = Bounds;
			if (!IsVisible || !r.Contains(pt))
				return HitFlag.NoHit;

			// Hit testing renders the shape into a one-pixel white bitmap shifted so the test
			// point lands on pixel (0,0); any non-white result there means the shape covers the
			// point.
			Bitmap bitmap = new Bitmap(1, 1);
			bitmap.SetPixel(0, 0, Color.White);
			Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
			graphics.TranslateTransform(-pt.X, -pt.Y);
			IGraphicsEx gx = new GraphicsEx(graphics);

			int width;
			// A filled shape is hit anywhere inside, so it paints solid black at its real border
			// width; a transparent shape paints no fill and widens the border to at least 5 pixels
			// so thin outlines stay clickable.
			if (BackColor != Color.Transparent) {
				width = BorderLine.Width;
				FillBrush = new SolidBrush(System.Drawing.Color.Black);
			} else {
				width = Math.Max(BorderLine.Width, 5);
				FillBrush = new SolidBrush(System.Drawing.Color.Transparent);
			}

			BorderPen = new Pen(System.Drawing.Color.Black, width);
			// IntPaint must use FillBrush and BorderPen set here; they are disposed and cleared
			// right after, so IntPaint must not keep them.
			IntPaint(gx, true, this.CommittedBounds);
			Color cc = bitmap.GetPixel(0, 0);
			bool hit = cc.R != 255 || cc.G != 255 || cc.B != 255;
			FillBrush.Dispose();
			FillBrush = null;
			BorderPen.Dispose();
			BorderPen = null;
			bitmap.Dispose();
			gx.Dispose();

			if (!hit)
				return HitFlag.NoHit;

			// A hit always reports the body flag; move and modify flags are added only when
			// Permissions holds Rank1 and Rank2 in turn.
			HitFlag hitFlag = BodyHitFlag;
			if ((Permissions & Rank.Rank1) == Rank.Rank1)
				hitFlag |= MoveHitFlag;
			if ((Permissions & Rank.Rank2) == Rank.Rank2)
				hitFlag |= ModifyHitFlag;
			return hitFlag;
		}

		internal virtual HitFlag HitTest(Point pt) {
			const int horizontalEdge = 2;
			const int verticalEdge = 3;

			// Handles can only be grabbed on a visible, selected shape whose Permissions include
			// Rank1.
			if (!IsVisible || !IsSelected || (Permissions & Rank.Rank1) != Rank.Rank1)
				return HitFlag.NoHit;

			Rectangle rc = Rectangle.Empty;
			// Half extents come from RawBounds, which may have negative width or height after a
			// flip or drag, so the handle walk follows the raw corners in order.
			int midWidth = (RawBounds.Right - RawBounds.Left) / 2;
			int midHeight = (RawBounds.Bottom - RawBounds.Top) / 2;
			int diagonal = 4;
			int antiDiagonal = 5;
			// When exactly one axis is inverted, the drawn rectangle is mirrored, so the two
			// diagonal cursor codes trade places to keep the cursor matching the on-screen corner.
			if ((midWidth < 0 && midHeight > 0) || (midWidth > 0 && midHeight < 0))
				SwapValues(ref diagonal, ref antiDiagonal);

			// Handles are tested clockwise from the top-left corner, each a square of 2*HandleSize
			// around its point; the first square containing the point wins.
			rc.Y = RawBounds.Top - HandleSize;
			rc.X = RawBounds.Left - HandleSize;
			rc.Width = 2 * HandleSize;
			rc.Height = 2 * HandleSize;
			if (rc.Contains(pt))
				return HitFlag.SizeLeft | HitFlag.SizeUp | HandleHitFlag | (HitFlag)diagonal;

			rc.Offset(midWidth, 0);
			if (rc.Contains(pt))
				return HitFlag.SizeUp | HandleHitFlag | (HitFlag)verticalEdge;

			rc.Offset(midWidth, 0);
			if (rc.Contains(pt))
				return HitFlag.SizeRight | HitFlag.SizeUp | HandleHitFlag | (HitFlag)antiDiagonal;

			rc.Offset(0, midHeight);
			if (rc.Contains(pt))
				return HitFlag.SizeRight | HandleHitFlag | (HitFlag)horizontalEdge;

			rc.Offset(0, midHeight);
			if (rc.Contains(pt))
				return HitFlag.SizeRight | HitFlag.SizeDown | HandleHitFlag | (HitFlag)diagonal;

			rc.Offset(-midWidth, 0);
			if (rc.Contains(pt))
				return HitFlag.SizeDown | HandleHitFlag | (HitFlag)verticalEdge;

			rc.Offset(-midWidth, 0);
			if (rc.Contains(pt))
				return HitFlag.SizeLeft | HitFlag.SizeDown | HandleHitFlag | (HitFlag)antiDiagonal;

			rc.Offset(0, -midHeight);
			if (rc.Contains(pt))
				return HitFlag.SizeLeft | HandleHitFlag | (HitFlag)horizontalEdge;

			return HitFlag.NoHit;
		}

		internal virtual System.Drawing.Rectangle Bounds {
			get {
				Rectangle target = DisplayBounds;
				if (IsSelected)
					target.Inflate(4, 4);
				return target;
			}
		}

		internal virtual void PaintWithContext(DravoTec.WinForms.Internal.IGraphicsEx gx) {
			if (!IsVisible)
				return;

			object currentObj = null;
			bool contextSet = false;
			// The drawing context is set only when a link, external parent or click event may need
			// to identify this object; the previous context is put back at the end.
			if (LinkValue != null || parent != null || OwnerAnnotations.HasEvent) {
				displayName = OwnerAnnotations.GetObjectIndexText();
				currentObj = gx.CurrentObject;
				IUIObject obj = this.parent != null ? this.parent : this;
				gx.CurrentObject = obj;
				contextSet = true;
			}

			FillBrush = CreateFillBrush();
			BorderPen = CreateBorderPen();
			IntPaint(gx, false, CommittedBounds);
			FillBrush.Dispose();
			FillBrush = null;
			BorderPen.Dispose();
			BorderPen = null;

			// RawBounds differs from CommittedBounds only during an uncommitted drag or resize, so
			// the outline shows where the shape will go.
			if (!RawBounds.Equals(CommittedBounds))
				DrawDragOutline(gx);

			if (contextSet)
				gx.CurrentObject = currentObj;
		}

		internal virtual void DrawDragOutline(DravoTec.WinForms.Internal.IGraphicsEx gx) {
			if (!IsVisible)
				return;

			Rectangle actRect = NormalizeRect(RawBounds);

			Control window = (Control)Container.Window;
			Color cBk = window.BackColor;

			Rectangle rcForm = new Rectangle(0, 0, window.Bounds.Width, window.Bounds.Height);
			Rectangle rcArea = Rectangle.Intersect(actRect, rcForm);
			// Nothing is drawn when the outline lies wholly outside the window.
			if (GeometryHelpers.HasZeroArea(rcArea))
				return;

			// On Windows versions 6 and later the window is repainted and a plain black rectangle
			// is drawn; earlier versions draw XOR lines in screen coordinates, which a second call
			// erases.
			if (Environment.OSVersion.Version.Major >= 6) {
				window.Refresh();
				gx.DrawRectangle(Pens.Black, actRect);
				return;
			}

			rcArea = window.RectangleToScreen(rcArea);
			// Each XOR edge is drawn only if that side lies within the window, so clipped sides
			// are not drawn along the window border.
			if (actRect.X >= rcForm.X) {
				ControlPaint.DrawReversibleLine(new Point(rcArea.X, rcArea.Top), new Point(rcArea.X, rcArea.Bottom), cBk);
			}
			if (actRect.Right <= rcForm.Right) {
				ControlPaint.DrawReversibleLine(new Point(rcArea.Right, rcArea.Top), new Point(rcArea.Right, rcArea.Bottom), cBk);
			}
			if (actRect.Y >= rcForm.Y) {
				ControlPaint.DrawReversibleLine(new Point(rcArea.Left, rcArea.Y), new Point(rcArea.Right, rcArea.Y), cBk);
			}
			if (actRect.Bottom <= rcForm.Bottom) {
				ControlPaint.DrawReversibleLine(new Point(rcArea.Left, rcArea.Bottom), new Point(rcArea.Right, rcArea.Bottom), cBk);
			}
		}

		internal virtual void PaintHandles(DravoTec.WinForms.Internal.IGraphicsEx gx) {
			DrawHandles(gx, this.DisplayBounds);
		}
		
		internal void DrawHandles(DravoTec.WinForms.Internal.IGraphicsEx gx, Rectangle rc)
		{
			DrawHandles(gx, rc, HandleSize);
		}
		
		internal void DrawHandles(DravoTec.WinForms.Internal.IGraphicsEx gx, Rectangle rc, int width)
		{
			int midWidth=rc.Width / 2;
			int midHeight=rc.Height / 2;
			// x2 and y2 add the odd pixel lost by halving, so the far handles land on the exact
			// right and bottom edges; for width 7, midWidth is 3 and x2 is 4.
			int x2=midWidth + rc.Width % 2;
			int y2=midHeight + rc.Height % 2;

			// The handle square is centered on each point by moving back by width and spanning
			// 2*width.
			rc.Y=rc.Top-width;
			rc.X=rc.Left-width;
			rc.Width=2 * width;
			rc.Height=2 * width;

			gx.FillRectangle(Brushes.Black, rc);
			rc.Offset(midWidth, 0);
			gx.FillRectangle(Brushes.Black, rc);
			rc.Offset(x2, 0);
			gx.FillRectangle(Brushes.Black, rc);
			rc.Offset(0, midHeight);
			gx.FillRectangle(Brushes.Black, rc);
			rc.Offset(0, y2);
			gx.FillRectangle(Brushes.Black, rc);

			rc.Offset(-x2, 0);
			gx.FillRectangle(Brushes.Black, rc);
			rc.Offset(-midWidth, 0);
			gx.FillRectangle(Brushes.Black, rc);
			rc.Offset(0, -y2);
			gx.FillRectangle(Brushes.Black, rc);
		}

		internal void RefreshBounds() {
			CommitBounds(true);
		}

		/// <summary>
		/// Converts the current device position into logical attach values; if the container cannot
		/// solve it, the shape silently becomes unattached.
		/// </summary>
		internal void ApplyAttachment() {
			int x = 0;
			int y = 0;

			switch (AttachStatus) {
				case AttachMode.None:
					return;
				case AttachMode.Point:
					switch (HorizontalAlign) {
						case StringAlignment.Near:
							x = RawBounds.X;
							break;
						case StringAlignment.Center:
							// Point mode anchors the spot chosen by the alignments; Center uses
							// the midpoint, so X=10 and Right=30 give x=20.
							x = (RawBounds.X + RawBounds.Right) / 2;
							break;
						case StringAlignment.Far:
							x = RawBounds.Right;
							break;
					}
					switch (VerticalAlign) {
						case StringAlignment.Near:
							y = RawBounds.Y;
							break;
						case StringAlignment.Center:
							y = (RawBounds.Y + RawBounds.Bottom) / 2;
							break;
						case StringAlignment.Far:
							y = RawBounds.Bottom;
							break;
					}
					// AttachValues must already hold at least two elements for Point mode and four
					// for Elastic, as SetAttach allocates.
					if (!Container.SolveAttach(ToLogicalOperation, ref x, ref y, ref AttachValues[0], ref AttachValues[1]))
						AttachStatus = AttachMode.None;
					break;
				case AttachMode.Elastic:
					x = RawBounds.Left;
					y = RawBounds.Top;
					if (!Container.SolveAttach(ToLogicalOperation, ref x, ref y, ref AttachValues[0], ref AttachValues[1])) {
						AttachStatus = AttachMode.None;
						return;
					}
					x = RawBounds.Right;
					y = RawBounds.Bottom;
					if (!Container.SolveAttach(ToLogicalOperation, ref x, ref y, ref AttachValues[2], ref AttachValues[3]))
						AttachStatus = AttachMode.None;
					break;
			}
		}

		/// <summary>
		/// Reverse of ApplyAttachment: logical values become device coordinates; if solving fails,
		/// the rectangle is returned unchanged.
		/// </summary>
		internal Rectangle ComputeAttachedRect(Rectangle r) {
			int x1 = 0;
			int y1 = 0;
			int x2 = 0;
			int y2 = 0;

			switch (AttachStatus) {
				case AttachMode.Point:
					if (!Container.SolveAttach(ToDeviceOperation, ref x1, ref y1, ref AttachValues[0], ref AttachValues[1]))
						break;
					switch (HorizontalAlign) {
						case StringAlignment.Near:
							r.X = x1;
							break;
						case StringAlignment.Center:
							// Center puts the rectangle's middle on the anchor; width 20 at x1=100
							// gives X=90.
							r.X = x1 - r.Width / 2;
							break;
						case StringAlignment.Far:
							r.X = x1 - r.Width;
							break;
					}
					switch (VerticalAlign) {
						case StringAlignment.Near:
							r.Y = y1;
							break;
						case StringAlignment.Center:
							r.Y = y1 - r.Height / 2;
							break;
						case StringAlignment.Far:
							r.Y = y1 - r.Height;
							break;
					}
					break;
				case AttachMode.Elastic:
					if (!Container.SolveAttach(ToDeviceOperation, ref x1, ref y1, ref AttachValues[0], ref AttachValues[1]))
						break;
					if (!Container.SolveAttach(ToDeviceOperation, ref x2, ref y2, ref AttachValues[2], ref AttachValues[3]))
						break;
					r.X = x1;
					r.Y = y1;
					// Elastic mode pins both corners, so the size follows the axes and can become
					// negative if the axes are reversed.
					r.Width = x2 - x1;
					r.Height = y2 - y1;
					break;
			}
			return r;
		}

		/// <summary>
		/// Turns a negative size into a positive one by moving the origin; X=50, Width=-20 becomes
		/// X=30, Width=20.
		/// </summary>
		internal Rectangle NormalizeRect(Rectangle tempRect) {
			if (tempRect.Width<0)
			{
				int width=tempRect.Width;
				tempRect.Width=-width;
				tempRect.X=tempRect.X+width;
			}
			if (tempRect.Height<0)
			{
				int height=tempRect.Height;
				tempRect.Height=-height;
				tempRect.Y=tempRect.Y+height;
			}
			return tempRect;
		}

		internal Brush CreateFillBrush() {
			// PatternValue -1 means a solid fill; any other value is cast straight to a HatchStyle
			// using the border color as foreground.
			if (PatternValue == -1) {
				// A transparent back color becomes Color.Empty for the solid brush.
				Color color = (BackColor == Color.Transparent) ? Color.Empty : BackColor;
				return new SolidBrush(color);
			} else {
				return new HatchBrush((System.Drawing.Drawing2D.HatchStyle)PatternValue, BorderLine.Color, BackColor);
			}
		}


		internal Pen CreateBorderPen() {
			if (BorderLine.Color == Color.Transparent)
				return new Pen(Color.Transparent);
			Pen pen = BorderLine.CreatePen(Color.Empty);
			// Inset alignment keeps wide borders inside the bounds so they stay within the
			// invalidated area.
			pen.Alignment = PenAlignment.Inset;
			return pen;
		}

		internal void SwapValues(ref int a1, ref int a2)
		{
			int tmp;
			tmp=a2;
			a2=a1;
			a1=tmp;
		}

		internal void SetAttach(AttachMode newAttachMode, double[] newAnchorValue) {
			bool reAttach = false;
			// Detaching drops the values; a new mode without values gets zeroed storage of the
			// right size and then re-attaches from the current position.
			if (newAttachMode == AttachMode.None) {
				newAnchorValue = null;
			} else if (newAnchorValue == null) {
				if (newAttachMode == AttachMode.Point)
					newAnchorValue = new double[2];
				else if (newAttachMode == AttachMode.Elastic)
					newAnchorValue = new double[4];
				reAttach = true;
			}

			this.AttachValues = newAnchorValue;
			this.AttachStatus = newAttachMode;
			// When values are given, no re-attach runs, so the given logical values are kept as
			// they are.
			CommitBounds(reAttach);
		}

		internal virtual void OnSelectedChanged(bool selected) {
		}

		internal virtual bool GetSelected() {
			return IsSelected;
		}

		internal virtual void SetSelected(bool value) {
			if (value == IsSelected)
				return;
			// The old selected area, including the handle margin, is invalidated before the flag
			// clears, and the new one after it is set, so both states get repainted.
			if (IsSelected)
				InvalidateArea();
			IsSelected = value;
			if (value)
				InvalidateArea();
		}

		internal virtual bool IsEditing() {
			return false;
		}

		internal void MoveBy(int dx, int dy, bool commit) {
			MoveBy(dx, dy, commit, true);
		}

		internal virtual void MoveBy(int dx, int dy, bool commit, bool reAttach) {
			// Moves always start from CommittedBounds, so repeated uncommitted calls during a drag
			// act as total offsets rather than adding up.
			RawBounds = CommittedBounds;
			RawBounds.Offset(dx, dy);
			if (commit)
				CommitBounds(reAttach);
		}

		internal virtual void MoveBy(int dx, int dy) {
			MoveBy(dx, dy, true, false);
		}

		internal void ResizeBy(int dx, int dy, bool commit, HitFlag hitFlag) {
			ResizeBy(dx, dy, commit, hitFlag, true);
		}

		internal virtual void ResizeBy(int dx, int dy, bool commit, HitFlag hitFlag, bool reAttach) {
			// Like MoveBy, resizing starts from CommittedBounds; top and left edges move the
			// origin and shrink the size by the same amount, so the far edge stays put.
			RawBounds = CommittedBounds;
			if ((hitFlag & HitFlag.SizeUp) == HitFlag.SizeUp) {
				RawBounds.Y += dy;
				RawBounds.Height -= dy;
			}
			if ((hitFlag & HitFlag.SizeDown) == HitFlag.SizeDown)
				RawBounds.Height += dy;
			if ((hitFlag & HitFlag.SizeLeft) == HitFlag.SizeLeft) {
				RawBounds.X += dx;
				RawBounds.Width -= dx;
			}
			if ((hitFlag & HitFlag.SizeRight) == HitFlag.SizeRight)
				RawBounds.Width += dx;
			if (commit)
				CommitBounds(reAttach);
		}

		internal virtual void FlipAboutAxis(bool horizontal, int axis) {
			Rectangle r = RawBounds;
			if (horizontal) {
				// An axis of -1 flips in place by swapping edges, which leaves a negative height
				// or width; any other value mirrors about that coordinate.
				if (axis == -1)
					RawBounds = Rectangle.FromLTRB(r.Left, r.Bottom, r.Right, r.Top);
				else
					RawBounds = Rectangle.FromLTRB(r.Left, axis - r.Bottom, r.Right, axis - r.Top);
			} else {
				if (axis == -1)
					RawBounds = Rectangle.FromLTRB(r.Right, r.Top, r.Left, r.Bottom);
				else
					RawBounds = Rectangle.FromLTRB(axis - r.Right, r.Top, axis - r.Left, r.Bottom);
			}
			RefreshBounds();
		}

		internal virtual void RotateAboutPoint(bool clockWise, Point pt) {
			// An empty point means the center, rounded up; edges 0 and 5 give 3.
			if (pt.IsEmpty) {
				pt.X = (RawBounds.Left + RawBounds.Right + 1) / 2;
				pt.Y = (RawBounds.Top + RawBounds.Bottom + 1) / 2;
			}

			// Rotation is done about the origin, so the rectangle is moved there first and moved
			// back afterwards.
			RawBounds.Offset(-pt.X, -pt.Y);
			if (clockWise) {
				RawBounds = Rectangle.FromLTRB(-RawBounds.Top, RawBounds.Left, -RawBounds.Bottom, RawBounds.Right);
			} else {
				RawBounds = Rectangle.FromLTRB(RawBounds.Top, -RawBounds.Left, RawBounds.Bottom, -RawBounds.Right);
			}
			RawBounds.Offset(pt.X, pt.Y);
			RefreshBounds();
		}

		internal virtual void SetRectangle(Rectangle r, bool reAttach) {
			RawBounds = r;
			if (reAttach) {
				this.RefreshBounds();
			}
		}

		internal virtual Rectangle Rectangle {
			get { return CommittedBounds; }
		}

		internal virtual void InvalidateArea() {
			if (Container != null) {
				Rectangle r = Bounds;
				r.Inflate(BorderLine.Width, BorderLine.Width);
				Container.Invalidate(r);
			}
		}

		internal virtual bool ResizeTo(Point oldPt, Point newPt) {
			SavedBounds = RawBounds;
			bool changed = oldPt.X != newPt.X || oldPt.Y != newPt.Y;
			// During an uncommitted drag the bounds are left alone so the drag is not lost.
			if (!RawBounds.Equals(CommittedBounds))
				return changed;

			if (AttachStatus == AttachMode.None) {
				if (changed) {
					// Unattached shapes are scaled proportionally from the old size to the new
					// one.
					GeometryHelpers.ScaleRectangle(ref RawBounds, oldPt, newPt);
					CommitBounds(false);
				}
				return changed;
			}

			// Attached shapes are first placed back from their logical values; Point mode then
			// rescales around its center.
			RawBounds = ComputeAttachedRect(RawBounds);
			if (changed && AttachStatus != AttachMode.Elastic) {
				// Both width and height use the X ratio, and a new X of 0 would divide by zero;
				// only a changed size reaches this, and Refresh passes two equal zero points so it
				// is skipped.
				int tempW = RawBounds.Width * oldPt.X / newPt.X;
				int tempH = RawBounds.Height * oldPt.X / newPt.X;
				int tempMidWidth = (RawBounds.Right + RawBounds.Left) / 2;
				int tempMidHeight = (RawBounds.Bottom + RawBounds.Top) / 2;
				RawBounds.X = tempMidWidth - tempW / 2;
				RawBounds.Width = tempW;
				RawBounds.Y = tempMidHeight - tempH / 2;
				RawBounds.Height = tempH;
			}
			CommitBounds(false);
			return changed;
		}

		internal virtual void RestoreSavedBounds() {
			// Undoes an uncommitted change by restoring the bounds saved at the last ResizeTo.
			CommittedBounds = RawBounds = SavedBounds;
			DisplayBounds = NormalizeRect(RawBounds);
		}

		internal virtual AttachMode AttachedPosition {
			get { return AttachStatus; }
		}

		internal virtual void SetOwner(Annotations owner) {
			this.OwnerAnnotations = owner;
			this.Container = owner != null ? owner.Container : null;
			if (this.LinkValue != null) {
				this.LinkValue.Init(this, Container as ILinkHost);
			}
		}
	
		#endregion

		#region Public methods

		/// <summary>
		/// Gets or sets the attributes used to draw an annotation.
		/// </summary>
		/// <value>An <see cref="Line"/> that represents 
		/// the the line used to stroke the annotation bound.</value>
		public virtual Line Border {
			get {return this.BorderLine;}
			set {this.BorderLine = value;}
		}

		/// <summary>
		/// Gets or sets the annotation object color.
		/// </summary>
		/// <value>A <see cref="System.Drawing.Color"/> value that represents 
		/// the color used to fill the annotation.</value>
		public virtual Color Color {
			get {return this.BackColor;} 
			set {this.BackColor = value;}
		}

		/// <summary>
		/// Gets or sets the left bound for the annotation object.
		/// </summary>
		public int Left {
			get { return this.DisplayBounds.Left; }
			// Public setters never re-attach, so an attached shape keeps its logical values and
			// may snap back on the next Refresh.
			set { this.MoveBy(value - this.DisplayBounds.Left, 0, true, false); }
		}

		/// <summary>
		/// Gets or sets the top bound for the annotation object.
		/// </summary>
		public int Top {
			get { return this.DisplayBounds.Top; }
			set { this.MoveBy(0,  value - this.DisplayBounds.Top, true, false); }
		}

		/// <summary>
		/// Gets or sets the width for the annotation object.
		/// </summary>
		public int Width {
			get { return this.DisplayBounds.Width; }
			// Width and height change through the right and bottom edges, keeping the left and top
			// fixed.
			set { this.ResizeBy(value - this.DisplayBounds.Width, 0, true, HitFlag.SizeRight, false); }
		}

		/// <summary>
		/// Gets or sets the height for the annotation object.
		/// </summary>
		public int Height {
			get { return this.DisplayBounds.Height; }
			set { this.ResizeBy(0, value - this.DisplayBounds.Height, true, HitFlag.SizeDown, false); }
		}
		
		/// <summary>
		/// Gets or sets the user-defined information associated to the annotation object.
		/// </summary>
		/// <value>An <see cref="System.Object"/> that represents 
		/// the information associated with the annotation.</value>
		public object Tag {
			get { return this.TagData; }
			set { this.TagData = value; }
		}
		
		/// <summary>
		/// Enable/Disable user to move the annotation.
		/// </summary>
		/// <value>A <see cref="System.Boolean"/> value.</value>
		/// <remarks>
		/// <p>
		/// If AllowMove is true, the annotation will be drawn with hot points. 
		/// Hot points are used to move the annotation.</p>
		/// <p><b>Tip</b><br/>
		/// If you don't want the annotations to be resized, you can set <see cref="AllowModify"/> 
		/// property of the <see cref="ChartControl"/> object or the annotation to false.
		/// </p>
		/// </remarks>
		public bool AllowMove {
			get { return (Permissions & Rank.Rank1) == Rank.Rank1; }
			set { 
				Permissions = GeometryHelpers.CombineFlags(Permissions, Rank.Rank1, value); }
		}

		/// <summary>
		/// Enable/Disable user to resize the annotation.
		/// </summary>
		/// <value>A <see cref="System.Boolean"/> value.</value>
		/// <remarks>
		/// <p>
		/// If AllowModify is true, the annotation will be drawn with hot points. 
		/// Hot points are used to modify the size of the annotation.</p>
		/// <p><b>Tip</b><br/>
		/// If you don't want the annotations to be resized, you can set <see cref="AllowModify"/> 
		/// property of the <see cref="ChartControl"/> object or the annotation to false.
		/// </p>
		/// </remarks>
		public bool AllowModify {
			get { return (Permissions & Rank.Rank2) == Rank.Rank2; }
			set { 
				Permissions = GeometryHelpers.CombineFlags(Permissions, Rank.Rank2, value); }
		}
		
		/// <summary>
		/// Gets or sets the pattern for hatched fill.
		/// </summary>
		/// <value>A <see cref="System.Drawing.Drawing2D.HatchStyle"/> value that represents 
		/// the type of hatching to use.</value>
		public virtual HatchStyle Pattern {
			get {return (HatchStyle)PatternValue;}
			set {PatternValue = (int)value;}
		}

		/// <summary>
		/// Gets or sets whether the annotation must be visible or not.
		/// </summary>
		public virtual bool Visible {
			get {return this.IsVisible;}
			set {this.IsVisible = value;}
		}

		/// <summary>
		/// Rotates the annotation object.
		/// </summary>
		/// <param name="clockWise">Specifies whether the annotation must be rotated clock wise or counter clock wise.</param>
		public void Rotate(bool clockWise) {
			RotateAboutPoint(clockWise, new Point(0, 0));
		}

		/// <summary>
		/// Flips the annotation object.
		/// </summary>
		/// <param name="horizontal">Specifies whther the annotation must be flipped horizontally or vertically.</param>
		public void Flip(bool horizontal) {
			FlipAboutAxis(horizontal, -1);
		}
		
		/// <summary>
		/// Gets the link to point to another area of the web.
		/// </summary>
		public virtual Link Link
		{
			get
			{
				if (LinkValue == null) 
				{
					LinkValue = new Link();
					LinkValue.Init(this, Container as ILinkHost);
				}
				return LinkValue;
			}
		}

		/// <summary>
		/// Gets or sets whether the annotation belongs to the plot area only.
		/// </summary>
		public bool PlotAreaOnly {
			get { return PlotOnly; }
			set { 
				PlotOnly = value;
			}
		}

		/// <summary>
		/// Gets or sets the anchoring style of the annotation.
		/// </summary>
		public AnchorStyles Anchor {
			get { return AnchorStyle; }
			set { 
				AnchorStyle = value;
				// Changing the anchor always drops any data attachment.
				Detach();
			}
		}

		/// <summary>
		/// Gets or sets the parent indicated by IUIObject interface.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public virtual IUIObject ExternalUIObject {
			get {
				return parent;
			}
			set {
				parent = value;
			}
		}

		/// <summary>
		/// Detaches the annotation object.
		/// An anchored annotation moves the annotation when the axis are translated, no matter the values.
		/// </summary>
		public void Detach() {
			SetAttach(AttachMode.None, null);
		}

		/// <summary>
		/// Anchors the annotation object.
		/// An anchored annotation moves the annotation when the axis are translated, no matter the values.
		/// </summary>
		///
		/// <param name="horizontalAlignment">The horizontal alignment in which the displacement refers to.</param>
		/// <param name="dx">The displacement on the logical scale X axis from the attachment point.</param>
		/// <param name="verticalAlignment">The vertical alignment in which the displacement refers to.</param>
		/// <param name="dy">The displacement on the logical scale Y axis.</param>
		public void Attach(StringAlignment horizontalAlignment, double dx, 
								StringAlignment verticalAlignment, double dy) {
			this.HorizontalAlign = horizontalAlignment;
			this.VerticalAlign = verticalAlignment;
			SetAttach(AttachMode.Point, new double[] {dx, dy});
		}
		
		/// <summary>
		/// Anchors the annotation object.
		/// An anchored annotation moves the annotation when the axis are translated, no matter the values.
		/// </summary>
		///
		/// <param name="dx">The displacement on the logical scale X axis from the attachment point.</param>
		/// <param name="dy">The displacement on the logical scale Y axis.</param>
		public void Attach(double dx, double dy)
		{
			// reset hAlign and vAlign
			this.VerticalAlign = this.HorizontalAlign = StringAlignment.Center;
			SetAttach(AttachMode.Point, new double[] {dx, dy});
		}

		/// <summary>
		/// Anchors the annotation object.
		/// An anchored annotation moves the annotation when the axis are translated, no matter the values.
		/// </summary>
		///
		/// <param name="dxLeft">The left displacement on the logical scale X axis from the attachment point.</param>
		/// <param name="dyTop">The top displacement on the logical scale Y axis.</param>
		/// <param name="dxRight">The right displacement on the logical scale X axis from the attachment point.</param>
		/// <param name="dyBottom">The bottom displacement on the logical scale Y axis.</param>
		public void Attach(double dxLeft, double dyTop, double dxRight, double dyBottom)
		{
			SetAttach(AttachMode.Elastic, new double[] {dxLeft, dyTop, dxRight, dyBottom});
		}

		/// <summary>
		/// Refresh an annotation to show the current state
		/// </summary>
		public void Refresh() {
			if (AttachStatus != AttachMode.None)
				ResizeTo(new Point(0, 0), new Point(0, 0));
			InvalidateArea();
		}


		#endregion


		#region Internal methods

		internal virtual HitFlag HitTestPoint(int x, int y) {
			return HitFlag.NoHit;
		}

		internal virtual int ProcessCommand(object first, object second, AnnObjCustCmd cmd) {
			return -1;
		}
		#endregion
		#region Internal properties


		internal System.Drawing.Size Size {
			get {
				return new Size(DisplayBounds.Right - DisplayBounds.Left, DisplayBounds.Bottom - DisplayBounds.Top);
			}
		}

		internal System.Drawing.Point Position {
			get {
				return new Point(DisplayBounds.Left, DisplayBounds.Top);
			}
		}
		#endregion
		#region External methods

		/// <summary>
		/// Releases all resources used by the this annotation.
		/// </summary>
		public void Dispose() {
			Dispose(true);
		}

		/// <summary>
		/// Releases the drawing resources used by the annotation.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (FillBrush != null) FillBrush.Dispose();
			if (BorderPen != null) BorderPen.Dispose();
		}

		#endregion

		#region Standard IUIObject methods and properties
		HitType IHitTestElement.HitType { get { return HitType.Annotation; } }
		object IHitTestElement.ContextData { get { return null; } }
		object IUIObject.GetValue(UIValue id) {
			// With an external parent, every value and string lookup goes to it.
			if (parent != null)
				return parent.GetValue(id);

			switch(id) {
				case LinkValueId:
					// With a click handler and no link, a temporary postback link is built for
					// each call and never stored.
					if (LinkValue == null && OwnerAnnotations.HasEvent) {
						Link link = new Link();
						link.Init(this, Container as ILinkHost);
						link.PostBack = true;
						return link;
					}
					return LinkValue;
				case CollectionValueId:
					return OwnerAnnotations;
			}
			return null;
		}

		int IUIObject.GetCommandMenu() { return -1; }

		string IUIObject.GetString(UIString id) {
			if (parent != null)
				return parent.GetString(id);

			switch (id) {
				case DisplayNameStringId:
					return displayName;
			}
			return null; 
		}

		bool IUIObject.MouseTrack(int x, int y) {
			return false;
		}

		void IUIObject.OnCommandEvent(object obj, CommandsEventArgs e, ref bool callNext) {
			if(e.nID == -1) {
				OwnerAnnotations.OnClick(new AnnotationEventArgs(this));
				callNext = true;
			}
		}
		#endregion

		#region IPersistable Members

		void IPersistable.Serialize(bool saving, IPersistBase pers) {
			Serialize(saving, pers);
		}

		protected virtual void Serialize(bool saving, DravoTec.WinForms.Internal.IPersistBase pers) {
			// persist the object rectangle
			GeometryHelpers.SerializeRectangle(saving, pers, string.Empty, ref RawBounds);

			// AttachStatus is read or written first because it decides whether LogicalPosition
			// exists in the stream.
			AttachStatus = (AttachMode)pers.Serialize("Attached", AttachStatus, AttachMode.None);
			if (AttachStatus != AttachMode.None) {
				// On load, an empty array is passed in, likely as a type hint for the reader; the
				// returned array replaces it.
				if (!saving)
					AttachValues = new double[0];
				AttachValues = (double[])pers.Serialize("LogicalPosition", AttachValues, null, LogicalPositionFlags);
			} else
				AttachValues = null;

			pers.Serialize("BackColor", ref this.BackColor);
			BorderLine = (Line) pers.Serialize("Border", BorderLine, null, 0);

			Permissions = (Rank)pers.Serialize("Enable", Permissions, DefaultPermissions);
			LinkValue = (Link) pers.Serialize("Link", LinkValue, null, 0);
			pers.Serialize("Visible", ref this.IsVisible, true);
			pers.Serialize("PaintBefore", ref this.PaintFirst, false);
			pers.Serialize("PlotAreaOnly", ref this.PlotOnly, false);
			AnchorStyle = (AnchorStyles)pers.Serialize("Anchor", AnchorStyle, AnchorStyles.Left|AnchorStyles.Top);

			HorizontalAlign = (StringAlignment)pers.Serialize("AttachHorizontal", HorizontalAlign, StringAlignment.Center);
			VerticalAlign = (StringAlignment)pers.Serialize("AttachVertical", VerticalAlign, StringAlignment.Center);

			// After loading, attachment and bounds are recomputed so the display matches the
			// loaded values.
			if (!saving)
				RefreshBounds();
		}

		#endregion
	}
}
