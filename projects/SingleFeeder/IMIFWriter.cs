/*
 * Names the attributes used for lists, list levels, sections, character runs, style definitions,
 * and paragraph, span, table, row and cell styles. It also names the foreign keys from a style
 * definition to its parts and the owners that style values can belong to. Members marked db use
 * column-style names; the rest use property names. Every member takes an implicit value counted
 * from 0 in declaration order, so inserting or reordering a member shifts every value after it.
 */
using System;

namespace SingleFeeder
{
    /// <summary>
    /// style_Liststyle_id comes first, so it is 0 and the property members start at 1.
    /// </summary>
    public enum ListLevelStyleAttribute
    {
        //db
        style_Liststyle_id,
        //properties
        FontFamily,
        FontWeight,
        ForeColor,
        HangingIndent,
        Indent,
        LevelText,
        NumberingFormat,
        StartingIndex,
        SpanProperties,
        StyleName
    }

    public enum ListSerializationDataAttribute
    {
        ID,
        NewListOnInsert,
        StyleID
    }

    public enum ListStyleAttribute
    {
        //db
        id_style_Liststyle,
        //properties
        ID,
        IsDefault,
        Levels,
        NumStyleLink,
        StyleLink

    }

    /// <summary>
    /// The section, paragraph, span, table, row and cell style enums all contain HasRevisions,
    /// OriginalProperties, OriginalStyleName, RevisionInfo, Style and StyleName, but at different
    /// values. StyleName is 19 here and 6 in TableRowStyleAttribute, so casting a value from one
    /// enum to another picks a different member.
    /// </summary>
    public enum SectionStyleAttribute
    {
        //properties

        ActualPageMargin,
        EndnotesFirstNumber,
        EndnotesNumberingFormat,
        EndnotesNumberingRestartType,
        FooterBottomMargin,
        FootnotesFirstNumber,
        FootnotesNumberingFormat,
        FootnotesNumberingRestartType,
        HasDifferentFirstPageHeaderFooter,
        HasRevisions,
        HeaderTopMargin,
        OriginalProperties,
        OriginalStyleName,
        PageMargin,
        PageOrientation,
        PageSize,
        PreviousSectionBreakType,
        RevisionInfo,
        Style,
        StyleName
    }

    public enum StyleAttribute
    {
        //txm body
        FormatStartIndex,
        FormatLength,
        
        //properties
        StyleName,
        FontWeight,
        BaselineAlignment,
        FontFamily,
        FontSize,
        FontStyle,
        ForeColor,
        HighlightColor,
        Strikethrough,
        UnderlineDecoration,
        MarkerIds,
        XRefId,
        HyperlinkUrl,

        picture_set_id,
        PictureWidth,
        PictureHeight,

        FieldCode,
        FieldValue,
        HLTextOnly,

        Spacing,


        FootNoteId,

        CommentIds,

        variable_name,
        CaptionStyle,
        PictureFormatXPosType,
        PictureStyle,
        BackgroundColor,
        CharacterSpacing,
        Comment,
        CommentId,
        DisplayType,
        FieldHash,
        FontColor,
        FootNote,
        Hyperlink,
        ImageHash,
        IsOblique,
        MD_Status,
        Marker,
        MoveIds,
        OwnCommentId,
        Picture,
        SpaceType,
        TextColor,
        TextDecorations,
        TextPosition,
        Typeface,
        VariableHash,
        XRef,
        XrefHash
    }

    public enum StyleDefAttribute
    {
        //db
        style_definition_name,
        BasedOn_id,
        BasedOnName,
        ConditionalTableStylesCollection,
        ConditionalTableStylesList,
        Description,
        DisplayName,
        Document,
        IsCustom,
        IsDefault,
        IsPrimary,
        LinkedStyle_id,
        LinkedStyleName,
        Name,
        NextStyleName,
        ParagraphProperties,
        ParagraphStyle,
        SpanProperties,
        SpanStyle,
        TableCellProperties,
        TableCellStyle,
        TableProperties,
        TableRowProperties,
        TableRowStyle,
        TableStyle,
        Type,
        UIPriority,
        BasedOn,
        LinkedStyle,
        StyleId,
        StyleType,
        BasedOnStyleUniqueName,
        LinkToUniqueName,
        ParagraphStyleDef,
        SpanStyleDef,
        TableCellStyleDef,
        TableRowStyleDef,
        TableStyleDef,
        UniqueName

    }

