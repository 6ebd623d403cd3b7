using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SingleFeeder
{
    /// <summary>
    /// A translation read from an Excel cell (or the sentence editor), waiting to be written, with the
    /// duplicates it is linked to and the variants that can take its text automatically.
    /// </summary>
    public class TranslationImportInfo
    {
        private static readonly Regex regexAddress = new Regex(@"\$?(?<col>[A-Z]+)\$?(?<row>\d+)", RegexOptions.Compiled);

        public static string MsgSpanChangeNotAllowed { get { return SharedTextResources.TranslationImportInfo_constMsgSpanChangeNotAllowed; } }
        public static string MsgSpanChangeNotAllowedAddIn { get { return SharedTextResources.TranslationImportInfo_constMsgSpanChangeNotAllowedAddIn; } }
        public static string MsgTranslationUnitBlocked { get { return SharedTextResources.TranslationImportInfo_constMsgTranslationUnitBlocked; } }
        public static string MsgTranslationUnitBlockedAddIn { get { return SharedTextResources.TranslationImportInfo_constMsgTranslationUnitBlockedAddIn; } }

        public TranslationImportInfo()
        {
            LinkedTranslationIds = new List<int>();
            AutoTranslatableSpans = new Dictionary<int, List<SFSpan>>();
            AutoTranslatableIdsWithUniformStyle = new List<int>();
        }

        #region Properties
        public int TranslationId { get; set; }
        public int SourceSpanId { get; set; }
        public int TargetSpanId { get; set; }
        public string LangShort { get; set; }
        public string Text { get; set; }
        public string OldText { get; set; }
        public bool TextHasChanged { get; set; }
        public bool WriteEnable { get; set; }
        public List<SFSpan> Spans { get; set; }
        public List<SFSpan> OldSpans { get; set; }
        public List<SFSpan> SourceSpans { get; set; }
        /// <summary>All infos of the same import; the linked ones are looked up there.</summary>
        public List<TranslationImportInfo> Container { get; set; }
        public List<int> LinkedTranslationIds { get; set; }
        public Dictionary<int, List<SFSpan>> AutoTranslatableSpans { get; set; }
        public List<int> AutoTranslatableIdsWithUniformStyle { get; set; }
#pragma warning disable IDE1006
        /// <summary>Set when another user or editor holds the translation unit.</summary>
        public bool blocked { get; set; }
#pragma warning restore IDE1006

        public string ExcelAddress { get; set; }
        /// <summary>Column letters of the cell, e.g. "D".</summary>
        public string ExcelColumn
        {
            get
            {
                Match match = MatchAddress();
                return match == null ? null : match.Groups["col"].Value;
            }
        }

        public int ExcelRow
        {
            get
            {
                Match match = MatchAddress();
                return match == null ? -1 : int.Parse(match.Groups["row"].Value);
            }
        }
        #endregion

        /// <summary>
        /// A blocked unit, a changed text that may not be written, and a linked duplicate that is
        /// missing from the import or carries another text make the translation invalid.
        /// </summary>
        public bool Validate(out TranslationReadInStatus status)
        {
            status = TranslationReadInStatus.Valid;
            if (blocked)
            {
                status = TranslationReadInStatus.TranslationUnitBlocked;
            }
            else if (!WriteEnable && TextHasChanged)
            {
                status = TranslationReadInStatus.OriginalSpansChanged;
            }
            else if (Container != null && LinkedTranslationIds != null)
            {
                foreach (int linkedId in LinkedTranslationIds.Where(id => id != TranslationId))
                {
                    TranslationImportInfo linked = Container.FirstOrDefault(info => info.TranslationId == linkedId);
                    if (linked == null)
                    {
                        status = TranslationReadInStatus.OriginalSpansNotFound;
                        break;
                    }
                    if (linked.Text != Text)
                    {
                        status = TranslationReadInStatus.TextsNotEqual;
                        break;
                    }
                }
            }
            return status == TranslationReadInStatus.Valid;
        }

        private Match MatchAddress()
        {
            Match match = string.IsNullOrEmpty(ExcelAddress) ? null : regexAddress.Match(ExcelAddress);
            return match != null && match.Success ? match : null;
        }
    }
}
