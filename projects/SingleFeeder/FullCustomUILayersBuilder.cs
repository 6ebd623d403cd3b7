/*
 * Adds the module and variant highlight layers after the default highlight decoration layer of a
 * Telerik document view, keeping the other default layers the base class builds.
 */
using Telerik.Windows.Documents.UI.Layers;

namespace SingleFeeder
{
    public class FullCustomUILayersBuilder : UILayersBuilder
    {
        protected override void BuildUILayersOverride(Telerik.Windows.Documents.UI.IUILayerContainer uiLayerContainer)
        {
            base.BuildUILayersOverride(uiLayerContainer);

            uiLayerContainer.UILayers.AddAfter(DefaultUILayers.HighlightDecoration, new moduleHighlightLayer());
            uiLayerContainer.UILayers.AddAfter(DefaultUILayers.HighlightDecoration, new VariantHighlightLayer());
        }

    }
}
