using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using SingleFeeder;

namespace FrameMakerFilter
{
    /// <summary>
    /// Converts MIF text into the XML form the MIF object model reads, and writes that XML back as
    /// MIF. Each statement &lt;Name value&gt; becomes an element Name: plain values are its text, a
    /// single string `...' is kept MIF-encoded in the attribute SFMIFString, several strings or
    /// strings mixed with tokens are kept as written in SFMIFMultilineString, and statements with
    /// sub-statements get SFMIFAllowChildren="Yes". The facets of an inset (=Name, &amp;data,
    /// =EndInset) are taken out of the XML into the InsetConverter and leave an SFMIFInsets element
    /// with one SFMIFInset (type and id) per facet. Comments are dropped on reading.
    /// </summary>
    public partial class MIFXmlConverter
    {
        #region Members
        private const string MIFFileStatement = "MIFFile";
        private const string FacetEnd = "EndInset";
        /// <summary>
        /// Elements whose name starts with this prefix are added by the program and are no MIF
        /// statements; only SFMIFInsets is written back (as facets).
        /// </summary>
        private const string SFElementPrefix = "SFMIF";

        private readonly MIFInsetConverter insetConverter;
        public MIFInsetConverter InsetConverter
        {
            get { return insetConverter; }
        }

        private string mif;
        private int pos;
        private XmlDocument document;
        #endregion Members

        /// <summary>
        /// A converter without progress reports whose inset data stays in memory; the constructor
        /// with worker and temp files chains to it.
        /// </summary>
        public MIFXmlConverter()
        {
            insetConverter = new MIFInsetConverter();
        }

        #region MIF to XML
        /// <summary>
        /// Returns the XML text of the MIF document: root MIFFile with the version in SFMIFVersion
        /// and the top-level statements as children.
        /// </summary>
        public string ConvertMIFToXml(string mifContent)
        {
            mif = mifContent ?? string.Empty;
            pos = 0;
            document = new XmlDocument();
            XmlElement root = document.CreateElement(MIFFileStatement);
            document.AppendChild(root);
            OnConversionStarted();

            int lastReported = 0;
            while (SkipBlanksAndComments())
            {
                if (mif[pos] != '<')
                {
                    throw new FormatException(String.Format("MIF syntax error at position {0}: '<' expected", pos));
                }
                XmlElement statement = ReadStatement();
                if (statement.Name == MIFFileStatement && !root.HasChildNodes)
                {
                    // <MIFFile 2015> opens the file and holds no children
                    root.SetAttribute(MIFSFXmlAttribute.SFMIFVersion.ToString(), statement.InnerText);
                }
                else
                {
                    root.AppendChild(statement);
                }
                int percent = (int)(100L * pos / mif.Length);
                if (percent > lastReported)
                {
                    lastReported = percent;
                    OnProgress();
                }
            }
            string xml = document.OuterXml;
            document = null;
            mif = null;
            return xml;
        }

        /// <summary>
        /// Reads one statement; pos stands on its '&lt;' and ends behind its '&gt;'.
        /// </summary>
        private XmlElement ReadStatement()
        {
            int start = pos++;
            int nameStart = pos;
            while (pos < mif.Length && !Char.IsWhiteSpace(mif[pos]) && mif[pos] != '>' && mif[pos] != '<' && mif[pos] != '`')
            {
                pos++;
            }
            XmlElement element = document.CreateElement(XmlConvert.EncodeLocalName(mif.Substring(nameStart, pos - nameStart)));

            List<string> parts = new List<string>();
            int strings = 0;
            bool hasChildren = false;
            XmlElement insets = null;
            while (true)
            {
                if (!SkipBlanksAndComments())
                {
                    throw new FormatException(String.Format("MIF syntax error: statement <{0} at position {1} is not closed", element.Name, start));
                }
                char c = mif[pos];
                if (c == '>')
                {
                    pos++;
                    break;
                }
                if (c == '<')
                {
                    hasChildren = true;
                    element.AppendChild(ReadStatement());
                }
                else if (c == '`')
                {
                    parts.Add(ReadString());
                    strings++;
                }
                else if (c == '=' && IsAtLineStart())
                {
                    if (insets == null)
                    {
                        insets = (XmlElement)element.AppendChild(document.CreateElement(MIFElementName.SFMIFInsets.ToString()));
                    }
                    ReadFacets(element, insets);
                }
                else
                {
                    int tokenStart = pos;
                    while (pos < mif.Length && !Char.IsWhiteSpace(mif[pos]) && mif[pos] != '>' && mif[pos] != '<' && mif[pos] != '`')
                    {
                        pos++;
                    }
                    parts.Add(mif.Substring(tokenStart, pos - tokenStart));
                }
            }

            if (strings == 1 && parts.Count == 1)
            {
                // the string stays MIF-encoded, MIFContainerBase.MIFDecode gives the text
                string raw = parts[0];
                element.SetAttribute(MIFSFXmlAttribute.SFMIFString.ToString(), raw.Substring(1, raw.Length - 2));
            }
            else if (strings > 0)
            {
                element.SetAttribute(MIFSFXmlAttribute.SFMIFMultilineString.ToString(), String.Join(" ", parts.ToArray()));
            }
            else if (parts.Count > 0)
            {
                element.PrependChild(document.CreateTextNode(String.Join(" ", parts.ToArray())));
            }
            if (hasChildren)
            {
                element.SetAttribute(MIFSFXmlAttribute.SFMIFAllowChildren.ToString(), MIFBoolean.Yes.ToString());
            }
            return element;
        }

