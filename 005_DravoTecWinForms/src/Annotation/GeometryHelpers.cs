/*
 * Provides static integer geometry routines for annotations: clipping a segment to a rectangle,
 * saving or loading a rectangle, scaling, direction-aware inflation, and combining flags. ClipLine
 * uses the two private helpers, which compute where the segment crosses a vertical or horizontal
 * edge. They return Point.Empty when there is no crossing within the rectangle's other extent. All
 * arithmetic is done in int, so every division truncates.
 */
using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
  class GeometryHelpers
  {
    /// <summary>
    /// Interpolates the segment's y at x == flag and accepts it only if Top &lt;= y &lt;= Bottom; a
    /// vertical segment has no single crossing.
    /// </summary>
    static Point LimitLineToRect(
      ref Point ptLineBegin, 
      ref Point ptLineEnd, 
      ref Rectangle rectLimit, 
      int flag)
    {
      if (ptLineBegin.X == ptLineEnd.X)    // The line is vertical
        return Point.Empty;

      int y = ptLineBegin.Y + ((ptLineEnd.Y - ptLineBegin.Y) * (flag - ptLineBegin.X)) / (ptLineEnd.X - ptLineBegin.X);
      if ((y < rectLimit.Top) || (y > rectLimit.Bottom))
        return Point.Empty;

      return new Point(flag, y);
    }
    /// <summary>
    /// Mirrors LimitLineToRect along the other axis: it interpolates x at y == flag and accepts it
    /// only within Left..Right.
    /// </summary>
    static Point LimitLineToRectY(
      ref Point ptLineBegin, 
      ref Point ptLineEnd, 
      ref Rectangle rectLimit, 
      int flag)
    {
      if (ptLineBegin.Y == ptLineEnd.Y)    // The line is horizontal
        return Point.Empty;

      int x = ptLineBegin.X + (ptLineEnd.X -ptLineBegin.X) * (flag - ptLineBegin.Y) / (ptLineEnd.Y - ptLineBegin.Y);
      if ((x < rectLimit.Left) || (x > rectLimit.Right))
        return Point.Empty;

      return new Point(x, flag);
    }
    /// <summary>
    /// Returns false only when both endpoints lie outside the rectangle. Otherwise each edge that
    /// an endpoint lies past replaces that endpoint with the crossing point. Example: for rect
    /// (10,10,100,100), begin (50,50) and end (150,50), the right edge gives (110,50), which
    /// becomes the new end.
    /// </summary>
    public static bool ClipLine(ref Point ptLineBegin, ref Point ptLineEnd, ref Rectangle rectLimit)
    {
      if (!rectLimit.Contains(ptLineBegin) && !rectLimit.Contains(ptLineEnd))
        return false;

      if ((ptLineBegin.X < rectLimit.Left) || (ptLineEnd.X < rectLimit.Left))
      {
        Point ptLeft = LimitLineToRect(ref ptLineBegin, ref ptLineEnd, ref rectLimit, rectLimit.Left);
        if (!ptLeft.IsEmpty)
        {
          // The endpoint with the smaller X is the one past the left edge, so that one is
          // replaced.
          if (ptLineBegin.X >= ptLineEnd.X)
            ptLineEnd = ptLeft;
          else
            ptLineBegin = ptLeft;
        }
      }
      if ((ptLineBegin.X > rectLimit.Right) || (ptLineEnd.X > rectLimit.Right))
      {
        Point ptRight = LimitLineToRect(ref ptLineBegin, ref ptLineEnd, ref rectLimit, rectLimit.Right);
        if (!ptRight.IsEmpty)
        {
          if (ptLineBegin.X >= ptLineEnd.X)
            ptLineBegin = ptRight;
          else
            ptLineEnd = ptRight;
        }
      }
      if ((ptLineBegin.Y < rectLimit.Top) || (ptLineEnd.Y < rectLimit.Top))
      {
        Point ptTop = LimitLineToRectY(ref ptLineBegin, ref ptLineEnd, ref rectLimit, rectLimit.Top);
        if (!ptTop.IsEmpty)
        {
          if (ptLineBegin.Y >= ptLineEnd.Y)
            ptLineEnd = ptTop;
          else
            ptLineBegin = ptTop;
        }
      }
      if ((ptLineBegin.Y > rectLimit.Bottom) || (ptLineEnd.Y > rectLimit.Bottom))
      {
        Point ptBottom = LimitLineToRectY(
          ref ptLineBegin, 
          ref ptLineEnd, 
          ref rectLimit, 
          rectLimit.Bottom);

        if (!ptBottom.IsEmpty)
        {
          if (ptLineBegin.Y >= ptLineEnd.Y)
            ptLineBegin = ptBottom;
          else
            ptLineEnd = ptBottom;
        }
      }
      return true;
    }
    /// <summary>
    /// When reverse is true, rect supplies the values and is never changed. When false, the four
    /// values start at 0 and whatever Serialize leaves in them is copied into rect. Keys are prefix
    /// plus Left, Top, Width or Height.
    /// </summary>
    public static void SerializeRectangle(bool reverse, IPersistBase persObj, string prefix, ref Rectangle rect)
    {
      int left = 0;
      int top = 0;
      int width = 0;
      int height = 0;

      if (reverse)
      {
        left = rect.X;
        top = rect.Y;
        width = rect.Width;
        height = rect.Height;
      }

      persObj.Serialize(prefix + "Left", ref left, 0);
      persObj.Serialize(prefix + "Top", ref top, 0);
      persObj.Serialize(prefix + "Width", ref width, 0);
      persObj.Serialize(prefix + "Height", ref height, 0);

      if (!reverse)
      {
        rect.X = left;
        rect.Y = top;
        rect.Width = width;
        rect.Height = height;
      }
    }
    public static void ScaleRectangle(ref Rectangle rect, Point newSize, Point currentSize)
    {
      // The guard prevents division by zero. Multiplying before dividing keeps precision: X=30 and
      // Width=60 scaled from 100 to 200 become 60 and 120.
      if (!newSize.IsEmpty && currentSize.X != 0 && currentSize.Y != 0)
      {
        rect.X = (rect.X * newSize.X) / currentSize.X;
        rect.Width = (rect.Width * newSize.X) / currentSize.X;
        rect.Y = (rect.Y * newSize.Y) / currentSize.Y;
        rect.Height = (rect.Height * newSize.Y) / currentSize.Y;
      }
    }
    public static void InflateByDirection(ref Rectangle rect, int amountX, int amountY)
    {
      // Flipping the sign for a reversed rectangle makes it grow in magnitude too: Width -20 with
      // amountX 5 becomes -30.
      rect.Inflate(rect.Left <= rect.Right ? amountX : -amountX,
        rect.Top <= rect.Bottom ? amountY : -amountY);
    }
    public static bool HasZeroArea(Rectangle rect)
    {
      // Only exact zero counts, so a negative width or height does not.
      return (rect.Width == 0 || rect.Height == 0);
    }
    public static Rank CombineFlags(Rank flags1, Rank flags2, bool set)
    {
      // When set is true the bits of flags2 are added; otherwise they are cleared from flags1.
      return set ? flags1 | flags2 : flags1 & ~flags2;
    }
  }
}
