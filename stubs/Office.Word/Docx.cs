// Part of the Word stand-in: reads and writes a document's text as a plain .docx (paragraphs only).
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Word
{
    internal static class Docx
    {
        private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private const string MainRelationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";

        /// <summary>
        /// The paragraphs of the main document part, each ending in '\r'.
        /// </summary>
        public static string ReadText(string path)
        {
            using (Package package = Package.Open(path, FileMode.Open, FileAccess.Read))
            {
                PackageRelationship main = package.GetRelationshipsByType(MainRelationship).First();
                PackagePart part = package.GetPart(PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), main.TargetUri));
                using (Stream stream = part.GetStream())
                {
                    var paragraphs = XDocument.Load(stream).Descendants(W + "p")
                        .Select(p => string.Concat(p.Descendants(W + "t").Select(t => t.Value)) + "\r");
                    return string.Concat(paragraphs);
                }
            }
        }

        public static void Write(string path, string text)
        {
            var body = new XElement(W + "body", text.TrimEnd('\r').Split('\r').Select(p =>
                new XElement(W + "p", new XElement(W + "r", new XElement(W + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), p)))));
            using (Package package = Package.Open(path, FileMode.Create))
            {
                var uri = new Uri("/word/document.xml", UriKind.Relative);
                PackagePart part = package.CreatePart(uri, "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml");
                using (Stream stream = part.GetStream())
                    new XDocument(new XElement(W + "document", new XAttribute(XNamespace.Xmlns + "w", W), body)).Save(stream);
                package.CreateRelationship(uri, TargetMode.Internal, MainRelationship);
            }
        }
    }
}
