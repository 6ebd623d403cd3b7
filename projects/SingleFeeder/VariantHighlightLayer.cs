/*
 * Decoration layer for the Telerik editor that marks variant ranges, the content between
 * VariantRangeStart and VariantRangeEnd, with a highlight, brackets and text blocks. Each viewport
 * update hands this work to DecorationUILayerHelper. Elements added through AddDecorationElement
 * are coloured by their type before the base layer adds them.
 */
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using Telerik.Windows.Documents.UI;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.UI.Layers;
using System.Windows;

namespace SingleFeeder
{
    public class VariantHighlightLayer: DecorationUILayerBase, IDecorationUILayerSF
    {
        public const double VariantNameTextHeight = 20d;

        /// <summary>
        /// Public field, so the name returned by Name can be changed per instance.
        /// </summary>
        public string customLayerName = "SF_Variant";

      
        public override string Name
        {
            get
            {
                return customLayerName;
            }
        }

        public override void UpdateUIViewPortOverride(UILayerUpdateContext context)
        {
            DecorationUILayerHelper helper = new DecorationUILayerHelper(this);
            helper.UpdateHighlight<VariantRangeStart, VariantRangeEnd>(context);
            helper.UpdateBrackets<VariantRangeStart, VariantRangeEnd>(context);
            helper.UpdateTextBlocks<VariantRangeStart, VariantRangeEnd>(context);
        }

        public void AddDecorationElement<T>(T element) where T : UIElement
        {
            // Rectangles and text block backgrounds get the translucent fill, and polylines get
            // the opaque bracket stroke. Any other element is added uncoloured.
            if (element is Rectangle)
            {
                (element as Rectangle).Fill = FillBrush;
            }
            else if (element is Polyline)
            { 
                (element as Polyline).Stroke = BracketBrush;
            }
            else if (element is TextBlock)
            {
                (element as TextBlock).Background = FillBrush;
            }

            base.AddDecorationElement(element);
        }

        /// <summary>
        /// Alpha 60 of 255 lets the text under the highlight show through; the bracket brush uses
        /// the same colour at full opacity.
        /// </summary>
        private static readonly Brush FillBrush = new SolidColorBrush(Color.FromArgb(60, 230, 60, 60));
        private static readonly Brush BracketBrush = new SolidColorBrush(Color.FromArgb(255, 230, 60, 60));
    }
}
