/*
 * Declares the callback that updates span cross-reference texts for one language and takes all its
 * data as dictionaries keyed by int.
 */
using System.Collections.Generic;

namespace SingleFeeder
{
    public delegate void UpdateSpansXRefTextDelegate(string languageShort,
         Dictionary<int, int> spanIds,
         Dictionary<int, string> texts,
         Dictionary<int, int> styleSetIds,
         Dictionary<int, List<int>> styleIds,
         Dictionary<int, Dictionary<StyleAttribute, object>> styles);
}
