using SingleFeeder;

namespace SingleFeederWordAddIn
{
    /// <summary>
    /// Base of the add-in's actions (IAddInAction): the add-in, whose Word they act on, and the
    /// controller of the WPF side they work with.
    /// </summary>
    public abstract class ActionBase
    {
        protected ThisAddIn addIn;
        protected WPFWordController controller;

        protected ActionBase(ThisAddIn addIn, WPFWordController controller)
        {
            this.addIn = addIn;
            this.controller = controller;
        }
    }
}
