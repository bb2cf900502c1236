using System;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;

namespace VelnoLin.Tools.Extensions.Modularity.Contracts
{
    /// <summary>
    /// Runs the phases of the registered modules and stages: each phase for all of them (in dependency and load
    /// order) before the next phase. A run covers what was registered since the last <see cref="ClearRegistrations"/>.
    /// </summary>
    public interface IModuleInitializationService
    {
        /// <summary>Raised for each module once it ran all its phases.</summary>
        event EventHandler<InitializationReadyEventArgs> ModuleInitializationReady;

        /// <summary>Raised when a run finished without error.</summary>
        event EventHandler InitializationReady;

        /// <summary>Raised when a module phase failed; the run stops there.</summary>
        event EventHandler<InitializationErrorEventArgs> InitializationError;

        /// <summary>Registers modules found by the module catalog; their instances are resolved from the container.</summary>
        void RegisterModules(IEnumerable<OwsModuleInfo> modules);

        /// <summary>
        /// Registers a stage that is no module class: the given actions run in the phases (resources, pre-initialization,
        /// initialization, post-initialization, start-up) like a module of that name, load order and dependencies. A
        /// legacy stage (an API facade's) follows those of its dependencies that are registered or loaded.
        /// </summary>
        void RegisterForStage(Type ownerType, string moduleName, int loadOrder, bool isLegacy,
            string[] dependsOn = null,
            Action onLoadResources = null,
            Action<IOwsContainer> onModulePreInitialize = null,
            Action<IOwsContainer> onModuleInitialize = null,
            Action<IOwsContainer> onAfterModuleLoad = null,
            Action<IOwsContainer> onAfterCompositionRootStub = null);

        /// <summary>Runs all phases of the registered modules and stages.</summary>
        void Initialize(IOwsContainer container);

        /// <summary>Forgets the registrations (loaded modules stay loaded), so the next run covers only new ones.</summary>
        void ClearRegistrations();

        /// <summary>Whether the named module ran all its phases.</summary>
        bool IsModuleLoaded(string moduleName);

        /// <summary>Calls <see cref="OwsModuleBase.OnShutdown"/> of the loaded modules in reverse load order; afterwards no module counts as loaded.</summary>
        void Shutdown();
    }

    public class InitializationReadyEventArgs : EventArgs
    {
        public InitializationReadyEventArgs(string moduleName)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; }
    }

    public class InitializationErrorEventArgs : EventArgs
    {
        public InitializationErrorEventArgs(string moduleName, Exception error)
        {
            ModuleName = moduleName;
            Error = error;
        }

        public string ModuleName { get; }

        public Exception Error { get; }
    }
}