        /// <summary>
        /// Reads a string literal from ` to the closing ' and returns it with its quotes. Inside,
        /// a backslash escapes the next character (\q is the quote, \\ the backslash, \&gt;).
        /// </summary>
        private string ReadString()
        {
            int start = pos++;
            while (pos < mif.Length && mif[pos] != '\'')
            {
                pos += (mif[pos] == '\\') ? 2 : 1;
            }
            if (pos >= mif.Length)
            {
                throw new FormatException(String.Format("MIF syntax error: string at position {0} is not closed", start));
            }
            pos++;
            return mif.Substring(start, pos - start);
        }

        /// <summary>
        /// Reads the facets of an inset line by line until =EndInset. Each facet's data lines go to
        /// the InsetConverter under a new id; the parent's Unique becomes the inset's owner.
        /// </summary>
        private void ReadFacets(XmlElement parent, XmlElement insets)
        {
            int parentUnique;
            XmlElement uniqueElement = parent[MIFElementName.Unique.ToString()];
            if (uniqueElement == null || !Int32.TryParse(uniqueElement.InnerText, out parentUnique))
            {
                parentUnique = -1;
            }
            string facetType = null;
            List<string> facetLines = null;
            while (pos < mif.Length)
            {
                string line = ReadLine().TrimStart();
                if (line.StartsWith("="))
                {
                    AddInset(insets, facetType, facetLines, parentUnique);
                    facetType = line.Substring(1).Trim();
                    facetLines = new List<string>();
                    if (facetType == FacetEnd)
                    {
                        return;
                    }
                }
                else if (line.StartsWith("&") && facetLines != null)
                {
                    facetLines.Add(line);
                }
                else if (line.Length > 0)
                {
                    throw new FormatException(String.Format("MIF syntax error in inset facet '{0}' before position {1}", facetType, pos));
                }
            }
            throw new FormatException("MIF syntax error: inset facets are not closed by =EndInset");
        }

        private void AddInset(XmlElement insets, string facetType, List<string> facetLines, int parentUnique)
        {
            if (facetType == null)
            {
                return;
            }
            string id = insetConverter.AddInset(facetType, parentUnique, facetLines);
            XmlElement inset = (XmlElement)insets.AppendChild(document.CreateElement(MIFElementName.SFMIFInset.ToString()));
            inset.AppendChild(document.CreateElement(MIFElementName.SFMIFInsetType.ToString())).InnerText = facetType;
            inset.AppendChild(document.CreateElement(MIFElementName.SFMIFInsetId.ToString())).InnerText = id;
        }

        private string ReadLine()
        {
            int end = mif.IndexOf('\n', pos);
            if (end < 0)
            {
                end = mif.Length;
            }
            string line = mif.Substring(pos, end - pos).TrimEnd('\r');
            pos = Math.Min(end + 1, mif.Length);
            return line;
        }

