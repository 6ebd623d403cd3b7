using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System;
using SingleFeeder;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Declaring the interface with ComImport and TypeIdentifier makes it an embedded interop type
    /// that the runtime matches to the Excel worksheet interface by this GUID, so the GUID must not
    /// change and no primary interop assembly reference is needed.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("000208D8-0000-0000-C000-000000000046")]
    public interface _Worksheet
    {
        /// <summary>
        /// LCIDConversion(2) makes the runtime insert the locale ID as the third native argument,
        /// after Before and After, so this index must stay in step with the parameter count.
        /// </summary>
        [LCIDConversion(2)]
        [DispId(551)]
        void Copy([In, Optional, MarshalAs(UnmanagedType.Struct)] Object Before, [In, Optional, MarshalAs(UnmanagedType.Struct)] Object After);

        /// <summary>
        /// Calls go through the dispatch IDs given here, so reordering members is harmless but
        /// changing a DispId calls a different Excel member.
        /// </summary>
        [DispId(117)]
        [LCIDConversion(0)]
        void Delete();
        /// <summary>
        /// The getter and setter share DispId 110 because a COM property is one dispatch member
        /// with separate get and put calls.
        /// </summary>
        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(110)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(110)]
            set;
        }

        /// <summary>
        /// LCIDConversion(1) places the locale ID right after Password. A missing optional argument
        /// is passed as an omitted variant.
        /// </summary>
        [DispId(285)]
        [LCIDConversion(1)]
        void Unprotect([In, Optional, MarshalAs(UnmanagedType.Struct)] Object Password);
        /// <summary>
        /// Range is resolved by name from the surrounding namespace, so it must also be an embedded
        /// Excel interop type.
        /// </summary>
        Range Cells
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(238)]
            get;
        }

        Range Columns
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(241)]
            get;
        }

        /// <summary>
        /// IndexerName exposes this indexer to COM as Range, the worksheet's Range property, so one
        /// cell address can be used, or two corners with Cell2.
        /// </summary>
        [IndexerName("Range")]
        Range this[[In, MarshalAs(UnmanagedType.Struct)] Object Cell1, [In, Optional, MarshalAs(UnmanagedType.Struct)] Object Cell2]
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(197)]
            get;
        }
        /// <summary>
        /// Protect carries no LCIDConversion, so no locale ID is inserted and the sixteen optional
        /// arguments are passed in this order. Callers should name the ones they set.
        /// </summary>
        [DispId(2029)]
        void Protect([In, Optional, MarshalAs(UnmanagedType.Struct)] Object Password, [In, Optional, MarshalAs(UnmanagedType.Struct)] Object DrawingObjects, [In, Optional, MarshalAs(UnmanagedType.Struct)] Object Contents, [In, Optional, MarshalAs(UnmanagedType.Struct)] Object Scenarios, [In, Optional, MarshalAs(UnmanagedType.Struct)] Object UserInterfaceOnly, [In, Optional, MarshalAs(UnmanagedType.Struct)] Object AllowFormattingCells, [In, Optional, MarshalAs(UnmanagedType.Struct)] Object AllowFormattingColumns, [In, Optional, MarshalAs(UnmanagedType.Struct)] Object AllowFormattingRows, [In, Optional, MarshalAs(UnmanagedType.Struct)] Object AllowInsertingColumns, [In, Optional, MarshalAs(UnmanagedType.Struct)] Object AllowInsertingRows, [In, Optional, MarshalAs(UnmanagedType.Struct)] Object AllowInsertingHyperlinks, [In, Optional, MarshalAs(UnmanagedType.Struct)] Object AllowDeletingColumns, [In, Optional, MarshalAs(UnmanagedType.Struct)] Object AllowDeletingRows, [In, Optional, MarshalAs(UnmanagedType.Struct)] Object AllowSorting, [In, Optional, MarshalAs(UnmanagedType.Struct)] Object AllowFiltering, [In, Optional, MarshalAs(UnmanagedType.Struct)] Object AllowUsingPivotTables);
    }
}
namespace SingleFeeder
{
    /// <summary>
    /// Used to describe the nature of the warning
    /// </summary>
    public enum DOCXWarningKind
    {
        /// <summary>
        /// The element does not have a compatible source or target and falls thus off, a huge problem
        /// </summary>
        UnsupportedElement = 1,

        /// <summary>
        /// The element does has a compatible source or target but unsupported formatting, a small problem
        /// </summary>
        UnsupportedFormatting = 2,

        /// <summary>
        /// Will give a warning indicating that import objects like Movie files will not be exported
        /// </summary>
        UnsupportedImportObject = 4,

