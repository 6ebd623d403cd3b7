namespace SingleFeederWordAddIn
{
    /// <summary>
    /// The add-in and the VSTO factory for all classes of the add-in, as VSTO's designer keeps
    /// them; ThisAddIn sets both.
    /// </summary>
    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        internal static ThisAddIn ThisAddIn { get; set; }

        internal static Microsoft.Office.Tools.Word.ApplicationFactory Factory { get; set; }
    }
}
