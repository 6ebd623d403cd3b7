/*
 * Reads the package's design map document, which lists the paths of the other package files in src
 * attributes of idPkg elements under the Document root. Story and spread paths are returned in
 * full as arrays. The styles and preferences lookups return the first match, or null when there is
 * none.
 */
using System.Linq;
using System.Xml;

namespace SingleFeeder
{
    internal class IDMLDesignMap:IDMLPart
    {
 
        public IDMLDesignMap(IDMLContainer container, string filename)
            : base(container, filename)
        { }
        
        public string[] GetStoryFileNames()
        {
            var nodes = document.SelectNodes<XmlAttribute>(IDMLElementName.Document, IDMLExtensions.Xmlns(IDMLElementName.Story, IDMLNamespace.idPkg), IDMLAttributeName.src);
             return nodes.Select(att => att.Value).ToArray();
        }

        public string[] GetSpreadFileNames()
        {
            var nodes = document.SelectNodes<XmlAttribute>(IDMLElementName.Document, IDMLExtensions.Xmlns(IDMLElementName.Spread, IDMLNamespace.idPkg), IDMLAttributeName.src);
            return nodes.Select(att => att.Value).ToArray();
        }


        /// <summary>
        /// Only the first styles entry is used; any further entries are ignored.
        /// </summary>
        public string GetStylesFileName()
        {
            var nodes = document.SelectNodes<XmlAttribute>(IDMLElementName.Document, IDMLExtensions.Xmlns(IDMLElementName.Styles, IDMLNamespace.idPkg), IDMLAttributeName.src);
            return nodes.Select(att => att.Value).FirstOrDefault();
        }


        public string GetPreferencesFileName()
        {
            var nodes = document.SelectNodes<XmlAttribute>(IDMLElementName.Document, IDMLExtensions.Xmlns(IDMLElementName.Preferences, IDMLNamespace.idPkg), IDMLAttributeName.src);
            return nodes.Select(att => att.Value).FirstOrDefault();
        }
    }
}
