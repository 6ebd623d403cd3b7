using System.Windows;

namespace SFEditorBase
{
    /// <summary>
    /// Describes the different editors and document elements available
    /// </summary>
    public enum sfElement
    {
        /// <summary>
        /// Chapter with title and content
        /// </summary>
        Kapitel,

        /// <summary>
        /// simple base element 
        /// </summary>
        baseElement,
    }
}
