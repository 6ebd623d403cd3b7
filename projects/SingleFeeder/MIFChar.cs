/*
 * Converts between MIF Char elements, whose text is a MIFCharType name, and the single characters
 * they stand for, using a static table that is built once and shared by all instances. Elements
 * are either read from XML or created from a character or a MIFCharType. The character constructor
 * disposes the new element again when the character has no mapping or is a plain space.
 * RegexIsMIFCharOrNot lets callers split text into single mapped characters and runs of other
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;

namespace SingleFeeder
{
	public class MIFChar : MIFElementBase
	{
		#region Fields

		private static Dictionary<MIFCharType, string> charMapping;
		private static Regex regexIsMIFCharOrNot;
		private static string allCharacters;

		#endregion Fields

		#region Properties

		public static string AllCharacters
		{
			get { return allCharacters; }
			private set { allCharacters = value; }
		}

		public static Regex RegexIsMIFCharOrNot
		{
			get
			{
				// The static getter can be read before any MIFChar exists, so it builds the table
				// and regex itself.
				if (regexIsMIFCharOrNot == null)
				{
					InitMapping();
				}
				return regexIsMIFCharOrNot;
			}
		}

		#endregion Properties

		#region Constructors

		public MIFChar(XmlElement elemChar) : base(elemChar, MIFElementName.Char)
		{
			InitMapping();
		}

		public MIFChar(MIFContainerBase container, MIFParaLine parent, string character)
			: base(container, MIFElementName.Char, parent)
		{
			InitMapping();
			// A plain space never becomes a Char element, even when a mapping check would allow
			// it.
			if (charMapping.ContainsValue(character) && character != " ")
			{
				// First returns the first key whose character matches, e.g. "—" gives EmDash.
				var elem = charMapping.First(pair => pair.Value == character);
				// The enum name becomes the element text, so EmDash is written as "EmDash".
				xmlElement.InnerText = elem.Key.ToString();
			}
			else
			{
				// Unmapped input leaves no Char element behind.
				Dispose();
			}
		}

		public MIFChar(MIFContainerBase container, MIFParaLine parent, MIFCharType mifChar)
			: base(container, MIFElementName.Char, parent)
		{
			InitMapping();
			xmlElement.InnerText = mifChar.ToString();
		}
		#endregion Constructors

		#region Methods

		/// <summary>
		/// Initializes member <see cref="charMapping"/>
		/// </summary>
		private static void InitMapping()
		{
			// AllCharacters doubles as the flag that the regex has been built.
			if (string.IsNullOrEmpty(AllCharacters))
			{
				AllCharacters = "¢£¥–—†‡•¬" + '\t' + SFConstants.NonBreakingSpace;
				// The first group matches exactly one mapped character and the second a run of
				// other characters, which can be empty; the character set must list the same
				// characters as the table below.
				regexIsMIFCharOrNot = new Regex(string.Format("([{0}])|([^{0}]*)", AllCharacters), RegexOptions.Compiled);
			}
			if (charMapping == null)
			{
				charMapping = new Dictionary<MIFCharType, string>();
				charMapping.Add(MIFCharType.Cent, "¢");
				charMapping.Add(MIFCharType.Pound, "£");
				charMapping.Add(MIFCharType.Yen, "¥");
				charMapping.Add(MIFCharType.EnDash, "–");
				charMapping.Add(MIFCharType.EmDash, "—");
				charMapping.Add(MIFCharType.Dagger, "†");
				charMapping.Add(MIFCharType.DoubleDagger, "‡");
				charMapping.Add(MIFCharType.Bullet, "•");
				charMapping.Add(MIFCharType.HardReturn, "¬");
				charMapping.Add(MIFCharType.Tab, "\t");
				charMapping.Add(MIFCharType.HardSpace, SFConstants.NonBreakingSpace);
			}
		}

		#endregion Methods

		#region Properties

		/// <returns>
		/// Value of MIF field Char
		/// </returns>
		public MIFCharType Type
		{
			get
			{
				// The path "." selects the element itself, so its inner text is parsed as the enum
				// name.
				return GetElementEnumValue<MIFCharType>(".");
			}
		}

		public string Character
		{
			get
			{
				MIFCharType type = Type;
				// Every constructor fills the table, so it is not null here.
				if (charMapping.ContainsKey(type))
				{
					return charMapping[type];
				}
				else
				{
					// A type with no table entry yields an empty string.
					return string.Empty;
				}
			}
		}
		#endregion Properties
	}
}
