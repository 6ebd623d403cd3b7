using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    /// <summary>
    /// The field buffer of a paragraph (DOCXParagraph.BufferFieldsWhereNecessary): REF and PAGEREF
    /// fields are keyed 1, 2, ..., the other fields -1, -2, ...
    /// </summary>
    public static class DOCXFieldInfoBufferExtensions
    {
        /// <summary>
        /// Import: the span of a REF or PAGEREF field gets the key of its buffered field as XRefId.
        /// </summary>
        public static void ApplyRefToSpan(this List<KeyValuePair<int, DOCXFieldInfoBuffer>> buffer, SFSpan span, DOCXFieldInfo info)
        {
            var found = buffer.FirstOrDefault(entry => entry.Value.IsRefInfo && DOCXFieldInfo.Comparer.Equals(entry.Value.FieldInfo, info));
            if (found.Value != null)
            {
                span.XRefId = found.Key;
            }
        }

        /// <summary>
        /// Export: the buffered field whose key is the XRefId of the span, or null.
        /// </summary>
        public static DOCXFieldInfoBuffer GetRefBackFromSpan(this List<KeyValuePair<int, DOCXFieldInfoBuffer>> buffer, SFSpan span)
        {
            return buffer.FirstOrDefault(entry => entry.Key == span.XRefId).Value;
        }

        /// <summary>
        /// Export: the first buffered field with this code that was not yet written, or null.
        /// </summary>
        public static DOCXFieldInfo GetBack(this List<KeyValuePair<int, DOCXFieldInfoBuffer>> buffer, DOCXFieldCodeNames code)
        {
            return buffer.Select(entry => entry.Value).FirstOrDefault(entry => entry.MatchesCode(code, false))?.FieldInfo;
        }
    }
}
