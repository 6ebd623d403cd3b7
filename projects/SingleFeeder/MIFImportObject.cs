/*
 * Wraps an ImportObject element, a placed graphic, and lets it stand as one paragraph, text rect
 * and text flow when documents are compared for changes. It writes the link file, import hint and
 * updater children in a fixed order behind existing siblings. It keeps a picture CRC and a picture
 * set id as extra child elements, and ResetForExport strips these again. Static helpers build
 * XPath filters for import objects whose insets or linked file carry a known graphic type, caching
 * them per flag combination. CheckIfUnchanged compares by inner XML or, in add-in mode, by
 * matching a shared folder path to the database and picture set id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Collections;

namespace SingleFeeder
{
	public class MIFImportObject : MIFElementBase, IMIFParagraph, IMIFTextRect, IMIFTextFlow
	{
		#region Fields

		/// <summary>
		/// For hint part FRAM and graphic type WMF this gives "0001FRAMWMF WIN3    ", because the
		/// type name is padded to four characters.
		/// </summary>
		private const string importHintFormat = "0001{0}{1}WIN3    ";
		private static Dictionary<FilterXPathBegin, string> filterXPaths;

		#endregion Fields

		#region Constructors

		public MIFImportObject(XmlElement importObject, MIFContainerBase container, Int32 lastTextRectId = -1)
			: base(importObject, MIFElementName.ImportObject)
		{
			LastTextRectId = lastTextRectId;
			this.container = container;
		}

		#endregion Constructors

		#region Properties

		public int LastTextRectId { get; private set; }

		#endregion Properties

		#region Methods

		public void SetLinkFileProperties(string fileNameDI, string fileNameOldFormat, MIFGraphicType graphicType)
		{
			XmlElement refParent = null;
			// The for loop tries RunaroundType, then Fill, then Unique, and keeps the first
			// existing element as the point after which new children go; if none exists the
			// reference stays null.
			for (XmlName ele = XmlName.RunaroundType; ele >= XmlName.Unique && refParent == null; refParent = SelectNodes<XmlElement>(ele).FirstOrDefault(), ele--) ;
			// Each call returns the element it wrote, which becomes the reference for the next, so
			// the file names, hints and updater follow one another in this order.
			refParent = SetOrAppendStringElement(container, XmlName.ImportObFileDI, fileNameDI, refParent);
			refParent = SetOrAppendStringElement(container, XmlName.ImportObFile, fileNameOldFormat, refParent);
			foreach (ImportHintPart hintPart in Enum.GetValues(typeof(ImportHintPart)))
			{
				// WMF gets only the FRAM hint; every other type gets one hint per ImportHintPart.
				if (graphicType == MIFGraphicType.WMF && hintPart == ImportHintPart.IMAG)
				{
					continue;
				}
				refParent = AppendStringElement(container, XmlName.ImportHint, string.Format(importHintFormat, hintPart, graphicType.ToString().PadRight(4)), refParent);
			}
			SetOrAppendStringElement(container, XmlName.ImportObUpdater, graphicType.ToString(), refParent);
		}

		public string ImportObFileDI
		{
			get
			{
				return GetAttributeValue(XmlName.ImportObFileDI, MIFSFXmlAttribute.SFMIFString);
			}
		}

		internal MIFGraphicType? ImportObUpdater
		{
			get
			{
				return GetAttributeEnumValueNullable<MIFGraphicType>(XmlName.ImportObUpdater, MIFSFXmlAttribute.SFMIFString);
			}
		}

		public Int32 GetUnique()
		{
			return GetElementIntValue(XmlName.Unique);
		}

		public string PictureCrc
		{
			get
			{
				return GetElementValue(MIFElementName.SFMIFPictureCrc);
			}
		}

		/// <summary>
		/// Returns true only when the stored CRC changed; a null or empty CRC is ignored. It
		/// appends the element when none is stored and overwrites it when the value differs.
		/// </summary>
		public bool SetPictureCrc(string crc)
		{
			if (!string.IsNullOrEmpty(crc))
			{
				string existingCrc = PictureCrc;
				if (string.IsNullOrEmpty(existingCrc))
				{
					AppendElement(container, MIFElementName.SFMIFPictureCrc, crc);
					return true;
				}
				else if (existingCrc != crc)
				{
					SetElementValue(MIFElementName.SFMIFPictureCrc, crc);
					return true;
				}
			}
			return false;
		}

		public Int32 PictureSetId
		{
			get
			{
				return GetElementIntValue(MIFElementName.SFMIFPictureSetId);
			}
		}

		public bool SetPictureSetId(Int32 pictureSetId)
		{
			// Ids of zero or below are ignored.
			if (pictureSetId > 0)
			{
				Int32 existingId = PictureSetId;
				// A negative stored id is taken to mean no element yet, so a new one is appended.
				if (existingId < 0)
				{
					AppendElement(container, MIFElementName.SFMIFPictureSetId, pictureSetId.ToString());
					return true;
				}
				else if (existingId != pictureSetId)
				{
					SetElementValue(MIFElementName.SFMIFPictureSetId, pictureSetId.ToString());
					return true;
				}
			}
			return false;
		}

		internal void ResetForExport()
		{
			// One XPath union selects every inset, set id, CRC and hint child. The matches are
			// copied into a list before any removal.
			List<XmlElement> childrenToRemove = new List<XmlElement>(SelectNodes<XmlElement>(string.Join("|", MIFElementName.SFMIFInsets, MIFElementName.SFMIFPictureSetId, MIFElementName.SFMIFPictureCrc, XmlName.ImportHint)));
			childrenToRemove.ForEach(child => xmlElement.RemoveChild(child));
		}

		public static string GetFilterXPath(FilterXPathBegin begin, string unique = null, bool supportedOnly = true)
		{
			// Adding WithUnsupported to the key keeps supported and unsupported filters in
			// separate cache entries.
			if (!supportedOnly)
			{
				begin |= FilterXPathBegin.WithUnsupported;
			}
			if (filterXPaths == null)
			{
				filterXPaths = new Dictionary<FilterXPathBegin, string>();
			}
			string format;
			// The cache is keyed only by flags. With Self and a unique value, the format is built
			// with a {0} placeholder on every call and is not stored.
			bool withUnique = begin.HasFlag(FilterXPathBegin.Self) && !string.IsNullOrEmpty(unique);
			if (withUnique || !filterXPaths.ContainsKey(begin))
			{
				// The root is "/" for Global, "." for Frame and ".." otherwise, with Global taking
				// precedence over Frame. The doubled braces leave a {0} placeholder for the unique
				// value. An object matches if an inset has a listed type, or if it has a DI file
				// name and an updater of a known type.
				format = string.Format("{0}/{1}[{2}({3}/{4}/{5} or ({6}/@{7} and {8}))]", begin.HasFlag(FilterXPathBegin.Global) ? "/" : (begin.HasFlag(FilterXPathBegin.Frame) ? "." : ".."), MIFElementName.ImportObject, withUnique ? string.Format("{0}/text() = '{{0}}' and ", XmlName.Unique) : string.Empty, MIFElementName.SFMIFInsets, MIFElementName.SFMIFInset, InsetTypeWithGraphicTypeCondition(supportedOnly), XmlName.ImportObFileDI, MIFSFXmlAttribute.SFMIFString, ExternalFileGraphicTypeCondition());
				if (!withUnique)
				{
					filterXPaths[begin] = format;
				}
			}
			else
			{
				format = filterXPaths[begin];
			}
			// With unique "17" the predicate begins "Unique/text() = '17' and ".
			return withUnique ? string.Format(format, unique) : format;
		}

		public static string InsetTypeWithGraphicTypeCondition(bool supportedOnly = true)
		{
			// Gives one text() = '...' clause per MIFGraphicType value, joined with "or". Without
			// supportedOnly it is just the bare element name, so an inset of any type matches.
			return supportedOnly
				? string.Format("{0}[{1}]", MIFElementName.SFMIFInsetType, string.Join(" or ", Enum.GetValues(typeof(MIFGraphicType)).OfType<MIFGraphicType>().Select(type => string.Format("text() = '{0}'", type)).ToArray())) 
				: MIFElementName.SFMIFInsetType.ToString();
		}

		public static string ExternalFileGraphicTypeCondition()
		{
			// Matches an updater whose string attribute equals the name of any MIFGraphicType
			// value.
			return string.Format("{0}[{1}]", XmlName.ImportObUpdater, string.Join(" or ", Enum.GetValues(typeof(MIFGraphicType)).OfType<MIFGraphicType>().Select(type => string.Format("@{0} = '{1}'", MIFSFXmlAttribute.SFMIFString, type)).ToArray()));
		}

		#endregion Methods

		#region Enums

		public enum FilterXPathBegin
		{
			/// <summary>
			/// Single bits, so callers can combine them, e.g. Frame | Self.
			/// </summary>
			Global = 1 << 0, Frame = 1 << 1, Self = 1 << 2, WithUnsupported = 1 << 3
		}

		internal enum XmlName
		{
			/// <summary>
			/// SetLinkFileProperties walks down from RunaroundType to Unique, so these three must
			/// stay first and in this order. The names are also used as element names.
			/// </summary>
			Unique, Fill, RunaroundType, ImportObUpdater, ImportObFile, ImportObFileDI, ImportHint
		}

		private enum ImportHintPart
		{
			/// <summary>
			/// Names are written verbatim into the hint strings, and their declared order sets the
			/// order of the hints.
			/// </summary>
			FRAM, IMAG
		}

		#endregion Enums

		#region PictureHandling

		private SFMIFInset[] pictureInsets;
		public SFMIFInset[] PictureInsets
		{
			get
			{
				// Filled on first read and then reused; it is not rebuilt if the insets change
				// later.
				if (pictureInsets == null)
				{
					pictureInsets = SelectNodes<XmlElement>(string.Format("{0}/{1}[{2}]", MIFElementName.SFMIFInsets, MIFElementName.SFMIFInset, InsetTypeWithGraphicTypeCondition()))
						.Select<XmlElement, SFMIFInset>(element => new SFMIFInset(element)).ToArray();
				}
				return pictureInsets;
			}
		}

		public List<string> GetAllInsetIds()
		{
			// Unlike PictureInsets, this takes the ids of all insets, whatever their type.
			IEnumerable<XmlElement> allSFMIFInsetIds = SelectNodes<XmlElement>(MIFElementName.SFMIFInsets, MIFElementName.SFMIFInset, MIFElementName.SFMIFInsetId);
			return allSFMIFInsetIds.Select(elem => elem.InnerText).ToList<string>();
		}
		#endregion PictureHandling

		#region IMIFParagraph Members

		private MIFContainerBase container;
		private bool existingFlag;

		public IMIFParagraph[] GetParagraphs()
		{
			// An import object is treated as a paragraph of its own.
			return new IMIFParagraph[] { this };
		}

		private bool unchangedFlag;
		public bool UnchangedFlag
		{
			get { return unchangedFlag; }
			set { unchangedFlag = value; }
		}

		public bool GetIsUnchanged()
		{
			return UnchangedFlag;
		}

		public void SetIsUnchanged(bool value, bool updateAllPictures)
		{
			// When updateAllPictures is set, the object is never marked unchanged.
			UnchangedFlag = value && !updateAllPictures;
		}

		public bool GetIsExisting()
		{
			return existingFlag;
		}

		public void SetIsExisting(bool value)
		{
			existingFlag = value;
		}

		public bool GetIsEmpty()
		{
			return false;
		}

		public bool GetHasContent()
		{
			return true;
		}

		public bool CheckIfUnchanged(IMIFParagraph paraB)
		{
			// Only another import object can count as unchanged.
			if (paraB == null || paraB is MIFImportObject == false)
				return false;
			MIFImportObject impObjMifB = (MIFImportObject)paraB;
			// If either side is in add-in mode, the shared folder is matched in both directions. A
			// match also copies the picture identifiers, so the result has a side effect.
			if ((impObjMifB.container.AddInMode || container.AddInMode) &&
				(MatchSharedFolderToIds(impObjMifB) || impObjMifB.MatchSharedFolderToIds(this)))
			{
				return true;
			}
			// Otherwise the objects must have identical inner XML.
			return xmlElement.InnerXml == impObjMifB.xmlElement.InnerXml;
		}

		private bool MatchSharedFolderToIds(MIFImportObject objectWithIds)
		{
			string sharedFolderPath;
			Guid databaseGuid;
			int setId;
			// This object's DI file name must convert to a Windows path that parses into a
			// database GUID and set id. The GUID must equal this container's database id, and the
			// set id must equal the other object's set id; on success the other object's CRC and
			// set id are copied into this one.
			if (container.ConvertIntoWindowsFileName(ImportObFileDI, out sharedFolderPath) &&
				MIFPictureConverter.ParseSharedDirInfo(sharedFolderPath, out databaseGuid, out setId) &&
				databaseGuid == container.GetDatabaseId() &&
				objectWithIds.PictureSetId == setId)
			{
				objectWithIds.CopyPictureIdentifiers(this);
				return true;
			}
			return false;
		}

		public void CopyPictureIdentifiers(MIFImportObject targetImportObject)
		{
			// The setters skip an empty CRC or a non-positive id, so the target keeps its own
			// values in those cases.
			targetImportObject.SetPictureCrc(PictureCrc);
			targetImportObject.SetPictureSetId(PictureSetId);
		}
		#endregion //IMIFParagraph Members
	}
}
