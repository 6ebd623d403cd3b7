using Ionic.Zip;
using System.Xml;
using System.IO;

namespace SingleFeeder
{
    /// <summary>
    /// An idml part is the smallest part of an idml package that described complete information of either a story, or the mapping between part, or a master spread, or a spread
    /// </summary>
    internal class IDMLPart
    {
        protected ZipEntry zipEntry;
        protected XmlDocument document;
        protected IDMLContainer container;
        private string m;
        public string Filename
        {
            get { return m; }
            protected set { m = value; }
        }

        public IDMLPart(IDMLContainer container, string filename)
        {
            // The entry is looked up and parsed immediately, so a missing file fails during
            // construction.
            this.zipEntry = container.GetEntryWithFileName(filename);
            this.document = IDMLContainer.LoadZipEntryAsXml(zipEntry);
            this.container = container;
            this.Filename = filename;
        }

        public void Close()
        {
            document.UnregisterNamespaces();
        }

        public void ReplaceZipEntryWithCurrentContent()
        {
            // The content is rewritten with two-space indentation and CRLF line breaks.
            var memoryStream = new MemoryStream();
            var writterSettings = new XmlWriterSettings()
            {
                Indent = true,
                IndentChars = "  ",
                NewLineChars = "\r\n",
                NewLineHandling = NewLineHandling.Replace
            };
            var writer = XmlWriter.Create(memoryStream, writterSettings);
            document.Save(writer);
            // Rewinding is needed so the new entry reads the saved XML from the start instead of
            // an empty tail.
            memoryStream.Position = 0;
            // The old entry is removed before one with the same file name is created.
            container.RemoveZipEntry(zipEntry);
            zipEntry = container.CreateNewZipEntry(Filename, memoryStream);
            // The writer is closed only after the stream is handed over; the stream is not closed
            // here, since the new entry is built from it.
            writer.Close();
        }
    }
}
