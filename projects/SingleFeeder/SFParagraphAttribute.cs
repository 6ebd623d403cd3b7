/*
 * Names nine paragraph properties: style name, three indents, alignment, spacing before and after,
 * and line spacing with its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace SingleFeeder
{
    public enum SFParagraphAttribute
    {
        StyleName,
        FirstLineIndent,
        LeftIndent,
        RightIndent,
        TextAlignment,
        SpacingBefore,
        SpacingAfter,
        LineSpacingType,
        LineSpacing
    }
}
