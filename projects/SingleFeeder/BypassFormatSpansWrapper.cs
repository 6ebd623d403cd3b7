using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    /// <summary>
    /// The pieces of a target sentence that carry bypass styles (styles that the simplification keeps
    /// apart, e.g. a background colour), as text and style, so an auto translation can reproduce them.
    /// </summary>
    public class BypassFormatSpansWrapper
    {
        private readonly List<string> texts = new List<string>();
        private readonly List<Dictionary<StyleAttribute, object>> styles = new List<Dictionary<StyleAttribute, object>>();

        public int Count { get { return texts.Count; } }

        public bool HasContent { get { return styles.Exists(style => style != null && style.Count > 0); } }

        public string GetSpanText(int index)
        {
            return texts[index];
        }

        public Dictionary<StyleAttribute, object> GetSpanStyle(int index)
        {
            return styles[index];
        }

        /// <summary>
        /// Takes the pieces of the first sentence with bypass styles; false when the sentence has
        /// none or a format is already registered.
        /// </summary>
        public bool RegisterFormat(SentenceWrapper sentence)
        {
            if (Count > 0 || sentence == null || sentence.Wrappers == null || !sentence.HasBypassStyle)
            {
                return false;
            }
            foreach (var wrapper in sentence.Wrappers)
            {
                texts.Add(wrapper.SimpleSpan != null ? wrapper.SimpleSpan.Text : wrapper.Text);
                styles.Add(wrapper.BypassStyle == null ? new Dictionary<StyleAttribute, object>() : new Dictionary<StyleAttribute, object>(wrapper.BypassStyle));
            }
            return true;
        }

        public List<SFSpan> GetCopyOfSpans()
        {
            return texts.Select((text, i) => new SFSpan(-1, -1, -1, -1, text, new Dictionary<StyleAttribute, object>(styles[i]))).ToList();
        }

        public override bool Equals(object obj)
        {
            var other = obj as BypassFormatSpansWrapper;
            return other != null && texts.SequenceEqual(other.texts)
                && styles.Zip(other.styles, (a, b) => a.Count == b.Count && a.All(pair => b.ContainsKey(pair.Key) && Equals(b[pair.Key], pair.Value))).All(equal => equal);
        }

        public override int GetHashCode()
        {
            return string.Join("|", texts).GetHashCode();
        }
    }
}