    /// <summary>
    /// Gives one id column per style part, seven in all: section, span, paragraph, table, tabelook,
    /// table cell and table row.
    /// </summary>
    public enum StyleDefinitionForeignKeys
    {
        style_section_id,
        style_span_id,
        style_paragraph_id,
        style_table_id,
        style_tabelook_id,
        style_tablecell_id,
        style_tablerow_id
    }

    /// <summary>
    /// Names the four owners that a set of style values can belong to.
    /// </summary>
    public enum StyleValuesRelatedTo
    {
        Stylesheet,
        StyleDefinition,
        ListStyle,
        ListLevelStyle
    }

    /// <summary>
    /// Besides indents, spacing and theme fill, paragraph members cover list placement through
    /// ListId and ListLevel.
    /// </summary>
    public enum ParagraphStyleAttribute
    {
        AutomaticSpacingAfter,
        AutomaticSpacingBefore,
        Background,
        FirstLineIndent,
        FlowDirection,
        HasRevisions,
        IsLineBreakingRuleEnabled,
        KeepLines,
        LeftIndent,
        LineSpacing,
        LineSpacingType,
        ListId,
        ListLevel,
        OriginalProperties,
        OriginalStyleName,
        OutlineLevel,
        RevisionInfo,
        RightIndent,
        SpacingAfter,
        SpacingBefore,
        Style,
        StyleName,
        TextAlignment,
        ThemeBackground,
        ThemeFillShade,
        ThemeFillTint
    }

    public enum SpanStyleAttribute
    {
        //properties
        BaselineAlignment,
        FlowDirection,
        FontFamily,
        FontSize,
        FontStyle,
        FontWeight,
        ForeColor,
        HasRevisions,
        HighlightColor,
        OriginalProperties,
        OriginalStyleName,
        ParagraphSymbolStyleName,
        RevisionInfo,
        Strikethrough,
        Style,
        StyleName,
        ThemeFontFamily,
        ThemeForeColor,
        ThemeForeColorShade,
        ThemeForeColorTint,
        ThemeUnderlineColor,
        ThemeUnderlineColorShade,
        ThemeUnderlineColorTint,
        UnderlineColor,
        UnderlineDecoration,
        /// <summary>
        /// Decorations and Foreground come after the alphabetical run, at the values 25 and 26.
        /// </summary>
        Decorations,
        Foreground
    }

    /// <summary>
    /// Six Apply members, with the values 0 to 5.
    /// </summary>
    public enum TabeLookStyleAttribute
    {
        //properties
        ApplyColumnBanding,
        ApplyFirstColumn,
        ApplyFirstRow,
        ApplyLastColumn,
        ApplyLastRow,
        ApplyRowBanding
    }

    public enum TableCellStyleAttribute
    {
        Background,
        Borders,
        HasRevisions,
        OriginalProperties,
        OriginalStyleName,
        Padding,
        RevisionInfo,
        Style,
        StyleName,
        ThemeBackground,
        ThemeFillShade,
        ThemeFillTint,
        VerticalAlignment
    }

    /// <summary>
    /// The smallest of these style enums: the six shared members plus Height.
    /// </summary>
    public enum TableRowStyleAttribute
    {
        HasRevisions,
        Height,
        OriginalProperties,
        OriginalStyleName,
        RevisionInfo,
        Style,
        StyleName
    }

    public enum TableStyleAttribute
    {
        Background,
        Borders,
        CellPadding,
        CellSpacing,
        ColumnBandSize,
        FlowDirection,
        HasRevisions,
        HorizontalAlignment,
        LayoutMode,
        OriginalProperties,
        OriginalStyleName,
        PreferredWidth,
        RevisionInfo,
        RowBandSize,
        Style,
        StyleName,
        TableIndent,
        TableLook,
        ThemeBackground,
        ThemeFillShade,
        ThemeFillTint
    }
}
