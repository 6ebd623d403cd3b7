/*
 * Enumerations naming MIF element tags, special character kinds, font, paragraph and graphic
 * options, plus SingleFeeder variables and XML attribute names used on the in-memory element tree.
 */
using System;

namespace SingleFeeder
{
    public enum MIFBoolean
    {
        No,
        Yes
    };

    public enum MIFCharType
    {
        Tab,
        HardSpace,
        SoftHyphen,
        HardHyphen,
        DiscHyphen,
        NoHyphen,
        Cent,
        Pound,
        Yen,
        EnDash,
        EmDash,
        Dagger,
        DoubleDagger,
        Bullet,
        HardReturn,
        NumberSpace,
        ThinSpace,
        EnSpace,
        EmSpace
    };

    /// <summary>
    /// Members are compared by ToString() against XmlElement.Name, so each spelling must match the
    /// element tag exactly; renaming one breaks lookups such as MIFParaLine.LineItems and the
    /// Enum.Parse in GetAnchors.
    /// </summary>
    public enum MIFElementName
    {
        Para,
        ParaLine,
        Char,
        MIFFile,
        Pgf,
        PgfCatalog,
        String,
        Color,
        Font,
        FontCatalog,
        PgfFont,
        TextRectID,
        AFrame,
        ATbl,
        FNote,
        ColorCatalog,
        Document,
        Marker,
        XRef,
        XRefEnd,
        XRefFormat,
        TextRect,
        TextFlow,
        Tbl,
        Frame,
        ImportObject,
        TextInset,
        TextInsetEnd,
        XRefFormats,
        VariableFormat,
        VariableFormats,
        Variable,
        Unique,
        SFMIFInsets,
        SFMIFInset,
        SFMIFInsetType,
        SFMIFInsetId,
        SFMIFPictureCrc,
        SFMIFPictureSetId
    };

    public enum MIFFontPosition
    {
        FNormal,
        FSuperscript,
        FSubscript
    };

    public enum MIFFontUnderlining
    {
        FNoUnderlining,
        FSingle,
        FDouble,
        FNumeric
    };

    public enum MIFGraphicType
    {
        DIB,
        EMF,
        GIF,
        JPEG,
        PNG,
        TIFF,
        WMF
    };

    public enum MIFParagraphAlignment
    {
        Left,
        LeftRight,
        Center,
        Right
    };

    public enum MIFParagraphIdPosition
    {
        None,
        Line,
        Paragraph
    };

    public enum MIFParagraphLineSpacing
    {
        Fixed,
        Proportional
    };

    /// <summary>
    /// MIFVariableFormat.Name reads its VariableName text into this enum, so the stored name must
    /// match one of these members.
    /// </summary>
    public enum MIFSFVariable
    {
        SingleFeederDocumentId,
        SingleFeederDocumentTree,
        SingleFeederLanguage,
        SingleFeederDatabaseId
    }

    /// <summary>
    /// Attribute names placed on elements; SFMIFString holds the string value that
    /// MIFVariableFormat reads for VariableName and VariableDef.
    /// </summary>
    public enum MIFSFXmlAttribute
    {
        SFMIFVersion,
        SFMIFAllowChildren,
        SFMIFString,
        SFAdded,
        SFMoveId,
        SFMovedToId,
        SFMIFMultilineString,
        SFSafeName,
        SFXRefName,
        SFInModuleRange,
        SFMIFModuleId,
        SFStyleName,
        MovedParentRenamed,
        MovedParentOriginal
    }
}
