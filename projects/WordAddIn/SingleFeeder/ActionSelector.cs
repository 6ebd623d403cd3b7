using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SingleFeeder
{
    /// <summary>
    /// This class is responsible for finding all classes (actions) in the assembly that implement the
    /// IWordWPFAction interface, which means the classes need to contain a method called "PerformAction" to be executed. 
    /// These classes must have the WordActionAttribute attribute to find the classes that need the constructing.
    /// </summary>
    public class ActionSelector
    {
        // Stores all action constructors, the key is the action it creates, the value the constructor method (constructor for a class and getInstance static method for possible singletons)
        private Dictionary<WordAction, MethodBase> actionConstructors;

        /// <summary>
        /// This class stores all constructors, knows which needs to be called when an action is run
        /// </summary>
        public ActionSelector()
        {
            // Only parameterless constructors are looked up
            actionConstructors = GetConstructors(new Type[0], typeof(IWordWPFAction));
        }

        /// <summary>
        /// Creates an instance of the WordWPFAction, this instance is a concrete instance from the assembly
        /// </summary>
        /// <param name="forAction">The action that needs to be created</param>
        /// <returns>An instance of an action (<see cref="IWordWPFAction"/>), null if no action is found</returns>
        public IWordWPFAction GetAction(WordAction forAction)
        {
            // An action with no registered constructor falls through to the null return, so
            // callers must check for null.
            if (actionConstructors.ContainsKey(forAction))
            {
                MethodBase methodBase = actionConstructors[forAction];
                // Either kind of entry is invoked with no arguments, which matches the empty
                // parameter list used when collecting constructors.
                if (methodBase is ConstructorInfo)
                    return (IWordWPFAction) ((ConstructorInfo) methodBase).Invoke(null); // simple instance constructor
                if (methodBase is MethodInfo)
                    return (IWordWPFAction) ((MethodInfo) methodBase).Invoke(null, null); // static method that returns an instance (singletons)
            }

            return null;
        }

        /// <summary>
        /// Collects the constructors of all types in the calling assembly that implement the given interface and carry a WordActionAttribute
        /// </summary>
        /// <param name="constructorParams">The paramters for the particular assembly, mostly empty</param>
        /// <param name="interfaceType">The interface the actions should implement (IWordWPFAction for actions)</param>
        /// <returns></returns>
        public static Dictionary<WordAction, MethodBase> GetConstructors(Type[] constructorParams, Type interfaceType)
        {
            // Dictionary.Add throws ArgumentException when two types carry the same WordAction, so
            // each action value must be claimed by only one class.
            Dictionary<WordAction, MethodBase> retVal = new Dictionary<WordAction, MethodBase>();

            // Go through all types (classes) in the calling assembly that implement the interface
            foreach (Type type in Assembly.GetCallingAssembly().GetTypes().Where(type =>
                type.GetInterfaces().Count(t => t == interfaceType) > 0))
            {
                // The attribute is read without inheritance, so a subclass of an action needs its
                // own WordActionAttribute to be registered.
                WordActionAttribute attribute = type.GetCustomAttributes(false).Where(attrib => attrib is WordActionAttribute).Select(attrib => (WordActionAttribute)attrib).FirstOrDefault();

                if (attribute != null)
                {
                    // A public GetInstance method is preferred over the constructor; Invoke(null,
                    // null) then only works if it is static and takes no parameters.
                    MethodInfo constructorMethod = type.GetMethod("GetInstance"); // classes marked as a singleton have a static GetInstance method
                    if (constructorMethod != null)
                    {
                        retVal.Add(attribute.Action, constructorMethod);
                    }
                    else
                    {
                        // Types without a matching public constructor and without GetInstance are
                        // silently skipped.
                        ConstructorInfo constructor = type.GetConstructor(constructorParams);
                        if (constructor != null)
                        {
                            retVal.Add(attribute.Action, constructor);
                        }
                    }
                }
            }

            return retVal;
        }
    }
}
