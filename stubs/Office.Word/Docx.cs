// Part of the Word stand-in: reads and writes a document's text as a plain .docx (paragraphs only),
// with its document variables (w:docVars of the settings part).
using System;
using System.Collections.Generic;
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
        private const string SettingsRelationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/settings";

        /// <summary>
        /// The paragraphs of the main document part, each ending in '\r'; the document variables
        /// (of the settings part) go into variables where given.
        /// </summary>
        public static string Read(string path, Variables variables = null)
        {
            using (Package package = Package.Open(path, FileMode.Open, FileAccess.Read))
            {
                PackageRelationship main = package.GetRelationshipsByType(MainRelationship).First();
                Uri mainUri = PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), main.TargetUri);
                PackagePart part = package.GetPart(mainUri);
                PackageRelationship settings = part.GetRelationshipsByType(SettingsRelationship).FirstOrDefault();
                if (variables != null && settings != null)
                {
                    using (Stream stream = package.GetPart(PackUriHelper.ResolvePartUri(mainUri, settings.TargetUri)).GetStream())
                    {
                        foreach (XElement variable in XDocument.Load(stream).Descendants(W + "docVar"))
                        {
                            object value = (string)variable.Attribute(W + "val");
                            variables.Add((string)variable.Attribute(W + "name"), ref value);
                        }
                    }
                }
                using (Stream stream = part.GetStream())
                {
                    // Only w:t text is kept. Tabs, breaks, fields and table cell markers are
                    // dropped, though Word's text shows them as characters.
                    var paragraphs = XDocument.Load(stream).Descendants(W + "p")
                        .Select(p => string.Concat(p.Descendants(W + "t").Select(t => t.Value)) + "\r");
                    return string.Concat(paragraphs);
                }
            }
        }

        public static void Write(string path, string text, IEnumerable<Variable> variables)
        {
            // Every trailing '\r' is trimmed and each remaining '\r' starts a paragraph, so
            // "a\rb\r" writes two paragraphs. Unlike a save by Word, all formatting is lost.
            var body = new XElement(W + "body", text.TrimEnd('\r').Split('\r').Select(p =>
                new XElement(W + "p", new XElement(W + "r", new XElement(W + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), p)))));
            using (Package package = Package.Open(path, FileMode.Create))
            {
                var uri = new Uri("/word/document.xml", UriKind.Relative);
                PackagePart part = package.CreatePart(uri, "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml");
                using (Stream stream = part.GetStream())
                    new XDocument(new XElement(W + "document", new XAttribute(XNamespace.Xmlns + "w", W), body)).Save(stream);
                package.CreateRelationship(uri, TargetMode.Internal, MainRelationship);
                var settingsUri = new Uri("/word/settings.xml", UriKind.Relative);
                PackagePart settings = package.CreatePart(settingsUri, "application/vnd.openxmlformats-officedocument.wordprocessingml.settings+xml");
                using (Stream stream = settings.GetStream())
                    new XDocument(new XElement(W + "settings", new XAttribute(XNamespace.Xmlns + "w", W), new XElement(W + "docVars",
                        variables.Select(v => new XElement(W + "docVar", new XAttribute(W + "name", v.Name), new XAttribute(W + "val", v.Value)))))).Save(stream);
                part.CreateRelationship(settingsUri, TargetMode.Internal, SettingsRelationship);
            }
        }
    }
}
