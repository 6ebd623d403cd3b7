/*
 * Maps each WordAction to a user-control constructor when built, then for a requested action
 * creates a new control through that constructor and hands it the controller, window and next
 * action. The controller is asked for its data context before the control receives it.
 */
using System.Collections.Generic;
using System.Reflection;

namespace SingleFeeder
{
    public class UCSelector
    {
        private WPFWordController controller;

        /// <summary>
        /// Filled once in the constructor from ActionSelector, which receives an empty
        /// parameter-type list and the IWordActionUC type.
        /// </summary>
        private Dictionary<WordAction, MethodBase> ucContructors;
        public UCSelector(WPFWordController controller)
        {
            this.controller = controller;
            this.ucContructors = ActionSelector.GetConstructors(new System.Type[] { }, typeof(IWordActionUC));
        }

        public IWordActionUC GetUC(WordAction forAction, WordMainWindow window, WPFWordActionEventArgs nextAction)
        {
            if (this.ucContructors.ContainsKey(forAction))
            {
                // Invoke(null) calls the constructor with no arguments, matching the empty
                // parameter-type list used to build the map.
                IWordActionUC uc = (IWordActionUC)((ConstructorInfo)this.ucContructors[forAction]).Invoke(null);
                this.controller.RequestDataContext();
                uc.ApplyContext(controller, window, nextAction);
                return uc;
            }
            else
                return null;

        }

    }
}
