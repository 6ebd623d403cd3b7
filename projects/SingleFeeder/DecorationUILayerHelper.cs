/*
 * Draws decorations over the visible layout of a Telerik rich-text document: bracket polylines at
 * range start and end markers, name labels at variant range starts, and highlight rectangles over
 * text inside a field range. Each Update method takes a UILayerUpdateContext, walks the visible
 * layout boxes and hands each WPF shape to the client layer given to the constructor.
 * UpdateHighlight first decides whether the viewport opens inside a range. It then batches inline
 * boxes and lets FlushBoxes turn each batch into one rectangle per visual line.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Telerik.Windows.Documents.DocumentStructure;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.UI.Layers;
using WPFPoint = System.Windows.Point;

namespace SingleFeeder
{
 internal class DecorationUILayerHelper
 {
  /// <summary>
  /// Receives every shape this helper creates; it is set once in the constructor.
  /// </summary>
  IDecorationUILayerSF clientLayer;

  public DecorationUILayerHelper(IDecorationUILayerSF clientLayer)
  {
   this.clientLayer = clientLayer;
  }

  public void UpdateBrackets<TStart, TEnd>(UILayerUpdateContext context)
   where TStart : FieldRangeStartBase
   where TEnd : FieldRangeEndBase
  {
   // The filter keeps only TStart and TEnd markers, so one bracket is drawn per visible start
   // marker and per visible end marker.
   foreach (AnnotationMarkerLayoutBox layoutBox in context.GetVisibleLayoutBoxes<AnnotationMarkerLayoutBox>(this.SectionAnnotationFilter<TStart, TEnd>))
   {
    this.AddRangeBracket(layoutBox);
   }
  }

  public void UpdateTextBlocks<TStart, TEnd>(UILayerUpdateContext context)
   where TStart : VariantRangeStart
   where TEnd : VariantRangeEnd
  {
   foreach (AnnotationMarkerLayoutBox layoutBox in context.GetVisibleLayoutBoxes<AnnotationMarkerLayoutBox>(this.SectionAnnotationFilter<TStart, TEnd>))
   {
    // End markers pass the filter too, but AddRangeText draws nothing for them because they are
    // not VariantRangeStart.
    this.AddRangeText<TStart>(layoutBox);
   }
  }

  public void UpdateHighlight<TStart, TEnd>(UILayerUpdateContext context)
   where TStart : FieldRangeStartBase
   where TEnd : FieldRangeEndBase
  {
   bool sectionIsOpen = false;
   List<InlineLayoutBox> boxesList = new List<InlineLayoutBox>();
   LayoutBox parent = null;

   // These bands are used only to decide whether the first visible box already lies inside a range
   // whose start marker is scrolled out of view.
   List<RectangleF> rectanglePoints = this.GetRangeRectanglesRaw<TStart, TEnd>(context.Presenter.Owner.Document);

   IEnumerable<InlineLayoutBox> visibleLayoutBoxes = context.GetVisibleLayoutBoxes<InlineLayoutBox>();
   if (visibleLayoutBoxes.Count() > 0)
   {
    InlineLayoutBox box = visibleLayoutBoxes.First();

    foreach (RectangleF rect in rectanglePoints)
    {
     // Example: a start box at Y=100 and an end box at Y=900 with height 20 give the band
     // 100..920. A first visible box at Y=400 intersects it, so highlighting begins switched on.
     if (box.BoundingRectangle.IntersectsWith(rect))
     {
      sectionIsOpen = true;
      break;
     }
    }
   }

   foreach (InlineLayoutBox inlineLayoutBox in visibleLayoutBoxes)
   {
    // Boxes collected before a start marker lie outside any range, so they are discarded rather
    // than drawn.
    if (inlineLayoutBox.AssociatedDocumentElement is TStart)
    {
     this.FlushBoxes(boxesList, false);
     sectionIsOpen = true;
    }
    else if (inlineLayoutBox.AssociatedDocumentElement is TEnd)
    {
     this.FlushBoxes(boxesList, sectionIsOpen);
     sectionIsOpen = false;
    }
    else if (inlineLayoutBox.IsFormattingSymbol && inlineLayoutBox.Text == FormattingSymbolLayoutBox.ENTER)
    {
     this.FlushBoxes(boxesList, sectionIsOpen);
    }
    else if (parent != null && parent != inlineLayoutBox.Parent)
    {
     this.FlushBoxes(boxesList, sectionIsOpen);
     boxesList.Add(inlineLayoutBox);
    }
    else
    {
     boxesList.Add(inlineLayoutBox);
    }
    parent = inlineLayoutBox.Parent;
   }

   // Boxes that remain after the last marker reach the end of the viewport, so they are drawn if a
   // range is still open.
   this.FlushBoxes(boxesList, sectionIsOpen);
  }

  private List<RectangleF> GetRangeRectanglesRaw<TStart, TEnd>(RadDocument document)
   where TStart : FieldRangeStartBase
   where TEnd : FieldRangeEndBase
  {
   RectangleF totalDocumentBoundingRectangle = document.DocumentLayoutBox.BoundingRectangle;
   float totalWidth = totalDocumentBoundingRectangle.Width;
   List<RectangleF> result = new List<RectangleF>();

   foreach (TStart sectionRangeStart in document.EnumerateChildrenOfType<TStart>())
   {
    // Starts whose End is not a TEnd contribute no band.
    TEnd sectionRangeEnd = sectionRangeStart.End as TEnd;
    if (sectionRangeEnd != null)
    {
     RectangleF start = sectionRangeStart.FirstLayoutBox.BoundingRectangle;
     RectangleF end = sectionRangeEnd.FirstLayoutBox.BoundingRectangle;
     RectangleF rect = new RectangleF(0, start.Y, totalWidth, end.Y + end.Height - start.Y);
     result.Add(rect);
    }
   }
   return result;
  }

  private bool SectionAnnotationFilter<TStart, TEnd>(AnnotationMarkerLayoutBox marker)
   where TStart : FieldRangeStartBase
   where TEnd : FieldRangeEndBase
  {
   return marker.AssociatedAnnotationMarker is TStart || marker.AssociatedAnnotationMarker is TEnd;
  }

  private void AddRangeBracket(AnnotationMarkerLayoutBox marker)
  {
   WPFPoint sp;
   WPFPoint ep;
   DecorationUILayerHelper.GetPointsForDecorationElement(marker, out sp, out ep);

   Polyline bracket = new Polyline();
   Panel.SetZIndex(bracket, 5);
   bracket.StrokeThickness = 1;
   // Start brackets get 2-unit ticks that point right from a vertical line. End brackets get ticks
   // that point left.
   if (marker.AssociatedAnnotationMarker is AnnotationRangeStart)
   {
    bracket.Points.Add(new WPFPoint(sp.X + 2, sp.Y));
    bracket.Points.Add(sp);
    bracket.Points.Add(ep);
    bracket.Points.Add(new WPFPoint(ep.X + 2, ep.Y));
   }
   else
   {
    bracket.Points.Add(new WPFPoint(sp.X - 2, sp.Y));
    bracket.Points.Add(sp);
    bracket.Points.Add(ep);
    bracket.Points.Add(new WPFPoint(ep.X - 2, ep.Y));
   }
   clientLayer.AddDecorationElement<Polyline>(bracket);
  }

  private void AddRangeText<TStart>(AnnotationMarkerLayoutBox marker)
   where TStart : VariantRangeStart
  {
   // The cast is to VariantRangeStart rather than TStart, so any variant range start gets a label.
   VariantRangeStart rangeStart = marker.AssociatedAnnotationMarker as VariantRangeStart;
   if (rangeStart != null)
   {
    WPFPoint sp;
    WPFPoint ep;
    DecorationUILayerHelper.GetPointsForDecorationElement(marker, out sp, out ep);

    TextBlock textBlock = new TextBlock() { Text = rangeStart.Name, Height = 20, Padding = new Thickness(2) };
    // The label sits its own 20-unit height above the top point and 10 units to the right of it.
    Canvas.SetTop(textBlock, sp.Y - 20);
    Canvas.SetLeft(textBlock, sp.X + 10);
    clientLayer.AddDecorationElement<TextBlock>(textBlock);
   }
  }

  /// <summary>
  /// The line's height is taken from the neighbouring inline box: the next box for a start marker
  /// (its left edge), the previous box for an end marker (its right edge). Example: line baseline
  /// offset 14, box baseline offset 10 and box top 104 give top Y=100; with line height 20, bottom
  /// Y=120.
  /// </summary>
  private static void GetPointsForDecorationElement(AnnotationMarkerLayoutBox marker, out WPFPoint topPoint, out WPFPoint bottomPoint)
  {
   InlineLayoutBox firstLayoutBox = marker;
   if (marker.AssociatedAnnotationMarker is AnnotationRangeStart)
   {
    firstLayoutBox = (InlineLayoutBox)marker.GetNextSiblingForDocumentElement(null);
    topPoint = new WPFPoint(firstLayoutBox.ControlBoundingRectangle.Left, firstLayoutBox.ControlBoundingRectangle.Top - (firstLayoutBox.LineInfo.BaselineOffset - firstLayoutBox.BaselineOffset));
    bottomPoint = new WPFPoint(topPoint.X, topPoint.Y + firstLayoutBox.LineInfo.Height);
   }
   else
   {
    firstLayoutBox = (InlineLayoutBox)marker.GetPreviousSiblingForDocumentElement(null);
    topPoint = new WPFPoint(firstLayoutBox.ControlBoundingRectangle.Right, firstLayoutBox.ControlBoundingRectangle.Top - (firstLayoutBox.LineInfo.BaselineOffset - firstLayoutBox.BaselineOffset));
    bottomPoint = new WPFPoint(topPoint.X, topPoint.Y + firstLayoutBox.LineInfo.Height);
   }
  }

  private void FlushBoxes(List<InlineLayoutBox> boxesList, bool openSectionRangeStarts)
  {
   if (boxesList.Count == 0)
   {
    return;
   }

   // When no range is open, the batch is cleared without drawing.
   if (openSectionRangeStarts)
   {
    float top = boxesList[0].ControlBoundingRectangle.Top;
    List<InlineLayoutBox> boxes = new List<InlineLayoutBox>();

    foreach (InlineLayoutBox box in boxesList)
    {
     // Each rise in Top starts a new rectangle, so wrapped text gets one rectangle per line.
     // Example: tops 100, 100, 120 give two rectangles.
     if (box.ControlBoundingRectangle.Top > top)
     {
      this.AddRectangleForBoxes(boxes);
      boxes = new List<InlineLayoutBox>();
      top = box.ControlBoundingRectangle.Top;
     }
     boxes.Add(box);
    }
    this.AddRectangleForBoxes(boxes);
   }

   boxesList.Clear();
  }

  private void AddRectangleForBoxes(List<InlineLayoutBox> innerBoxesList)
  {
   RectangleF newRect = new RectangleF();
   newRect.X = innerBoxesList[0].ControlBoundingRectangle.Left;
   // The width runs from the first box's left edge to the last box's right edge, and AddRectangle
   // clamps a negative result to 0.
   newRect.Width = innerBoxesList[innerBoxesList.Count - 1].ControlBoundingRectangle.Right - newRect.X;
   newRect.Y = innerBoxesList.Min(s => s.ControlBoundingRectangle.Top);
   newRect.Height = innerBoxesList.Max(s => s.ControlBoundingRectangle.Bottom) - newRect.Y;
   this.AddRectangle(newRect);
  }

  private void AddRectangle(RectangleF rect)
  {
   Rectangle rectangle = new Rectangle();
   rectangle.Width = System.Math.Max(0, rect.Width);
   rectangle.Height = rect.Height;
   Canvas.SetTop(rectangle, rect.Top);
   Canvas.SetLeft(rectangle, rect.Left);
   clientLayer.AddDecorationElement<Rectangle>(rectangle);
  }
 }
}
