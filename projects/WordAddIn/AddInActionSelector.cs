using System.Collections.Generic;
using System.Reflection;
using SingleFeeder;

namespace SingleFeederWordAddIn
{
    /// <summary>
    /// The Word side's counterpart of ActionSelector: finds the classes of this assembly that
    /// implement IAddInAction and carry a WordActionAttribute, and creates the one for an action
    /// with the add-in and its controller.
    /// </summary>
    public class AddInActionSelector
    {
        private readonly ThisAddIn addIn;
        private readonly WPFWordController controller;
        private readonly Dictionary<WordAction, MethodBase> actionConstructors;

        public AddInActionSelector(ThisAddIn addIn, WPFWordController controller)
        {
            this.addIn = addIn;
            this.controller = controller;
            actionConstructors = ActionSelector.GetConstructors(new[] { typeof(ThisAddIn), typeof(WPFWordController) }, typeof(IAddInAction));
        }

        /// <summary>
        /// Null when no add-in action is registered for the action.
        /// </summary>
        public IAddInAction GetAction(WordAction forAction)
        {
            MethodBase constructor;
            if (actionConstructors.TryGetValue(forAction, out constructor))
            {
                return (IAddInAction)((ConstructorInfo)constructor).Invoke(new object[] { addIn, controller });
            }
            return null;
        }
    }
}
