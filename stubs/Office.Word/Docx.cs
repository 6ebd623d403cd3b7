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

        /// <summary>
        /// The document variables (name, value) of the settings part.
        /// </summary>
        public static List<KeyValuePair<string, string>> ReadVariables(string path)
        {
            using (Package package = Package.Open(path, FileMode.Open, FileAccess.Read))
            {
                PackageRelationship main = package.GetRelationshipsByType(MainRelationship).First();
                Uri mainUri = PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), main.TargetUri);
                PackageRelationship settings = package.GetPart(mainUri).GetRelationshipsByType(SettingsRelationship).FirstOrDefault();
                if (settings == null)
                    return new List<KeyValuePair<string, string>>();
                using (Stream stream = package.GetPart(PackUriHelper.ResolvePartUri(mainUri, settings.TargetUri)).GetStream())
                {
                    return XDocument.Load(stream).Descendants(W + "docVar")
                        .Select(v => new KeyValuePair<string, string>((string)v.Attribute(W + "name"), (string)v.Attribute(W + "val"))).ToList();
                }
            }
        }

        public static void Write(string path, string text, IEnumerable<Variable> variables)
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
