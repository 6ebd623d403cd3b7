/*
 * Defines a two-method contract for actions that take Word action event arguments.
 */
using SingleFeeder;

namespace SingleFeederWordAddIn
{
    public interface IAddInAction
    {
        void PerformAction(WPFWordActionEventArgs actionArgs);

        bool BeforeNextAction(WPFWordActionEventArgs actionArgs);
    }
}
