/*
 * Draws a GraphicsPath as an annotation and stretches it from the rectangle it held when captured
 * to the object's current bounds. Capturing sets RawBounds and _fRect to the same rectangle; later
 * resizing moves RawBounds away from it.
 */
using DravoTec.WinForms.Internal;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DravoTec.WinForms.Annotation
{
	public sealed class AnnotationPath:AnnotationObject
	{
		GraphicsPath _path;
		/// <summary>
		/// The path's bounds when captured, truncated to whole pixels: the reference the stored
		/// coordinates are scaled from.
		/// </summary>
		Rectangle _fRect;

        public AnnotationPath() { }

		public AnnotationPath(GraphicsPath path)
		{
			_path=path;
			InitialUpdate();
			RefreshBounds();
		}

		void InitialUpdate()
		{
			RectangleF b=_path.GetBounds();
			RawBounds=new Rectangle((int)b.X,(int)b.Y,(int)b.Width,(int)b.Height);
			_fRect=RawBounds;
		}

        internal override HitFlag HitTest(Point mouse)
        {
            return HitFlag.NoHit;
        }

		protected override void IntPaint(IGraphicsEx gx,bool hitTest,Rectangle r)
		{
			// A zero-sized captured side keeps factor 1. Example: captured 100x50 and current
			// 200x50 give xFac 2 and yFac 1.
			float xFac=_fRect.Width==0?1.0F:(float)RawBounds.Width/(float)_fRect.Width;
			float yFac=_fRect.Height==0?1.0F:(float)RawBounds.Height/(float)_fRect.Height;
			if(xFac==0.0F || yFac==0.0F)
				return;
			Matrix m=gx.Transform;
			// Appended in this order: shift the captured origin to zero, scale, then shift to the
			// current origin. With captured (10,10) and current (20,30), the point (60,35) lands
			// at (120,55).
			gx.TranslateTransform(-_fRect.X,-_fRect.Y,MatrixOrder.Append);
			gx.ScaleTransform(xFac,yFac,MatrixOrder.Append);
			gx.TranslateTransform(RawBounds.X,RawBounds.Y,MatrixOrder.Append);
			gx.FillPath(FillBrush,_path);
			gx.DrawPath(BorderPen,_path);
			gx.Transform=m;
		}

		/// <summary>
		/// Serializes the object
		/// </summary>
		protected override void Serialize(bool saving, IPersistBase pers)
		{
			float x=0F,y=0F;
			short type=0;
			PointF[] ppt=null;
			int count=0;
			byte[] types=null;
			if(saving)
			{
				count=_path.PointCount;
				ppt=_path.PathPoints;
				types=_path.PathTypes;
			}
			// The count goes first so that a load knows how many points and types to allocate.
			pers.Serialize("Count",ref count,0);
			if(!saving)
			{
				ppt=new PointF[count];
				types=new byte[count];
			}
			for(int i=0;i<count;i++)
			{
				if(saving)
				{
					x=ppt[i].X;
					y=ppt[i].Y;
					type=types[i];
				}
				pers.Serialize("",ref x,0F);
				pers.Serialize("",ref y,0F);
				// Each path type byte is widened to a short for storage and narrowed back on load.
				pers.Serialize("",ref type,(short)0);
				if(!saving)
				{
					ppt[i].X=x;
					ppt[i].Y=y;
					types[i]=(byte)type;
				}
			}
			if(!saving)
			{
				// On load, the path is rebuilt and its bounds are captured again before the base
				// class state is read.
				_path=new GraphicsPath(ppt,types);
				InitialUpdate();
			}
			base.Serialize(saving,pers);
		}
	}
}
