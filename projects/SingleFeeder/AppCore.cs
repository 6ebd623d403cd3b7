/*
 * Declares typed sets of IDML namespace prefixes, element names, attribute names and baseline
 * alignment values, so code can name them as enum members instead of repeating string literals.
 */
using Ionic.Zip;

namespace SingleFeeder
{
	internal enum IDMLNamespace
	{
		idPkg,
		xml,
	}
	
	internal enum IDMLElementName
	{
		Document,
		Spread,
		Rectangle,
		Group,
		TextFrame,
		Story,
		Table,
		Cell,
		ParagraphStyleRange,
		CharacterStyleRange,
		Properties,
		Content,
		Br,
		Styles,
		RootParagraphStyleGroup,
		ParagraphStyleGroup,
		RootCharacterStyleGroup,
		CharacterStyleGroup,
		ParagraphStyle,
		Preferences,
		TextDefault,
		CharacterStyle,
	}
	
	internal enum IDMLAttributeName
	{
		src,
		Self,
		SFId,
		SFParentId,
		SFPart,
		SFBreakId,
		SFImageId,
		SFTextFrameId,
		SFRemove,
		Position,
		SFBaselineAlignment,
		AppliedLanguage
	}

	/// <summary>
	/// None is the first member, so it is the value an unassigned IDMLBaselineAlignment field holds
	/// by default.
	/// </summary>
	internal enum IDMLBaselineAlignment
	{
		None,
		Superscript,
		Subscript,
	}
}
