/*
 * Keeps an ordered list of AnnotationObject items that belong to one Annotations owner. The
 * CollectionBase hooks do the bookkeeping: inserted items get that owner, removed items are
 * deselected, and insert, remove and clear all raise the modified flag. HitTest searches from the
 * end of the list backwards, so later items win over earlier ones that overlap them.
 */
using System;
using System.Collections;
using System.Drawing;

namespace DravoTec.WinForms.Annotation
{
  public abstract class AnnotationListBase : CollectionBase, IDisposable
  {
    protected AnnotationListBase(Annotations annotations) : base()
    {
      this.annotations = annotations;
    }
    /// <summary>
    /// Disposes each item that implements IDisposable but leaves the items in the list.
    /// </summary>
    void IDisposable.Dispose()
    {
      IDisposable id;
      foreach(object o in List)
        if((id = (o as IDisposable)) != null)
          id.Dispose();
    }
    /// <summary>
    /// Changing the owner here does not re-own items already in the list; only later inserts get
    /// the new value.
    /// </summary>
    internal virtual Annotations Annotations
    {
      get
      {
        return annotations;
      }
      set
      {
        annotations = value;
      }
    }
    private Annotations annotations;
    /// <summary>
    /// The hard cast means a removed value that is not an AnnotationObject throws before the base
    /// hook runs.
    /// </summary>
    protected override void OnRemove(int index, object value)
    {
      ((AnnotationObject)value).OnSelectedChanged(false);
      base.OnRemove(index, value);
      modified = true;
    }
    protected override void OnInsert(int index, object value)
    {
      base.OnInsert(index, value);

      // The owner is set only for AnnotationObject values, because other types are passed over by
      // the as-cast.
      AnnotationObject ao = value as AnnotationObject;
      if(ao != null)
        ao.SetOwner(annotations);

      modified = true;
    }
    /// <summary>
    /// Clear does not go through OnRemove, so cleared items are not deselected here.
    /// </summary>
    protected override void OnClear()
    {
      base.OnClear();
      modified = true;
    }
    public void Add(AnnotationObject annObj)
    {
      List.Add(annObj);
    }
    public void Insert(int index, AnnotationObject annObj)
    {
      List.Insert(index, annObj);
    }
    public void Remove(AnnotationObject annObj)
    {
      List.Remove(annObj);
    }
    public bool Contains(AnnotationObject annObj)
    {
      return List.Contains(annObj);
    }
    public AnnotationObject this[int n]
    {
      get
      {
        return (AnnotationObject)List[n];
      }
    }
    public void CopyTo(AnnotationObject[] array, int index)
    {
      List.CopyTo(array, index);
    }
    public int IndexOf(AnnotationObject annObject)
    {
      return List.IndexOf(annObject);
    }
    /// <summary>
    /// Returns the first item, counting from the end, whose HitTestPixel result is positive. If
    /// nothing is hit, it returns null and lpwHitState keeps the result from index 0, or its old
    /// value if the list is empty.
    /// </summary>
    public AnnotationObject HitTest(Point ptMouse, ref HitFlag lpwHitState)
    {
      int i;

      for(i = Count - 1; i >= 0; i--)
      {
        AnnotationObject ao = this[i];
        lpwHitState = ao.HitTestPixel(ptMouse);

        if(lpwHitState > 0)
          break;
      }
      return i >= 0 ? this[i] : null;
    }
    /// <summary>
    /// Nothing in this class ever clears this flag.
    /// </summary>
    internal bool modified; // set when the list changes
  }
}
