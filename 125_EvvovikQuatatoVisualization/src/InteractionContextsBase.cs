/*
 * Keeps a single static registry of named interaction contexts, shared by every derived class and
 * reached only through the protected GetOrCreateContext lookup.
 */
using System.Collections.Generic;

namespace Evvovik.Quatato.Visualization
{
    public abstract class InteractionContextsBase
    {
        private static readonly Dictionary<string, InteractionContext> m_Contexts;

        /// <summary>
        /// Returns the stored context for a name, creating and storing it on first request, so
        /// every call with the same name yields the same instance.
        /// </summary>
        protected static InteractionContext GetOrCreateContext(string name)
        {
            if (m_Contexts.ContainsKey(name))
                return m_Contexts[name];

            m_Contexts.Add(name, new InteractionContext(name));
            return m_Contexts[name];
        }

        static InteractionContextsBase()
        {
            m_Contexts = new Dictionary<string, InteractionContext>();
        }

        protected InteractionContextsBase()
        {
        }
    }
}
