/*
 * Saves and restores an AdjustableArrowCap through a single Serialize method that works in both
 * directions. Each property is copied into a local, passed by reference to the persister, and
 * written back. Saving therefore leaves the cap unchanged, while loading applies the stored value
 * or the default.
 */
using DravoTec.WinForms.Internal;
using System.Drawing.Drawing2D;

namespace DravoTec.WinForms.Annotation
{
    public sealed class SerializableArrowCap : IPersistable
	{
		internal AdjustableArrowCap arrowCap;

		public SerializableArrowCap()
		{
		}

		public SerializableArrowCap(AdjustableArrowCap adjustableArrow)
		{
			arrowCap=adjustableArrow;
		}

		#region IPersistable Members

		void IPersistable.Serialize(bool saving, IPersistBase pers)
		{			
			// A wrapper built with the parameterless constructor gets a cap here. Its 5, 5, filled
			// setup matches the Height, Width and Filled defaults below.
			if(arrowCap==null)
				arrowCap=new AdjustableArrowCap(5,5,true);
			arrowCap.BaseCap=(LineCap)pers.Serialize("BaseCap",arrowCap.BaseCap,LineCap.Triangle );
			float _baseInset=arrowCap.BaseInset;
			pers.Serialize("BaseInset",ref _baseInset,1F);
			arrowCap.BaseInset=_baseInset;
			bool _filled=arrowCap.Filled;
			pers.Serialize("Filled",ref _filled,true);
			arrowCap.Filled=_filled;
			float _height=arrowCap.Height;
			pers.Serialize("Height",ref _height,5f);
			arrowCap.Height=_height;

			float _width=arrowCap.Width;
			pers.Serialize("Width",ref _width,5f);
			arrowCap.Width=_width;

			float _middleInset=arrowCap.MiddleInset;
			pers.Serialize("MiddleInset",ref _middleInset,0f);
			arrowCap.MiddleInset=_middleInset;

			arrowCap.StrokeJoin=(LineJoin)pers.Serialize("StrokeJoin",arrowCap.StrokeJoin,LineJoin.Miter);

			float _widthScale=arrowCap.WidthScale;
			pers.Serialize("WidthScale",ref _widthScale,1F);
			arrowCap.WidthScale=_widthScale;
		}

		#endregion
	}
}
