using System.Resources;

namespace sfEditor_
{
    /// <summary>
    /// The editor's own texts for the Telerik controls (RadRichTextBoxResources.resx), which
    /// Telerik's LocalizationManager reads; a text not in it keeps Telerik's own.
    /// </summary>
    internal static class RadRichTextBoxResources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("sfEditor_.RadRichTextBoxResources", typeof(RadRichTextBoxResources).Assembly);
                }
                return resourceManager;
            }
        }
    }
}
