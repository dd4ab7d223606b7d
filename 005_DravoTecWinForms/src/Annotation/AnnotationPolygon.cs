namespace DravoTec.WinForms.Annotation 
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Collections;
	using System.Windows.Forms;
	using System.ComponentModel.Design;

	using DravoTec.WinForms; 
	using DravoTec.WinForms.Internal;

// This class implements a polygon (triangle, diamond, etc.)
	/// <summary>
	/// This class implements a polygon of AnnotationObject class.
	/// </summary>
	public sealed class AnnotationPolygon : AnnotationObject 
	{
		const int	sizeStep = 4;	// growth step of the vertex buffer and handle size
		int			numVertex;		// number of vertices of the polygon
		int			hitVertex;		// index of vertex being moved
		Point		hitPos;			// anchor of hit vertex
		bool		creating;		// the polygon is still being drawn
		int			vertexSize;		// allocated size of points
		bool		closed;			// is the polygon closed
		Point []	points;			// polygon coordinates
		Point []	savedPoints;	// coordinates saved before resizing

		/// <summary>
		///	Constructor.
		/// </summary>
		public AnnotationPolygon()
		{
			hitVertex = -1;
			numVertex = 0;
			points = null;
			vertexSize = 0;
			closed = true;
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		/// <param name="points">Polygon coordinates.</param>
		public AnnotationPolygon(Point [] points) : this()
		{
			Vertices = points;
		}

		/// <summary>
		///	Checks whether a vertex handle is hit.
		/// </summary>
		/// <param name="pos">Hit coordinates.</param>
		internal override HitFlag HitTest(Point pos)
		{
			if (! IsVisible || ! IsSelected || creating)
				return HitFlag.NoHit;
			// Vertex editing requires the Rank1 permission.
			if ((Permissions & Rank.Rank1) != Rank.Rank1)
				return HitFlag.NoHit;
			for (int i = 0; i < numVertex; i++)
			{
				// The handle covers 2 pixels to the left and above the vertex and 1 pixel to the
				// right and below.
				Rectangle R = new Rectangle(
					points[i].X-2, points[i].Y-2,
					sizeStep, sizeStep);
				if (R.Contains(pos)) 
				{
					hitVertex	= i;
					hitPos		= points[i];
					return (HitFlag) 2630;
				}
			}
			return HitFlag.NoHit;
		}

		/// <summary>
		/// Paints the vertex handles of the current polygon.
		/// </summary>
		/// <param name="g">Graphics device.</param>
		internal override void PaintHandles(IGraphicsEx g)
		{
			if (creating)
				return;
			for (int n = 0; n < numVertex; n++)
			{
				Rectangle R = new Rectangle(
					points[n].X-2, points[n].Y-2,
					sizeStep, sizeStep);
				g.FillRectangle(Brushes.Black, R);
			}
		}

		/// <summary>
		/// Translates the polygon's coordinates.
		/// </summary>
		/// <param name="dx">X - translation distance.</param>
		/// <param name="dy">Y - translation distance.</param>
		/// <param name="inPixels">Pixel or client units.</param>
		/// <param name="fromBounds">Passed to the base class.</param>
		internal override void MoveBy(int dx, int dy, bool inPixels, bool fromBounds)
		{
			Rectangle bounds = RawBounds;
			Rectangle cbounds = CommittedBounds;
			// Vertices are placed relative to the committed bounds, not the raw ones. With raw
			// left 110, committed left 100 and dx 5, the vertices shift by -5 and end 5 units
			// right of the committed position.
			int	cdx = bounds.Left - cbounds.Left;
			int	cdy = bounds.Top - cbounds.Top;
			if (points != null) 
			{
				for (int n = 0; n < numVertex; n++)
				{
					points[n].X += dx - cdx;
					points[n].Y += dy - cdy;
				}
			}
			// The base call runs after the vertices move because it updates the bounds that cdx
			// and cdy were read from.
			base.MoveBy(dx, dy, inPixels, fromBounds);
		}

		/// <summary>
		/// Adds a vertex at the given coordinates and captures it.
		/// </summary>
		/// <param name="x">X - coordinate.</param>
		/// <param name="y">Y - coordinate.</param>
		/// <returns>HitFlag.Capture.</returns>
		internal override HitFlag HitTestPoint(int x, int y)
		{
			hitPos.X = x;
			hitPos.Y = y;
			// The first click adds the vertex twice, so a second, movable vertex exists as the
			// rubber-band end from the start.
			SetVertexAt(numVertex, x, y);
			if (numVertex == 1)
				SetVertexAt(numVertex, x, y);
			// The newest vertex is the one the following ResizeBy calls move.
			hitVertex = numVertex-1;
			RecalcBounds();
			return HitFlag.Capture;
		}

		/// <summary>
		///	Moves the hit vertex relative to its anchor.
		/// </summary>
		/// <param name="dx">X - additive coordinate translation.</param>
		/// <param name="dy">Y - additive coordinate translation.</param>
		/// <param name="useBounds">Completes the operation and commits the bounds.</param>
		/// <param name="hit">Hit type returned by calling Annotation.HitTest method.</param>
		/// <param name="scaleToPage">Scales the objects for printing.</param>
		internal override void ResizeBy(int dx, int dy,
			bool useBounds, HitFlag hit, bool scaleToPage)
		{
			// An empty polygon means the user is drawing it point by point; HitTest and
			// PaintHandles stay inactive until drawing ends.
			if (0 == numVertex)
				creating = true;
			if (hitVertex < 0)
				return;
			points[hitVertex] = hitPos;
			// Each call rebuilds the vertex from its anchor, so dx and dy are the total offset
			// since the hit, not a step; anchor (10,10) with dx 3 gives X 13 on every call with
			// that dx.
			if ((hit & HitFlag.SizeUp) == HitFlag.SizeUp) 
				points[hitVertex].Y += dy;
			if ((hit & HitFlag.SizeDown) == HitFlag.SizeDown) 
				points[hitVertex].Y += dy;
			if ((hit & HitFlag.SizeLeft) == HitFlag.SizeLeft) 
				points[hitVertex].X += dx;
			if ((hit & HitFlag.SizeRight) == HitFlag.SizeRight) 
				points[hitVertex].X += dx;
			if (! useBounds)
				return;
			if (creating)
			{
				creating = false;
				// While drawing, the last vertex is the rubber-band point following the cursor, so
				// finishing drops it and trims the buffer to the exact vertex count.
				numVertex--;
				vertexSize = numVertex;
				Point [] arr = new Point[vertexSize];
				Array.Copy(points, 0, arr, 0, numVertex);
				points = arr;
			}
			ComputeBounds();
			CommitBounds(scaleToPage);
		}
	
		/// <summary>
		/// Rotates this instance of the polygon.
		/// </summary>
		/// <param name="counterclockwise">If true, the rotatation is made 90 degrees counterclockwise, and clockwise, otherwise.</param>
		/// <param name="center">Reference point of rotation.</param>
		internal override void RotateAboutPoint(bool counterclockwise, Point center)
		{
			if (center.IsEmpty) 
			{
				Rectangle R = RawBounds;
				// The +1 rounds the midpoint up; with left 0 and right 9 the center X is 5.
				center.X = (R.Left+R.Right+1)/2;
				center.Y = (R.Top+R.Bottom+1)/2;
			}
			for (int i = 0; i < numVertex; i++)
			{
				Point p = points[i];
				// A quarter turn about center. With center (0,0) and counterclockwise, (1,0) goes
				// to (0,1) and (0,1) goes to (-1,0).
				points[i].X = center.X + (counterclockwise
					? -(p.Y - center.Y)
					: p.Y - center.Y);
				points[i].Y = center.Y - (counterclockwise
					? -(p.X - center.X)
					: p.X - center.X);
			}
			RecalcBounds();
		}

		/// <summary>
		/// Reflects this instance of the polygon horizontally or vertically.
		/// If center is negative, reflects it in place about the middle of its bounding box.
		/// </summary>
		/// <param name="horizontal">Determines whether vertical or horizontal reflection is applied.</param>
		/// <param name="center">Sum of the reflected edges, as the base class takes it.</param>
		internal override void FlipAboutAxis(bool horizontal, int center)
		{
			base.FlipAboutAxis(horizontal, center);
			Point axis = Point.Empty;
			if (center >= 0)
			{
				// The same value serves as the axis for both directions.
				axis.X = axis.Y = center;
			}
			else
			{
				Rectangle R = RawBounds;
				// Without a center, the axis is the sum of the bounding box's edges, which the
				// base class's edge swap leaves unchanged.
				axis.X = R.Left + R.Right;
				axis.Y = R.Top + R.Bottom;
			}
			for (int i = 0; i < numVertex; i++)
			{
				// Reflection maps v to axis - v, as the base class maps the edges; with axis 10,
				// Y 8 becomes 2.
				if (horizontal)
					points[i].Y = axis.Y - points[i].Y;
				else
					points[i].X = axis.X - points[i].X;
			}
		}

		/// <summary>
		/// Paints the polygon, or the polyline when it is open.
		/// </summary>
		/// <param name="gx">Graphics device.</param>
		/// <param name="hitTest">Not used.</param>
		/// <param name="r">Not used.</param>
		protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
		{
			if (numVertex <= 1)
				return;
			if (creating)
			{
				// While drawing, only the rubber-band segment is painted; hitVertex is at least 1
				// here because drawing starts with two vertices.
				gx.DrawLine(BorderPen,
					points[hitVertex-1].X, points[hitVertex-1].Y,
					points[hitVertex].X, points[hitVertex].Y);
				return;
			}
			if (closed && numVertex > 2)
			{
				gx.FillPolygon(FillBrush, points);
				gx.DrawPolygon(BorderPen, points);
				return;
			}
			int last = numVertex-1;
			for (int i = 0; i < last; i++)
				gx.DrawLine(BorderPen, points[i].X, points[i].Y, points[i+1].X, points[i+1].Y);
		}

		/// <summary>
		/// Draws the reversible outline of the polygon while it is dragged.
		/// </summary>
		/// <param name="g">Not used.</param>
		internal override void DrawDragOutline(IGraphicsEx g)
		{
			// Reversible lines invert the screen pixels, so drawing the same outline a second time
			// erases it; coordinates go to screen space and are clipped to the client area.
			int last = numVertex-1;
			Control window = (Control) Container.Window;
			Rectangle clip = window.RectangleToScreen(window.ClientRectangle);
			Color backColor = window.BackColor;
			Point p1, p2;
			for (int i = 0; i < last; i++)
			{
				p1 = window.PointToScreen(points[i]);
				p2 = window.PointToScreen(points[i+1]);
				if (GeometryHelpers.ClipLine(ref p1, ref p2, ref clip))
					ControlPaint.DrawReversibleLine(p1, p2, backColor);
			}
			// The closing edge is left out while drawing, so the outline stays an open polyline.
			if (closed && numVertex > 2 && ! creating)
			{
				p1 = window.PointToScreen(points[last]);
				p2 = window.PointToScreen(points[0]);
				if (GeometryHelpers.ClipLine(ref p1, ref p2, ref clip))
					ControlPaint.DrawReversibleLine(p1, p2, backColor);
			}
		}

		/// <summary>
		/// Scales the polygon's coordinates.
		/// </summary>
		/// <param name="scaleTo">Scale numerator.</param>
		/// <param name="scaleFrom">Scale denominator.</param>
		/// <returns>The result of the base class.</returns>
		internal override bool ResizeTo(Point scaleTo, Point scaleFrom)
		{
			Rectangle oldBounds = RawBounds;
			bool resized = base.ResizeTo(scaleTo, scaleFrom);
			if (points == null)
				return resized;
			if (resized)
			{
				// The unscaled vertices are kept so RestoreSavedBounds can bring them back.
				savedPoints = new Point[points.Length];
				points.CopyTo(savedPoints, 0);
				for (int i = 0; i < numVertex; i++)
				{
					// Integer math truncates; X 7 scaled by 2/3 gives 4.
					points[i].X = points[i].X * scaleTo.X / scaleFrom.X;
					points[i].Y = points[i].Y * scaleTo.Y / scaleFrom.Y;
				}
			}
			else if ((int) AttachStatus != 0)
			{
				for (int i = 0; i < numVertex; i++)
				{
					// When attached and not rescaled, vertices follow the shift of the bounds made
					// by the base call.
					points[i].X = points[i].X - oldBounds.X + RawBounds.X;
					points[i].Y = points[i].Y - oldBounds.Y + RawBounds.Y;
				}
			}
			return resized;
		}

		/// <summary>
		/// Restores the coordinates saved before resizing.
		/// </summary>
		internal override void RestoreSavedBounds()
		{
			if (savedPoints != null)
			{
				base.RestoreSavedBounds();
				// The saved array goes back as it was; with no saved copy, the polygon is moved
				// back to its saved position.
				points = savedPoints;
			}
			else
			{
				Rectangle saved = SavedBounds;
				Rectangle shown = DisplayBounds;
				MoveBy(saved.X - shown.X, saved.Y - shown.Y, true, false);
			}
			savedPoints = null;
		}

		/// <summary>
		/// Sets the coordinates of a given polygon vertex.
		/// </summary>
		/// <param name="vertex">Vertex index.</param>
		/// <param name="x">X - coordinate.</param>
		/// <param name="y">Y - coordinate.</param>
		internal void SetVertexAt(int vertex, int x, int y)
		{
			if (vertex >= numVertex)
			{
				numVertex = vertex+1;
				if (numVertex > vertexSize)
				{
					// given the number of vertices has grown to 
					// exceed the max expected, a new buffer must
					// be allocated so as to accommodate the new
					// size. Of course, it can be that this is the
					// first vertex of the polygon.
					int		s = vertexSize;
					// Capacity is rounded up to a multiple of sizeStep, so 5 vertices allocate 8
					// and the next 3 additions need no copy.
					vertexSize = ((numVertex+sizeStep-1)/sizeStep)*sizeStep;
					if (points != null) 
					{
						Point [] arr = new Point[vertexSize];
						// Only the s old slots are copied; any gap between them and the new vertex
						// stays at (0,0).
						Array.Copy(points, 0, arr, 0, s);
						points = arr;
					}
					else
						points = new Point[vertexSize];
				}
			}
			if (points == null)
				return;
			points[vertex].X = x;
			points[vertex].Y = y;
		}

		/// <summary>
		///	Calculates the bounding box from the vertices.
		/// </summary>
		void ComputeBounds()
		{
			int	left, right, top, bottom;
			// At least one vertex is required here; the box spans the outermost vertex
			// coordinates.
			left = right = points[0].X;
			top = bottom = points[0].Y;
			for (int v = 1; v < numVertex; v++)
			{
				left	= Math.Min(left,   points[v].X);
				right	= Math.Max(right,  points[v].X);
				top		= Math.Min(top,    points[v].Y);
				bottom	= Math.Max(bottom, points[v].Y);
			}
			RawBounds = Rectangle.FromLTRB(left, top, right, bottom);
		}


		/// <summary>
		/// Gets the number of vertex.
		/// </summary>
		public int NumVertex
		{
			get { return numVertex; }
		}


		/// <summary>
		/// Gets or sets a value that indicates the vertex coordinates.
		/// </summary>
		public ICollection Vertices
		{
			get { return points; }
			set
			{
				// The vertices are copied into a buffer of exact size, so the next added vertex
				// reallocates it.
				points = new Point[value.Count];
				value.CopyTo(points, 0);
				vertexSize = numVertex = points.Length;
				RecalcBounds();
			}
		}


		/// <summary>
		///	Recalculates the bounding box.
		/// </summary>
		public void RecalcBounds()
		{
			ComputeBounds();
			RefreshBounds();
		}

		
		/// <summary>
		///	Gets or sets a value that indicates whether the polygon is closed.
		/// </summary>
		public bool Closed
		{
			get { return closed; }
			set { closed = value; }
		}

		/// <summary>
		/// Saves or loads the polygon.
		/// </summary>
		/// <param name="saving">Direction of serialization. Pass <b>true</b> for saving.</param>
		/// <param name="pers">Persistence object.</param>
		protected override void Serialize(bool saving, IPersistBase pers)
		{
			pers.Serialize("Closed", ref closed, true);
			if (! saving)
				points = new Point [0];
			points = (Point []) pers.Serialize("Vertices", points, null, (ObjFlags) 32);
			if (! saving)
				vertexSize = numVertex = points.Length;
			base.Serialize(saving, pers);
		}
	}
}
