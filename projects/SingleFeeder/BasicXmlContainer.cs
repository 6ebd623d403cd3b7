using System;
using System.IO;
using System.Xml;

namespace SingleFeeder
{
    /// <summary>
    /// Reads or writes the XML of the database record id through the stream.
    /// </summary>
    public delegate bool ReadWriteXmlDelegate(int id, Stream stream);

    /// <summary>
    /// Base of the containers that hold a document as an XML tree stored in the database; the
    /// delegates read and write that XML.
    /// </summary>
    public class BasicXmlContainer
    {
        protected XmlDocument xmlDocument;
        private ReadWriteXmlDelegate getXml;
        private ReadWriteXmlDelegate updateXml;

        public BasicXmlContainer(ReadWriteXmlDelegate getXml, ReadWriteXmlDelegate updateXml)
        {
            this.getXml = getXml;
            this.updateXml = updateXml;
        }

        /// <summary>
        /// Loads the XML of record id; false (and the document unchanged) when there is none.
        /// </summary>
        protected bool LoadXml(int id)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                if (!getXml(id, stream) || stream.Length == 0)
                {
                    return false;
                }
                stream.Position = 0;
                XmlDocument loaded = new XmlDocument();
                loaded.Load(stream);
                xmlDocument = loaded;
                return true;
            }
        }

        /// <summary>
        /// Writes the XML into record id.
        /// </summary>
        protected bool UpdateXml(int id)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                xmlDocument.Save(stream);
                stream.Position = 0;
                return updateXml(id, stream);
            }
        }
    }
}
