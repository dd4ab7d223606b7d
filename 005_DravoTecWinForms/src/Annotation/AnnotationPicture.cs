/*
 * Shows an image inside a bordered rectangle annotation. Assigning Picture disposes the previous
 * image and closes any stream it came from, then caches the new image's size. SizeToFit and
 * painting read that cached size rather than the image. Painting fills and outlines the rectangle
 * and then draws the image. Stretch mode scales the whole image to the inner area. The other modes
 * copy pixels 1:1, clipped to fit, and Tile repeats the image across DisplayBounds. When the paint
 * rectangle is reversed, the image is mirrored.
 */
using System;
using System.Drawing;
using System.IO;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
	public sealed class AnnotationPicture:AnnotationObject
	{
		Image _pic=null;
		/// <summary>
		/// The stream the picture was loaded from. It is kept open with the image and closed
		/// together with it.
		/// </summary>
		Stream _stream=null;
		int _imageWidth=0;
        int _imageHeight = 0;
		AnnImageMode _mode;
		/// <summary>
		/// Initializes a new instance of the AnnotationPicture class.
		/// </summary>
		public AnnotationPicture()
		{
			_mode=AnnImageMode.Original;
		}
		public AnnotationPicture(Image pic):this()
		{
			Picture=pic;
			SizeToFit();
		}
		/// <summary>
		/// What to do with image if it does not match required bounds.
		/// </summary>
		public AnnImageMode Mode
		{
			get
			{
				return _mode;
			}
			set
			{
				_mode=value;
			}
		}

		/// <summary>
		/// Gets or sets image.
		/// </summary>
		public Image Picture
		{
			get
			{
				if(_pic!=null)
					return _pic;
				return null;
			}
			set
			{
                CloseImageStream();
				_pic=value;
				if(_pic!=null)
				{
					_imageWidth=_pic.Width;
					_imageHeight=_pic.Height;
				}
			}
		}

		/// <summary>
		/// Sizes bounds to fit content
		/// </summary>
		public void SizeToFit()
		{
			Rectangle r=RawBounds;
			// Bounds become the image size plus the border on both sides, so a 200x100 image with
			// a 2px border gives 204x104.
			r.Width=_imageWidth+(BorderLine.Width*2);
			r.Height=_imageHeight+(BorderLine.Width*2);
			RawBounds=r;
			RefreshBounds();
		}

		/// <summary>
		/// Paints the AnnotationPicture.
		/// </summary>
		protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
		{
			Rectangle intR=NormalizeRect(r);
			// The hit-test pass fills the whole rectangle so that any point inside it counts.
			if (hitTest)
                gx.FillRectangle(Brushes.Black, intR);
			else
			{
				gx.FillRectangle(FillBrush, intR.X, intR.Y, intR.Width, intR.Height);
				gx.DrawRectangle(BorderPen, intR.Left,intR.Top,intR.Width,intR.Height);

				if(_pic!=null)
				{
					int sourceWidth;
					int sourceHeight;
					int drawWidth=0;
					int drawHeight=0;
					bool tile=false;
					double hmm=0;
					double vmm=0;
					Graphics gr=gx.Graphics;
					Size size=Size;
					Color borderColor=BorderLine.Color;
					if(borderColor.A!=0)
					{
						// A border that is not fully transparent shrinks the image area by twice
						// its width minus one.
						int border=BorderLine.Width*2-1;
						size.Width-=border;
						size.Height-=border;
					}
					switch(_mode)
					{
						case AnnImageMode.Stretch:
							drawWidth=size.Width;
							drawHeight=size.Height;
							sourceWidth=_imageWidth;
							sourceHeight=_imageHeight;
							break;
						case AnnImageMode.Original:
						case AnnImageMode.Tile:
						default:
							// Original and Tile copy pixels unscaled, clipped to the space
							// available, so a 300x200 image in a 100x80 area shows its top-left
							// 100x80.
							tile=_mode==AnnImageMode.Tile;
							hmm=0.0003937007874016*gr.DpiX;
							vmm=0.0003937007874016*gr.DpiY;
							drawWidth=_imageWidth;
							drawHeight=_imageHeight;
							drawWidth=Math.Min(drawWidth,size.Width);
							drawHeight=Math.Min(drawHeight,size.Height);
							sourceWidth=(int)(drawWidth/hmm);
							sourceHeight=(int)(drawHeight/vmm);
							break;
					}
					// The source starts at the far edge with a negative extent, which mirrors the
					// image.
					bool flipH=r.Left>r.Right;
					bool flipV=r.Top>r.Bottom;
					int x,y;
					x=intR.Left+BorderLine.Width;
					y=intR.Top+BorderLine.Width;
					while(true)
					{
						// Only Stretch uses the full image as the source. The other modes copy
						// exactly drawWidth by drawHeight pixels.
						int srcWidth=_mode==AnnImageMode.Stretch ? sourceWidth : drawWidth;
						int srcHeight=_mode==AnnImageMode.Stretch ? sourceHeight : drawHeight;
						gx.DrawImage(_pic,new Rectangle(x,y,drawWidth,drawHeight),
							flipH ? _imageWidth : 0,flipV ? _imageHeight : 0,flipH ? -srcWidth : srcWidth,
							flipV ? -srcHeight : srcHeight,GraphicsUnit.Pixel,null);
						if(!tile)
							break;
						// Tiles run left to right across DisplayBounds and wrap to the next row at
						// the right edge. Drawing stops once a row would start at or past the
						// bottom, and tiles at the edges are clipped to the space left.
						x+=drawWidth;
						Rectangle cr=DisplayBounds;
						if(x>=cr.Right)
						{
							x=cr.Left;
							y+=drawHeight;
							if(y>=cr.Bottom)
								break;
						}
						drawWidth=_imageWidth;
						drawWidth=Math.Min(drawWidth,cr.Right-x);
						sourceWidth=(int)(drawWidth/hmm);
						drawHeight=_imageHeight;
						drawHeight=Math.Min(drawHeight,cr.Bottom-y);
						sourceHeight=(int)(drawHeight/vmm);
					}
				}
			}
		}

		internal void LoadFromStream(Stream stream)
		{
			// The picture is assigned before the stream is stored, because the setter closes any
			// stored stream. An image loaded from a stream needs that stream to stay open.
			Picture=Image.FromStream(stream);
			_stream=stream;
		}

		/// <summary>
		/// Serializes the object
		/// </summary>
		protected override void Serialize(bool saving, IPersistBase pers)
		{
			base.Serialize(saving,pers);
			_mode=(AnnImageMode)pers.Serialize("Mode",_mode,AnnImageMode.Original);
			pers.Serialize("Picture",ref _pic); 
			// The cached dimensions are refreshed after a load, because sizing and painting read
			// them rather than the image.
			if(!saving && _pic!=null)
			{
				_imageWidth=_pic.Width;
				_imageHeight=_pic.Height;
			}
		}		


		private void CloseImageStream()
		{
			if(_pic!=null)
			{
				_pic.Dispose();               
				_pic=null;
				// close image(s)
			}
			if(_stream!=null)
			{
				_stream.Close();
				_stream=null;
				// close stream, affiliated with image
			}
		}

		protected override void Dispose(bool disposing)
		{
			CloseImageStream();
            base.Dispose(disposing);
		}
	}
}
