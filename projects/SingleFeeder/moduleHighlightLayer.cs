/*
 * Draws a highlight and brackets around document ranges that are bounded by moduleRangeStart and
 * moduleRangeEnd, as a named decoration layer of the Telerik rich text editor. On each viewport
 * update, a DecorationUILayerHelper bound to this layer runs a highlight pass and then a bracket
 * pass. AddDecorationElement colours rectangles with the fill brush and polylines with the bracket
 * brush before it adds them to the layer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.UI;
using Telerik.Windows.Documents.UI.Layers;
namespace SingleFeeder
{
    public class moduleHighlightLayer : DecorationUILayerBase, IDecorationUILayerSF
    {
        /// <summary>
        /// The field is public and mutable, so each instance can change the name that Name returns;
        /// it defaults to SF_Module.
        /// </summary>
        public string customLayerName = "SF_Module";

        /// <summary>
        /// The fill has the same colour channels as BracketBrush but a low alpha, so it is
        /// translucent; both brushes are static and shared by every layer instance.
        /// </summary>
        private static readonly Brush FillBrush = new SolidColorBrush(Color.FromArgb(0x3C, 0x3C, 0x3C, 0xE6));
        private static readonly Brush BracketBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0x3C, 0x3C, 0xE6));

        public override string Name
        {
            get
            {
                return customLayerName;
            }
        }

        public override void UpdateUIViewPortOverride(UILayerUpdateContext context)
        {
            // A new helper is created for each update and is bound to this layer.
            DecorationUILayerHelper helper = new DecorationUILayerHelper(this);
            helper.UpdateHighlight<moduleRangeStart, moduleRangeEnd>(context);
            helper.UpdateBrackets<moduleRangeStart, moduleRangeEnd>(context);
        }
        public void AddDecorationElement<T>(T element) where T : UIElement
        {
            // Any element that is neither a Rectangle nor a Polyline is added without a colour
            // change.
            if (element is Rectangle)
                (element as Rectangle).Fill = FillBrush;
            else if (element is Polyline)
                (element as Polyline).Stroke = BracketBrush;

            base.AddDecorationElement(element);
        }
    }
}
