/*
 * Models an inline image tag and reads it from one of two text forms. The older form is
 * positional, with fields separated by "#0x00#"; the other is a form of "Name:value" pairs, which
 * ToString writes. The attribute form is driven by reflection: TagAttribute names are mapped once
 * to properties of the same name, the matching pattern is built from those names, and both parsing
 * and writing walk that map. Three CRC views share one TypeBasedCrc value, and each shows it only
 * for the image kind its flag or file paths indicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;

namespace SingleFeeder
{
    public class SFImageInlineTag
    {
        /// <summary>
        /// When this separator appears anywhere in the input, the constructor routes parsing to the
        /// old positional form.
        /// </summary>
        public const string Seperator = "#0x00#";
        const string TxtFloating = "Floating";
        const string TxtNoFloating = "Normal";
        const string TxtUnsupported = "Unsupported";
        const string TxtMetafile = "Metafile";
        const string TxtNoMetafile = "Bitmap";
        /// <summary>
        /// Each attribute is written as "Name:value " with a trailing space, and the unanchored
        /// pattern skips that space between matches.
        /// </summary>
        const string appendFormat = "{0}:{1} ";
        const string attributeGroupFormat = "(?<{0}>{0})";
        /// <summary>
        /// Booleans are matched only in their written true form, such as "Floating:True", because
        /// ToString formats true as True and leaves false out.
        /// </summary>
        const string booleanAttributeGroupFormat = "(?<{0}>{0}:{1})";
        const string valueGroupFormat = "(:(?<{0}>[\\S]+))";
        /// <summary>
        /// A bracketed value may hold spaces but no '&lt;' or '&gt;'; an unbracketed value ends at
        /// the first whitespace.
        /// </summary>
        const string pointedBracketsValueGroupFormat = "(:<(?<{0}>[^<>]+)>)";

        /// <summary>
        /// Each member name must equal a public property of this class, because
        /// AttributePropertyDict looks properties up by these names.
        /// </summary>
        public enum TagAttribute : int
        {
            ImageName, 
            PictureSetId,
            Floating, 
            Unsupported, 
            Metafile, 
            FilePathOriginal,
            FilePathDisplay,
            FilePathPreview,
            TypeBasedCrc,
            DataWidth,
            DataHeight,
            CommentIds,
            NumberInDocument,
            NumberInDocumentStr
        }
        static readonly TagAttribute[] booleanAttributes = new TagAttribute[]{ TagAttribute.Floating, TagAttribute.Unsupported, TagAttribute.Metafile };
        private enum TagValueGroup
        {
            Value, 
            PointedBrackets 
        }
        /// <summary>
        /// Values of these attributes are written and read inside angle brackets, which lets them
        /// contain spaces.
        /// </summary>
        static readonly TagAttribute[] attributesPointedBrackets = new TagAttribute[]{ TagAttribute.ImageName, TagAttribute.FilePathDisplay, TagAttribute.FilePathPreview, TagAttribute.FilePathOriginal, TagAttribute.CommentIds };

        private static Dictionary<TagAttribute, PropertyInfo> _attributePropertyDict;
        /// <summary>
        /// The map is built on first access and then cached. A missing property throws
        /// NotImplementedException at that point, and this also fails Regex, ParseByRegex and
        /// ToString.
        /// </summary>
        private static Dictionary<TagAttribute, PropertyInfo> AttributePropertyDict { get {
                if (_attributePropertyDict == null)
                {
                    _attributePropertyDict = new Dictionary<TagAttribute, PropertyInfo>();
                    Type thisType = typeof(SFImageInlineTag);
                    foreach (TagAttribute a in Enum.GetValues(typeof(TagAttribute)))
                    {
                        PropertyInfo property = thisType.GetProperty(a.ToString());
                        if (property == null)
                        {
                            throw new NotImplementedException(string.Format("SFImageInlineTag: Property {0} does not exist or cannot be reflected", a));
                        }
                        else
                        {
                            _attributePropertyDict.Add(a, property);
                        }
                    }
                }
                return _attributePropertyDict;
            }
        }

        private static Regex _regex;
        /// <summary>
        /// The pattern is either a boolean alternative, or another attribute name followed by
        /// ":&lt;text&gt;" or ":value". For "ImageName:&lt;my pic&gt; DataWidth:120", the first
        /// match fills the ImageName and PointedBrackets groups, and the second fills DataWidth and
        /// Value.
        /// </summary>
        private static Regex Regex { 
            get
            {
                StringBuilder tagBuilder = new StringBuilder();
                if (_regex == null)
                {
                    tagBuilder.Append(string.Join("|", booleanAttributes.Select(a => string.Format(booleanAttributeGroupFormat, a, true)).ToArray()));
                    tagBuilder.Append("|(");
                    tagBuilder.Append("(");
                    tagBuilder.Append(string.Join("|", AttributePropertyDict.Keys.Except(booleanAttributes).Select(a => string.Format(attributeGroupFormat, a)).ToArray()));
                    tagBuilder.Append(")");
                    tagBuilder.Append("(");
                    tagBuilder.Append(string.Join("|", new string[]{string.Format(pointedBracketsValueGroupFormat, TagValueGroup.PointedBrackets), string.Format(valueGroupFormat, TagValueGroup.Value)}));
                    tagBuilder.Append(")");
                    tagBuilder.Append(")");
                    _regex = new Regex(tagBuilder.ToString(), RegexOptions.Compiled);
                }
                return _regex;
            }
        }
        public string ImageName { get; private set; }
        public bool Floating { get; private set; }
        private int _pictureSetId = -1;
        public int PictureSetId
        {
            get
            {
                // Any value of zero or below reads as -1 and is stored back, so -1 is the one "no
                // set" value.
                if (_pictureSetId > 0)
                {
                    return _pictureSetId;
                }
                return _pictureSetId = -1;
            }
            private set
            {
                _pictureSetId = value;
            }
        }
        public bool Unsupported { get; private set; }
        /// <summary>
        /// The getter shows TypeBasedCrc only while Unsupported is true. The setter stores a value
        /// only when Unsupported is already true and no CRC is set yet, so the flag must be
        /// assigned first, and the first CRC assigned wins.
        /// </summary>
        public string CrcUnsupported {
            get
            {
                return Unsupported ? TypeBasedCrc : null;
            }
            private set
            {
                if (Unsupported && TypeBasedCrc == null)
                {
                    TypeBasedCrc = value;
                }
            }
        }
        public bool Metafile { get; private set; }
        /// <summary>
        /// Follows the same rules as CrcUnsupported, keyed on Metafile.
        /// </summary>
        public string CrcMetafile {
            get
            {
                return Metafile ? TypeBasedCrc : null;
            }
            private set
            {
                if (Metafile && TypeBasedCrc == null)
                {
                    TypeBasedCrc = value;
                }
            }
        }
        public string FilePathOriginal { get; private set; }
        public string FilePathDisplay { get; private set; }
        public string FilePathPreview { get; private set; }
        /// <summary>
        /// Follows the same rules, keyed on FileBased, so a file path must be set before this is
        /// assigned.
        /// </summary>
        public string CrcFileBased
        {
            get
            {
                return FileBased ? TypeBasedCrc : null;
            }
            private set
            {
                if (FileBased && TypeBasedCrc == null)
                {
                    TypeBasedCrc = value;
                }
            }
        }

        /// <summary>
        /// The value is computed on each read from the three paths, so it follows any change to
        /// them.
        /// </summary>
        public bool FileBased {
            get
            {
                return !string.IsNullOrEmpty(FilePathOriginal) || !string.IsNullOrEmpty(FilePathDisplay) || !string.IsNullOrEmpty(FilePathPreview);
            }
        }

        public int DataWidth { get; private set; }
        public int DataHeight { get; private set; }
        public List<string> CommentIds { get; private set; }
        /// <summary>
        /// The attribute form reads and writes this directly, bypassing the kind checks in the
        /// three Crc setters.
        /// </summary>
        public string TypeBasedCrc { get; private set; }
        public int NumberInDocument { get; private set; }

        /// <summary>
        /// Null or empty text leaves every property at its default, with PictureSetId at -1.
        /// </summary>
        public SFImageInlineTag(string tagString)
        {
            if (!string.IsNullOrEmpty(tagString))
            {
                if (tagString.Contains(SFImageInlineTag.Seperator))
                {
                    ParseOldTagFormat(tagString);
                }
                else
                {
                    ParseByRegex(tagString);
                }
            }
        }

        private void ParseByRegex(string tagString)
        {
            // All attributes are tested against each match, and a later match for the same
            // attribute overwrites the earlier value.
            foreach (Match m in Regex.Matches(tagString))
            {
                foreach (KeyValuePair<TagAttribute, PropertyInfo> pair in AttributePropertyDict)
                {
                    TagAttribute attribute = pair.Key;
                    PropertyInfo prop = pair.Value;
                    if (SharedExtensions.Groups(m, attribute).Success)
                    {
                        if (booleanAttributes.Contains(attribute))
                        {
                            prop.SetValue(this, true, null);
                        }
                        else
                        {
                            Group group;
                            // The value group must fit the attribute. "ImageName:pic" fills Value
                            // rather than PointedBrackets, and "DataWidth:<5>" fills
                            // PointedBrackets rather than Value, so both reach the exception
                            // below.
                            if (attributesPointedBrackets.Contains(attribute))
                            {
                                group = SharedExtensions.Groups(m, TagValueGroup.PointedBrackets);
                            }
                            else
                            {
                                group = SharedExtensions.Groups(m, TagValueGroup.Value);
                            }
                            if (group.Success && !string.IsNullOrEmpty(group.Value))
                            {
                                object value;
                                if (prop.PropertyType == typeof(string))
                                {
                                    value = group.Value;
                                }
                                else if (prop.PropertyType == typeof(int))
                                {
                                    // Non-numeric text such as "DataWidth:abc" makes
                                    // Convert.ToInt32 throw FormatException.
                                    value = Convert.ToInt32(group.Value);
                                }
                                else if (prop.PropertyType == typeof(List<string>))
                                {
                                    // The split on ';' matches the join in ToString, so "a;b"
                                    // becomes ["a","b"].
                                    value = group.Value.Split(new[] { ';' }).ToList();
                                }
                                else
                                {
                                    throw new NotImplementedException(string.Format("Unknown property type {0} for {1}", prop.PropertyType, attribute));
                                }
                                prop.SetValue(this, value, null);
                            }
                            else
                            {
                                throw new Exception(string.Format("Attribute Match {0}: unexpected group value", m));
                            }
                        }
                    }
                }
            }
        }

        private void ParseOldTagFormat(string tagString)
        {
            // StringSplitOptions.None keeps empty fields so positions stay fixed. The layout is
            // [0] name, [1] set id, [2] floating text, [3] kind text and [4] CRC, then "Type:path"
            // entries, then an optional width and height.
            string[] splitted = tagString.Split(new string[] { Seperator }, StringSplitOptions.None);

            // Range(2, 9) covers lengths 2 through 10, and any other count leaves all defaults.
            if (Enumerable.Range(2, 9).Contains(splitted.Length))
            {
                ImageName = splitted[0];

                if (!int.TryParse(splitted[1], out _pictureSetId))
                {
                    _pictureSetId = -1;
                }
                if (splitted.Length > 2)
                {
                    // Only the exact text "Floating" sets the flag.
                    Floating = (splitted[2] == TxtFloating);
                }
                if (splitted.Length > 3)
                {
                    // One kind field feeds both flags, so at most one of them ends up true.
                    Unsupported = (splitted[3] == TxtUnsupported);
                    Metafile = (splitted[3] == TxtMetafile);
                }
                if (Unsupported && splitted.Length > 4)
                {
                    CrcUnsupported = splitted[4];
                }
                if (Metafile && splitted.Length > 4)
                {
                    CrcMetafile = splitted[4];
                }
                // After a break, i marks the first field that is not a path entry, which is where
                // the width is expected.
                int i = 5;
                bool errorInFileType = false;
                for (; i < splitted.Length; i++)
                {
                    // The type ends at the first colon, so "Original:C:\a.png" gives type
                    // "Original" and path "C:\a.png". A field with no colon, a leading colon or
                    // nothing after the colon ends the path section.
                    int filePathSplitter = splitted[i].IndexOf(':');
                    if (filePathSplitter > 0 && splitted[i].Length > filePathSplitter + 1)
                    {
                        string filePathType = splitted[i].Substring(0, filePathSplitter);
                        FilePathType fpType;
                        if (Enum.TryParse<FilePathType>(filePathType, out fpType))
                        {
                            string filePath = splitted[i].Substring(filePathSplitter + 1);
                            switch (fpType)
                            {
                                case FilePathType.Original:
                                    FilePathOriginal = filePath;
                                    break;
                                case FilePathType.Preview:
                                    FilePathPreview = filePath;
                                    break;
                                case FilePathType.Display:
                                    FilePathDisplay = filePath;
                                    break;
                            }
                        }
                        else
                        {
                            errorInFileType = true;
                            break;
                        }
                    }
                    else
                    {
                        errorInFileType = true;
                        break;
                    }
                }
                // Display defaults to Original, to match OLD_ToString, which leaves Display out
                // when it equals Original.
                if (!string.IsNullOrEmpty(FilePathOriginal) && string.IsNullOrEmpty(FilePathDisplay))
                {
                    FilePathDisplay = FilePathOriginal;
                }
                // The fifth field counts as a file-based CRC whenever the kind is neither
                // Unsupported nor Metafile. It is read after the paths, since CrcFileBased keeps a
                // value only for a file-based tag; it stays unset when no path follows.
                if (!Metafile && !Unsupported && splitted.Length > 4)
                {
                    CrcFileBased = splitted[4];
                }
                // For "...#0x00#Original:a.png#0x00#640#0x00#480", the loop stops at "640" with
                // "480" after it, giving width 640 and height 480. A value that fails to parse
                // leaves that dimension at 0.
                if (errorInFileType && i + 1 < splitted.Length)
                {
                    int n;
                    if (int.TryParse(splitted[i], out n))
                    {
                        DataWidth = n;
                    }
                    int m;
                    if (int.TryParse(splitted[i + 1], out m))
                    {
                        DataHeight = m;
                    }
                }
            }
        }

        /// <summary>
        /// The flags and paths are assigned before the Crc setters, because each setter needs them
        /// set already. A CRC passed for a kind that is not set is dropped; if both unsupported and
        /// metafile are true, crcUnsupported wins.
        /// </summary>
        public SFImageInlineTag(string imageName, int pictureSetId, bool floating, bool unsupported = false, string crcUnsupported = null, bool metafile = false, string crcMetafile = null, string filePathOriginal = null, string filePathDisplay = null, string filePathPreview = null, string crcFileBased = null, int dataWidth = 0, int dataHeight = 0, List<string> commentIds = null, int numberInDocument = 0)
        {
            ImageName = imageName;
            _pictureSetId = pictureSetId;
            Floating = floating;
            Unsupported = unsupported;
            Metafile = metafile;
            FilePathOriginal = filePathOriginal;
            FilePathDisplay = filePathDisplay;
            FilePathPreview = filePathPreview;
            DataWidth = dataWidth;
            DataHeight = dataHeight;
            CrcUnsupported = crcUnsupported;
            CrcMetafile = crcMetafile;
            CrcFileBased = crcFileBased;
            CommentIds = commentIds;
            NumberInDocument = numberInDocument;
        }

        /// <summary>
        /// Returns "" when there is no positive PictureSetId and no name. False booleans, ints of
        /// zero or less, and null or empty strings and lists are skipped, so they read back as the
        /// same defaults.
        /// </summary>
        public override string ToString()
        {
            StringBuilder tagBuilder = new StringBuilder();

            if (PictureSetId > 0 || !string.IsNullOrEmpty(ImageName))
            {
                foreach (KeyValuePair<TagAttribute, PropertyInfo> pair in AttributePropertyDict)
                {
                    PropertyInfo prop = pair.Value;
                    object value = prop.GetValue(this, null);
                    if (value == null || ((prop.PropertyType == typeof(bool)) && ((bool)value == false)) || (prop.PropertyType == typeof(int) && ((int)value) <= 0) || (value is string && ((string)value).Length == 0))
                    {
                        continue;
                    }
                    List<string> list = value as List<string>;
                    if (list != null)
                    {
                        if (list.Count == 0)
                        {
                            continue;
                        }
                        value = string.Join(';'.ToString(), list.ToArray());
                    }
                    TagAttribute attribute = pair.Key;
                    if (attributesPointedBrackets.Contains(attribute))
                    {
                        value = "<" + value + ">";
                    }
                    // Name "pic", set id 3 and Floating true give "ImageName:<pic> PictureSetId:3
                    // Floating:True ", with the attributes in the dictionary's order.
                    tagBuilder.AppendFormat(appendFormat, attribute, value);
                }
            }

            return tagBuilder.ToString();
        }

        private string OLD_ToString()
        {
            string tag = string.Empty;
            if (PictureSetId > 0 || !string.IsNullOrEmpty(ImageName))
            {
                tag = ImageName + Seperator + PictureSetId;
                // The floating field is written only when a later field follows it.
                if (Floating || Unsupported || Metafile || FileBased)
                {
                    tag += Seperator + (Floating ? TxtFloating : TxtNoFloating);
                }
                if (Unsupported)
                {
                    tag += Seperator + TxtUnsupported + Seperator + CrcUnsupported;
                }
                else if (Metafile)
                {
                    tag += Seperator + TxtMetafile + Seperator + CrcMetafile;
                }
                else if (FileBased)
                {
                    // A file-based image uses "Bitmap" as its kind text, which makes the parser
                    // read field [4] back as CrcFileBased.
                    tag += Seperator + TxtNoMetafile + Seperator + CrcFileBased;
                }
                if (FileBased)
                {
                    AppendFilePathToTag(FilePathType.Original, FilePathOriginal, ref tag);
                    if (!string.IsNullOrEmpty(FilePathOriginal) && FilePathOriginal != FilePathDisplay)
                    {
                        AppendFilePathToTag(FilePathType.Display, FilePathDisplay, ref tag);
                    }
                    AppendFilePathToTag(FilePathType.Preview, FilePathPreview, ref tag);
                    // Width and height come last; because they contain no colon, they stop the
                    // parser's path loop before it reaches them.
                    if (DataWidth > 0 && DataHeight > 0)
                    {
                        tag += Seperator + DataWidth + Seperator + DataHeight;
                    }
                }
            }
            return tag;
        }

        private void AppendFilePathToTag(FilePathType filePathType, string filePath, ref string tag)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                tag += Seperator + filePathType + ':' + filePath;
            }
        }

        /// <summary>
        /// These member names are written into the old form and parsed back from it.
        /// </summary>
        private enum FilePathType
        {
            Original, Preview, Display
        }
    }
}