        private bool IsAtLineStart()
        {
            for (int i = pos - 1; i >= 0 && mif[i] != '\n'; i--)
            {
                if (!Char.IsWhiteSpace(mif[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Skips white space and # comments (to the end of the line); false at the end of the
        /// text.
        /// </summary>
        private bool SkipBlanksAndComments()
        {
            while (pos < mif.Length)
            {
                if (mif[pos] == '#')
                {
                    int end = mif.IndexOf('\n', pos);
                    pos = (end < 0) ? mif.Length : end + 1;
                }
                else if (Char.IsWhiteSpace(mif[pos]))
                {
                    pos++;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Loads the XML text made by ConvertMIFToXml (or stored in the database).
        /// </summary>
        public static XmlDocument LoadXml(string mifXml)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(mifXml);
            return xmlDocument;
        }
        #endregion MIF to XML

        #region XML to MIF
        /// <summary>
        /// Writes element as MIF. For the root (isChild false) the MIFFile line with the version
        /// comes first and the children follow at the outer level; a child is written as one
        /// statement, its sub-statements indented by one more level. indent is the text of one
        /// level (null: one space). The container is the document's owner; the inset facets are
        /// taken from this converter's InsetConverter.
        /// </summary>
        public void FormatChildAsMIF(XmlElement element, TextWriter writer, bool isChild, string indent, int level, BasicXmlContainer container)
        {
            if (indent == null)
            {
                indent = " ";
            }
            if (!isChild)
            {
                string version = element.GetAttribute(MIFSFXmlAttribute.SFMIFVersion.ToString());
                writer.WriteLine("<{0} {1}>", MIFFileStatement, version);
                foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
                {
                    FormatChildAsMIF(child, writer, true, indent, level, container);
                }
                writer.WriteLine("# End of MIFFile");
                return;
            }

            string prefix = String.Concat(Enumerable.Repeat(indent, level).ToArray());
            if (element.Name == MIFElementName.SFMIFInsets.ToString())
            {
                WriteFacets(element, writer);
                return;
            }
            if (element.Name.StartsWith(SFElementPrefix))
            {
                return;
            }

            string name = XmlConvert.DecodeName(element.Name);
            string value = GetMIFValue(element);
            List<XmlElement> children = element.ChildNodes.OfType<XmlElement>().ToList();
            bool allowChildren = element.GetAttribute(MIFSFXmlAttribute.SFMIFAllowChildren.ToString()) == MIFBoolean.Yes.ToString();
            if (children.Count == 0 && !allowChildren)
            {
                writer.WriteLine("{0}<{1} {2}>", prefix, name, value);
                return;
            }
            writer.WriteLine("{0}<{1}{2}", prefix, name, value.Length > 0 ? " " + value : string.Empty);
            foreach (XmlElement child in children)
            {
                FormatChildAsMIF(child, writer, true, indent, level + 1, container);
            }
            writer.WriteLine("{0}> # end of {1}", prefix, name);
        }

        private static string GetMIFValue(XmlElement element)
        {
            XmlAttribute stringAttribute = element.GetAttributeNode(MIFSFXmlAttribute.SFMIFString.ToString());
            if (stringAttribute != null)
            {
                return "`" + stringAttribute.Value + "'";
            }
            XmlAttribute multilineAttribute = element.GetAttributeNode(MIFSFXmlAttribute.SFMIFMultilineString.ToString());
            if (multilineAttribute != null)
            {
                return multilineAttribute.Value;
            }
            return String.Concat(element.ChildNodes.OfType<XmlText>().Select(text => text.Value).ToArray()).Trim();
        }

        /// <summary>
        /// Writes the facets of the SFMIFInset children (in their order) and =EndInset. Facet lines
        /// start at the beginning of the line, as MIF requires.
        /// </summary>
        private void WriteFacets(XmlElement insets, TextWriter writer)
        {
            bool any = false;
            foreach (XmlElement inset in insets.ChildNodes.OfType<XmlElement>())
            {
                XmlElement type = inset[MIFElementName.SFMIFInsetType.ToString()];
                XmlElement id = inset[MIFElementName.SFMIFInsetId.ToString()];
                List<string> lines;
                if (type == null || id == null || (lines = insetConverter.GetInsetLines(id.InnerText)) == null)
                {
                    Console.WriteLine("WARNING: inset data missing for inset id '{0}'", id == null ? null : id.InnerText);
                    continue;
                }
                writer.WriteLine("={0}", type.InnerText);
                lines.ForEach(line => writer.WriteLine(line));
                any = true;
            }
            if (any)
            {
                writer.WriteLine("={0}", FacetEnd);
            }
        }
        #endregion XML to MIF

        #region Insets
        public List<string> GetInsetIdsToBeInserted()
        {
            return insetConverter.InsetIds;
        }

        /// <summary>
        /// Registers insetIds as the insets of the import object importObjUnique; with
        /// markAsConverted their pictures count as converted (they are in the database already).
        /// </summary>
        public void RegisterInsetKeys(int importObjUnique, List<string> insetIds, bool markAsConverted)
        {
            insetConverter.RegisterKeys(importObjUnique, insetIds, markAsConverted);
        }
        #endregion Insets

        #region Hooks of the other parts
        partial void OnConversionStarted();
        partial void OnProgress();
        #endregion Hooks of the other parts
    }
}
