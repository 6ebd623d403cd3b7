namespace SingleFeeder
{
    /// <summary>
    /// Field codes the DOCX import knows by name (first word of a field instruction, upper case).
    /// SIMPLE is the default for a field whose code is none of these.
    /// </summary>
    public enum DOCXFieldCodeNames
    {
        SIMPLE,
        SET,
        REF,
        PAGEREF,
        EXTENDEDREF,
        H,
        HYPERLINK,
        PAGE,
        TOC,
        TOCEntry,
        INDEX,
        INDEXENTRY,
        INCLUDETEXT,
        INCLUDEPICTURE,
        DOCPROPERTY,
        QUOTED,
        SPAN
    }
}
