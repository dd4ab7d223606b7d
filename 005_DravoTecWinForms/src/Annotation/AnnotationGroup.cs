using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Collections.Generic;

namespace DravoTec.WinForms.Annotation
{
    /// <summary>
    /// Represents a group of annotation objects.
    /// </summary>
    public sealed class AnnotationGroup : AnnotationObject
    {
        #region Fields
        /// <summary>
        /// Member list; every attribute, move, resize, flip, rotate and paint call on the group is
        /// forwarded to the objects in it.
        /// </summary>
        internal SelectionList Members;

        #endregion

        #region Constructors
        public AnnotationGroup()
        {
            // The list is created with a null owner; SetOwner later assigns the Annotations
            // collection to it.
            Members = new SelectionList(null);
        }

        /// <summary>
        /// Constructs an AnnotationGroup instance with an collection of AnnotationObject.
        /// </summary>
        /// <param name="annotationObjects"></param>
        public AnnotationGroup (AnnotationObject[] annotationObjects) : this()
        {
            for (int i = 0; i < annotationObjects.Length; ++i)
            {
                Members.Add(annotationObjects[i]);
            }
            // Bounds are taken from the visible members only, so a group whose members are all
            // hidden gets whatever GetVisibleBounds returns for none.
            RecalcBounds();
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Does not draw anything; the members are drawn by the group.
        /// </summary>
        /// <param name="gx"></param>
        /// <param name="hitTest"></param>
        /// <param name="r"></param>
        protected override void IntPaint(DravoTec.WinForms.Internal.IGraphicsEx gx, bool hitTest, Rectangle r)
        {
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Resizes the group and each of its members.
        /// </summary>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <returns></returns>
        internal override bool  ResizeTo(Point p0, Point p1)
        {
 	        // Non-short-circuit OR: every member is resized even after one reports a change, and
 	        // true is returned if the group or any member changed.
 	        bool bot = base.ResizeTo(p0, p1);
            foreach (AnnotationObject ao in Members)
            {
                bot |= ao.ResizeTo(p0,p1);
            }
            return bot;
        }


        /// <summary>
        /// Restores the saved bounds of the group and of each member.
        /// </summary>
        internal override void RestoreSavedBounds()
        {
            // The group's own bounds are restored first, then each member's, so group and members
            // go back to the same saved state together.
            base.RestoreSavedBounds();
            foreach (AnnotationObject ao in Members)
            {
                ao.RestoreSavedBounds();
            }
        }

        /// <summary>
        /// Adds an annotation object to the child-objects collection.
        /// </summary>
        /// <param name="annotation"></param>
        internal void AddMember(AnnotationObject annotation)
        {
            Members.Add(annotation);
            Rectangle rb = annotation.Bounds;
            Rectangle r = RawBounds;
            // Grows the current bounds to enclose the new member; for example bounds X=10,W=50 and
            // a member at X=4 give X=4,W=56, keeping the right edge at 60.
            if (rb.X < r.X)
            {
                // Width must be computed from the old X before X moves, or the right edge would
                // shift.
                r.Width = r.Right - rb.Left;
                r.X = rb.Left;
            }
            if (rb.Right > r.Right)
            {
                r.Width = rb.Right - r.Left;
            }
            if (rb.Y < r.Y)
            {
                r.Height = r.Bottom - rb.Top;
                r.Y = rb.Top;
            }
            if (rb.Bottom > r.Bottom)
            {
                r.Height = rb.Bottom - r.Top;
            }

            // All three bound sets are set to the same rectangle so drawing, committing and raw
            // geometry agree after the add.
            RawBounds = r;
            CommittedBounds = r;
            DisplayBounds = r;
        }

        #endregion
        #region Public Properties
        /// <summary>
        /// Gets the annotation group's member list.
        /// </summary>
        public AnnotationListBase List 
        { 
            get { return Members; } 
        }

        /// <summary>
        /// Gets or sets the line style of the annotation object's member.
        /// </summary>
        public override Line Border 
        { 
            // Index 0 is passed for the member attributes; what the list returns when members
            // differ or the list is empty depends on SelectionList.
            get { return (Line) Members.GetAttribute(StdAttr.Border, 0); }
            set { Members.SetAttribute(StdAttr.Border, 0, value); }
        }

        /// <summary>
        /// Gets or sets the color of the annotation object's member.
        /// </summary>
        public override Color Color 
        { 
            get { return (Color) Members.GetAttribute(StdAttr.Color, 0); }
            set { Members.SetAttribute(StdAttr.Color, 0, value); }
        }

        /// <summary>
        /// Gets or sets the hatch pattern of the annotation object's member.
        /// </summary>
        public override HatchStyle Pattern 
        { 
            get { return (HatchStyle) Members.GetAttribute(StdAttr.Pattern, 0); }
            set { Members.SetAttribute(StdAttr.Pattern, 0, value); }
        }

        /// <summary>
        /// Gets the link property of the annotation object, and passes it to the annotation object's members.
        /// </summary>
        public override Link Link 
        { 
            get 
            {
                // Reading Link also pushes the group's link to every member, so members share the
                // group's link after any read.
                Link link = base.Link;
                Members.SetAttribute(StdAttr.Link, 0, link);
                return link;
            }
        }

        /// <summary>
        /// Gets or sets the UI object of the annotation object's member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override DravoTec.WinForms.Internal.IUIObject ExternalUIObject
        {
            get
            {
                return base.ExternalUIObject;
            }
            set
            {
                base.ExternalUIObject = value;
                // The UI object is passed on to the members so they report to the same UI as the
                // group.
                Members.SetExternalUIObject(value);
            }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Get an attribute property of the group's child object.
        /// </summary>
        /// <param name="sa"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        internal override object GetStdAttr(StdAttr sa, int index)
        {
            return Members.GetAttribute(sa, index);
        }

        /// <summary>
        /// Set a group child object's attribute.
        /// </summary>
        /// <param name="sa"></param>
        /// <param name="index"></param>
        /// <param name="o"></param>
        internal override void SetStdAttr(StdAttr sa, int index, object o)
        {
            Members.SetAttribute(sa, index, o);
        }

        /// <summary>
        /// Test if a child object of a visible group includes the current point, and return a mouse hit object.
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        internal override HitFlag HitTestPixel(Point pt)
        {
            HitFlag hit;
            if (! IsVisible ) 
                return HitFlag.NoHit;
            foreach (AnnotationObject ao in Members)
            {
                // Members are tested in list order and the first positive hit wins, so earlier
                // members take precedence where they overlap.
                if ((hit = ao.HitTestPixel(pt))  > 0)
                    return hit;
            }
            return HitFlag.NoHit;
        }
        #endregion


        /// <summary>
        /// Renders the annotation object's child annotation objects.
        /// </summary>
        /// <param name="gx"></param>
        internal override void PaintWithContext(DravoTec.WinForms.Internal.IGraphicsEx gx)
        {
            object ocr = null;
            bool setCurrent = false;
            // The group is made the current object only when a link or an event handler needs it;
            // the previous current object is restored afterwards so nesting stays intact.
            if (LinkValue != null || OwnerAnnotations.HasEvent)
            {
                ocr = gx.CurrentObject;
                gx.CurrentObject = this;
                setCurrent = true;
            }
            if (IsVisible)
            {
                Members.Draw(gx);
            }
            if (setCurrent)
                gx.CurrentObject = ocr;

        }
        internal override void DrawDragOutline(DravoTec.WinForms.Internal.IGraphicsEx gx)
        {
            if (IsVisible)
            {
                Members.PaintSafely(gx);
            }
        }

        internal override bool IsEditing()
        {
            // A group always reports itself as editing.
            return true;
        }

        internal override void MoveBy(int x, int y, bool start, bool finished)
        {
            base.MoveBy(x, y, start, finished);
            // Members receive the same offset and start/finished flags so they move in step with
            // the group.
            Members.Arrange(x,y,start,finished);
        }


        internal override void ResizeBy(int x, int y, bool start, HitFlag tm, bool o)
        {
            // On the first call the base resize is skipped and the current bounds are re-applied,
            // so members are laid out against the starting rectangle.
            if (!start)
            {
                base.ResizeBy (x,y, start, tm, o);
            }
            SetRectangle(RawBounds, start);
        }

        internal override void FlipAboutAxis(bool h, int e)
        {
            base.FlipAboutAxis(h, e);
            // A value of -1 means flip about the group's own centre; the sum of opposite edges is
            // passed, for example Top 10 and Bottom 50 give 60.
            if (e == -1)
            {
                Rectangle r = RawBounds;
                if (h)
                {
                    e = r.Top + r.Bottom;
                }
                else
                {
                    e = r.Left + r.Right;
                }
            }
            Members.UpdateState(h,e);
        }

        internal override void RotateAboutPoint(bool b, Point p)
        {
            // An empty point means rotate about the group's centre; (0,0) therefore can't be asked
            // for as an explicit pivot and is taken as the centre.
            if (p.IsEmpty)
            {
                p = Point.Empty;
                Rectangle r = RawBounds;
                p.X = (r.Left + r.Right)/2;
                p.Y = (r.Top + r.Bottom)/2;
            }
            base.RotateAboutPoint(b,p);
            Members.UpdateAtPoint(b,p);
        }

        internal override void SetRectangle(Rectangle newBounds, bool b)
        {
            Size oldSize = Size.Empty;
            Point oldP = Point.Empty;
            Rectangle newR = Rectangle.Empty;
            // The old position and size are captured before the base call changes them; members
            // are scaled from these values.
            Point oldPos = Position;
            Size oldSz = Size;

            base.SetRectangle(newBounds, b);
            oldSize.Width = newBounds.Right - newBounds.Left;
            oldSize.Height = newBounds.Bottom - newBounds.Top;
            oldP.X = newBounds.Left;
            oldP.Y = newBounds.Top;
            foreach(AnnotationObject ao in Members)
            {
                // calculte new position for each group member
                newR = ao.Rectangle;
                // Each edge is mapped proportionally from the old bounds to the new ones, for
                // example old X=0,W=100, new X=0,W=200 sends a member edge at 30 to 60. The mapped
                // right and bottom edges are turned back into extents, and a zero old width or
                // height only shifts the member along that axis.
                int right = newR.Right, bottom = newR.Bottom;
                if (oldSz.Width != 0)
                {
                    newR.X = oldSize.Width * (newR.Left - oldPos.X)/oldSz.Width + oldP.X;
                    newR.Width = oldSize.Width * (right - oldPos.X)/oldSz.Width + oldP.X - newR.X;
                }
                else
                    newR.X += oldP.X - oldPos.X;
                if (oldSz.Height != 0)
                {
                    newR.Y = oldSize.Height * (newR.Top - oldPos.Y)/oldSz.Height + oldP.Y;
                    newR.Height = oldSize.Height * (bottom - oldPos.Y)/oldSz.Height + oldP.Y - newR.Y;
                }
                else
                    newR.Y += oldP.Y - oldPos.Y;
                ao.SetRectangle(newR,b);
            }
        }

        internal override void SetOwner(Annotations annotations)
        {
            base.SetOwner(annotations);
            ((AnnotationListBase)Members).Annotations = annotations;
            foreach (AnnotationObject ao in Members)
            {
                ao.SetOwner(annotations);
            }
        }

        public void RecalcBounds()
        {
            // recalc rectangle
            RawBounds = Members.GetVisibleBounds();
            RefreshBounds();
        }

      #region Implementation of Serializable - used to persist annotation objects and its attributes
        /// <summary>
        /// Serializes/deserializes the annotation object.
        /// </summary>
        /// <param name="saving"></param>
        /// <param name="pers"></param>
        override protected void Serialize(bool saving, DravoTec.WinForms.Internal.IPersistBase pers)
        {
            base.Serialize(saving, pers);
            // The member list is assigned from the persisted value, so loading replaces the whole
            // list.
            Members = (SelectionList)pers.Serialize("List", Members, null, (DravoTec.WinForms.Internal.ObjFlags)68);
        }
        #endregion
    }

}
