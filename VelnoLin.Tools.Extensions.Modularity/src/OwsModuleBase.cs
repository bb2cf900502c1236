using System;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// Base of every module. The module initialization service runs each phase for all modules before the next
    /// phase: pre-initialization (register what others need), initialization, post-initialization (resolve what
    /// others registered), start-up. Shutdown runs in reverse module order when the application ends.
    /// </summary>
    public abstract class OwsModuleBase
    {
        /// <summary>
        /// The module's resource dictionary, merged into the application resources before the first phase; null for none.
        /// </summary>
        public virtual Uri ModuleResourceDictionaryUri => null;

        public virtual void OnPreInitialization(IOwsContainer container)
        {
        }

        public virtual void OnInitialization(IOwsContainer container)
        {
        }

        public virtual void OnPostInitialization(IOwsContainer container)
        {
        }

        public virtual void OnStartUp(IOwsContainer container)
        {
        }

        public virtual void OnShutdown()
        {
        }
    }
}
