/*
 * Names tag attributes for paragraphs, mostly ids that tie a paragraph to its place in a MIF,
 * DOCX, PPTX, IDML or XLIFF source. Others cover headings, table of contents entries, module
 * positions, glossary names and cross-reference types.
 */
namespace SingleFeeder
{
    public enum SFParagraphTagAttribute
    {
        HeadingId,
        TargetHeadingId,
        TocFieldId,
        ModulePosition,
        TargetModulePosition,
        MIFUnique,
        MIFXRefFormatName,
        MIFInsetId,
        DOCXUnique,
        LinkToMIFUnique,
        MIFPart,
        MIFDelimiter,
        DOCXPart,
        DOCXCommentId,
        DOCXCommentTextId,
        DOCXIndexEntry,
        LinkToDOCXUnique,
        LatentStyleName,
        DisplayStyleName,
        IsNumberedHeading,
        PPTXSlideId,
        PPTXParagraphId,
        IDMLStoryId,
        IDMLParagraphId,
        IDMLBreakId,
        IDMLCharacterIndexes,
        XLIFFFileId,
        XLIFFUnitId,
        XLIFFTextId,
        FileId,
        GlossaryName,
        TocEntryId,
        XrefType
    }

    
}
