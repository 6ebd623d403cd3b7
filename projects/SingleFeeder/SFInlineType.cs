/*
 * Declares six named values, Default through ImageHolder, with Default numbered zero.
 */
using System;

namespace SingleFeeder
{
    public enum SFInlineType
    {
        Default,
        Span,
        Image,
        ImageSpan,
        FloatingImage,
        ImageHolder
    }
}
