/*
 * Applies one editing or painting operation to every selected annotation by looping over the list
 * and forwarding to the matching method of each object. Attribute reads are the exception and
 * consult only the first entry.
 */
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
    public class SelectionList:AnnotationListBase
    {
        public SelectionList(Annotations annotations):base(annotations)
        {
        }

        // Methods

        internal void CompleteAll()
        {
            foreach(AnnotationObject obj in this)
                obj.InvalidateArea();
        }

        internal object GetAttribute(StdAttr attribute,int defaultValue)
        {            
            // Only the first selected object is read, so a mixed selection reports that object's
            // value.
            return this[0].GetStdAttr(attribute,defaultValue);
        }
        
        internal void SetAttribute(StdAttr attribute,int iObj,object value)
        {
            foreach(AnnotationObject obj in this)			
                obj.SetStdAttr(attribute,iObj,value);
        }

        internal void SetExternalUIObject(IUIObject external)
        {
            foreach(AnnotationObject obj in this)
                obj.ExternalUIObject=external;
        }

        internal Rectangle GetVisibleBounds()
        {
            Rectangle r;
            Rectangle ret=Rectangle.Empty;
            // The union of the bounds of all visible objects. It stays Rectangle.Empty when none
            // is visible.
            foreach(AnnotationObject obj in this)
                if(obj.Visible)
                {
                    r=obj.Bounds;
                    if(ret.IsEmpty)
                        ret=r;
                    else
                        ret=Rectangle.Union(ret,r);
                }

            return ret;
        }		

        
        internal void Arrange(int deltaX,int deltaY,bool doLogic,bool doUpdate)
        {
            foreach(AnnotationObject obj in this)
                obj.MoveBy(deltaX,deltaY,doLogic,doUpdate);
        }
        

        internal void Draw(IGraphicsEx gx)
        {
            foreach(AnnotationObject obj in this)
                obj.PaintWithContext(gx);
        }
        

        internal void PaintSafely(IGraphicsEx gx)
        {
            // The try surrounds the whole loop, so a SecurityException silently stops outline
            // drawing for the objects still remaining.
            try
            {				
                foreach(AnnotationObject obj in this)
                    obj.DrawDragOutline(gx);
            }
            catch(System.Security.SecurityException )
            {
            }
        }

        
        internal void UpdateState(bool value,int idx)
        {
			foreach(AnnotationObject obj in this)
                obj.FlipAboutAxis(value,idx);
        }


        internal void UpdateAtPoint(bool value,Point p)
        {
            foreach(AnnotationObject obj in this)
                obj.RotateAboutPoint(value,p);
        }

        
        internal void ProcessHit(int df,int ix,bool doLogic,HitFlag hitFlag)
        {
            // Every object receives the same df, ix and hit flag, so the whole selection resizes
            // by one step.
            foreach(AnnotationObject obj in this)
                obj.ResizeBy(df,ix,doLogic,hitFlag);
        }
        

        internal void Attach(AttachMode attachMode)
        {
            // Null is passed as the second argument of SetAttach for every object.
            foreach(AnnotationObject obj in this)
                obj.SetAttach(attachMode,null);
        }
    }
}
