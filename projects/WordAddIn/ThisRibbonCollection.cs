namespace SingleFeederWordAddIn
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using Microsoft.Office.Tools.Ribbon;
    
    [DebuggerNonUserCode]
    [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
    internal sealed partial class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase
    {
        internal SingleFeederWordRibbon SingleFeederWordRibbon
        {
            get
            {
                return this.GetRibbon<SingleFeederWordRibbon>();
            }
        }
    }
}