        /// <summary>
        /// Will give a warning informing that the targeted SF version dies not support fields as the targeted SF element is older than 2.0.19.5
        /// </summary>
        UnsupportedField = 8,
    };

    /// <summary>
    /// Describes in which functionality a warning has originated. Imports, Exporting or other.
    /// </summary>
    public enum DOCXWarningSource
    {
        /// <summary>
        /// The issue happened during the import process
        /// </summary>
        IMPORT = 0,

        /// <summary>
        /// The issue happened during the export process
        /// </summary>
        EXPORT = 1,

        /// <summary>
        /// The issue comes from another part of the system
        /// </summary>
        OTHER = 2,

        /// <summary>
        /// The issue happened while the Word add-in saved the document into the database
        /// </summary>
        WordWPFSaveHandler = 3,
    };

    /// <summary>
    /// Describes the different fonts supported by PowerPoint when it comes to symbol fonts which translate to the same symbol despite the variations in the set (part of PPTX standard)
    /// </summary>
    public enum PPTXSymbolFontFamily
    {
        /// <summary>
        /// Standard Wingdings font set
        /// </summary>
        Wingdings = 0,

        /// <summary>
        /// Similar to Wingdings
        /// </summary>
        Wingdings2 = 1,

        /// <summary>
        /// Similar to Wingdings
        /// </summary>
        Wingdings3 = 2,

        /// <summary>
        /// Webdings are similar to Wingdings
        /// </summary>
        Webdings = 3,

        /// <summary>
        /// Looks nothing like Wingdings or Webdings
        /// </summary>
        Symbol = 4,
    };

    /// <summary>
    /// Enumeration indicating what types of fonts are recognized as the default ones by Powerpoint
    /// PPTX seems to use the following definitions for default fonts
    /// </summary>
    public enum PPTXThemeFont
    {
        /// <summary> Major Latin Font (used for Lating characters)</summary>
        mjlt = 0,

        /// <summary> Minor Latin Font</summary>
        mnlt = 1,

        /// <summary> Major Complex Font (Used for complexly composed characters)</summary>
        mjcs = 2,

        /// <summary> Minor Complex Font</summary>
        mncs = 3,
    }

    /// <summary>
    /// This enumeration describes the handling towards a module
    /// </summary>
    public enum HowToMoveToSibling
    {
        /// <summary> Moving Forward</summary>
        Forward = 1,

        /// <summary> Moving Backwards</summary>
        Backward = 2,

        /// <summary> Indicational flag whether we try to find comment elements, overriding all others</summary>
        FindCommentElements = 4,

        /// <summary> Indicational flag whether we try to find bookmark elements, override all others except comments</summary>
        FindBookmarkElements = 8,
        Next = 0x10,
        NextSibling = 0x20,
        Prev = 0x40,
        PreviousSibling = 0x80,
        SkipCommentRanges = 0x100,
        SkipProofingElements = 0x200
    };

    /// <summary>
    /// This enum describes how the supplied IDMLDoc is treated by the XML parsing module
    /// </summary>
    public enum ModuleHandling
    {
        /// <summary> only "Inhaltsbaustein"(ContentUnit) are allowed to be savable</summary>
        NoModulesAllowed = 0,

        /// <summary> supposed to place a "Modulbaustein" (ModuleUnit) on top of the some IDMLDoc</summary>
        LoadModules = 1,

        /// <summary> will set up the internaldoc for module creation</summary>
        IsModule = 2
    }

    /// <summary>
    /// Provides an interface for the DecorationUILayer to share this capability with the SFElementCollection
    /// </summary>
    public interface IDecorationUILayerSF
    {
        /// <summary>
        /// Adds another icon (like \toctoc) to the decorationUI Layer that overlays the text
        /// </summary>
        void AddDecorationElement<T>(T element) where T:System.Windows.UIElement;
    }
}
namespace sfEditor_.SFEditorBase
{
    /// <summary>
    /// The Core of the SFElement - the IDMLDoc is the "original"
    /// but the element behaves not like a simple document text but as a full fledged SF document element
    /// </summary>
    public enum sfElements
    {
        /// <summary>
        /// Chapter with title and content
        /// </summary>
        Kapitel,

        /// <summary>
        /// Non Module element possibly with fields as placeholders for variable text ie SF text items
        /// </summary>
        Paragraph,

        /// <summary>
        /// Undefined baseElement that works very similar but without the possiblitiy to use markers like SF text items
        /// </summary>
        None     // empty element type
    }
}
namespace sfEditor_
{
    /// <summary>
    /// The signature matches RoutedEventHandler, so a compatible method can be used for either.
    /// </summary>
    internal delegate void colPick(object sender, System.Windows.RoutedEventArgs e);
}
