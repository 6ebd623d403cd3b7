/*
 * Names how search terms are combined and which units a size may be given in.
 */
namespace SingleFeeder
{
    public enum SearchCombination
    {
        Exact,
        And,
        Or
    }

    public enum SizeUnit
    {
        cm,
        mm,
        @in,
        pt,
        pc,
        px
    }
}
