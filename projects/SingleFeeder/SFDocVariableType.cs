using System.Windows.Controls;

namespace SingleFeeder
{
    // document variable values
    public enum SFDocVariableType
    {
        // general info
        SFDocumentId = 0,
        /// <summary>
        /// The values are explicit and not in declaration order. 0 to 11 are each used once, so 12
        /// is the next free value.
        /// </summary>
        SFDocumentIdCorrection = 1,

        /// <summary>
        /// 9 and 10 are declared here but were assigned after SFParaIdEmpty (7) and SFDatabaseId
        /// (8).
        /// </summary>
        SFLanguage = 9,
        SFDocumentTree = 10,

        //row tracking ids
        SFParaId = 2,

        //span tracking ids
        SFTransIdStart = 3,
        SFTransIdEnd = 4,
        /// <summary>
        /// SFXEId is 11, the highest value in this enum.
        /// </summary>
        SFXEId = 11,

        //image tracking ids
        //image tagging
        SFImgId = 5,
        SFImgCrc = 6,

        //empty tracker id
        SFParaIdEmpty = 7,

        //database connection management
        SFDatabaseId = 8,
        DSDatabaseId = 12,
        DSID = 13,
        DSSFID = 14,
        DSTreeGroup = 15,
        FileId = 16,
        IndexEntryId = 17,
        Language = 18,
        MainRevision = 19,
        Paragraph = 20,
        ParagraphId = 21,
        TransUnitId = 22,
        TransUnitIdOrigin = 23,
        TranslationSet = 24,
        TranslationSetClose = 25,
        TranslationSetId = 26,
        TranslationSetId_Done = 27,
        SFParaID = 28,
        SF_IMG_CRC = 29,
        SF_IMG_ID = 30
    }
}
