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
        SFDatabaseId = 8
    }
}
