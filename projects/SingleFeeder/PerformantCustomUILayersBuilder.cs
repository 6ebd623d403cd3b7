using Telerik.Windows.Documents.UI.Layers;

namespace SingleFeeder
{
    /// <summary>
    /// Customized UI layers, used for enabling "active editing" form (for now targetArea only)
    /// Default is full rendering of RadDocument.
    /// The following layers are deactivated to improve rendering speed.
    /// </summary>
    public class PerformantCustomUILayersBuilder : UILayersBuilder
    {

        protected override void BuildUILayersOverride(Telerik.Windows.Documents.UI.IUILayerContainer uiLayerContainer)
        {
            base.BuildUILayersOverride(uiLayerContainer);


            // add highlighting layers
            uiLayerContainer.UILayers.AddAfter(DefaultUILayers.HighlightDecoration, new moduleHighlightLayer());
            // Added after the same anchor as the module layer, so it sits before the module layer.
            uiLayerContainer.UILayers.AddAfter(DefaultUILayers.HighlightDecoration, new VariantHighlightLayer());

            // remove Header & Footer layers
            uiLayerContainer.UILayers.Remove(DefaultUILayers.HeaderFooterLayer);
            uiLayerContainer.UILayers.Remove(DefaultUILayers.HeaderFooterOverlayLayer);

            // With these layers removed, table rows and columns cannot be resized with the mouse.
            uiLayerContainer.UILayers.Remove(DefaultUILayers.TableRowBordersResizeLayer);
            uiLayerContainer.UILayers.Remove(DefaultUILayers.TableColumnBordersResizeLayer);
        }
    }
}
