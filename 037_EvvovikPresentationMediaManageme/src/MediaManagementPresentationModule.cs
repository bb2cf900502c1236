/*
 * Registers the media management presentation types with the container and tracks when the
 * extension modules have finished initializing. OnPreInitialization does the registrations,
 * creates the lock object, and subscribes to ExtensionModulesInitializedEvent.
 * OnPostInitialization runs later and binds the "/m" command-line switch to the interpreter
 * registered earlier. The event handler sets a flag under the lock, which AreModulesInitialized
 * reads, and then raises AreModulesLoadedChanged for listeners that hold this module through its
 * interface.
 */
using System;
using System.Windows.Markup;
using Evvovik.Presentation.MediaManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.CommandLine;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// The module loader reads this attribute: DependsOn names the two modules this one needs, and
    /// LoadOrder gives its place in the load sequence.
    /// </summary>
    [OwsModule(
              ModuleName = "Presentation.MediaManagement",
              DependsOn = new[] { "Presentation.Sidexis3GApp", "Business.MediaManagement"},
              IsLegacy = false,
              LoadOrder = 5)]
    public class MediaManagementPresentationModule : OwsModuleBase, IMediaManagementPresentationModule
    {
        #region Members

        /// <summary>
        /// The event aggregator.
        /// </summary>
        private IOwsEventAggregator _eventAggregator;

        /// <summary>
        /// Is set to true if the <see cref="ExtensionModulesInitializedEvent"/> is processed.
        /// </summary>
        private bool _areModulesInitialized;

        /// <summary>
        /// Object used to lock _areModulesInitialized.
        /// </summary>
        private object _lockObject;

        #endregion

        #region Overrides

        public override void OnPreInitialization(IOwsContainer container)
        {
            container.Register<IMediaGallery, MediaGallery>();
            container.Register<ISessionGallery, SessionGallery>();
            container.Register<IMediaGalleryViewModel, MediaGalleryViewModel>();
            container.Register<ISessionGalleryViewModel, SessionGalleryViewModel>();

            // The main view model and view are registered through RegisterSingletonInstance. The
            // view's GetReadyForUsage checks a flag and returns early on a second call, so
            // resolving the same instance again does not wire its handlers twice.
            container.RegisterSingletonInstance<IMediaManagementViewModel, MediaManagementViewModel>();
            container.RegisterSingletonInstance<IMediaManagementView, MediaManagementView>();

            container.RegisterSingletonInstance<IMediaManagementViewModelFactory, MediaManagementViewModelFactory>();
            container.RegisterSingletonInstance<IMediaManagementViewFactory, MediaManagementViewFactory>();

            container.RegisterSingletonInstance<Func<IMediaManagementViewModel, IMediaManagementView>>();

            // Registers this instance under its interface, so other code can read
            // AreModulesInitialized and subscribe to AreModulesLoadedChanged.
            container.RegisterSingletonInstance<IMediaManagementPresentationModule>(this);

            // Registered here so that OnPostInitialization can resolve it when it binds the "/m"
            // command.
            container.Register<CommandLineInterpreter, CommandLineInterpreter>();

            //// Set instance members.
            this._lockObject = new object();
            this._areModulesInitialized = false;
            this._eventAggregator = container.Resolve<IOwsEventAggregator>();
            // The lock object is created before this subscription because the handler locks on it.
            // If the lock object did not exist yet, the lock statement would throw
            // ArgumentNullException.
            this._eventAggregator.GetEvent<ExtensionModulesInitializedEvent>().Subscribe(this.OnExtensionModulesInitialized);
        }

        public override void OnPostInitialization(IOwsContainer container)
        {
            // Bound in post-initialization, after the interpreter registration in
            // OnPreInitialization has run.
            container.Resolve<ICommandLineHandler>().RegisterCommand("/m", container.Resolve<CommandLineInterpreter>().Execute);
        }

        public override Uri ModuleResourceDictionaryUri { get; } = new Uri("pack://application:,,,/Evvovik.Presentation.MediaManagementModule;component/Resources/ModuleResourceDictionary.xaml");

        #endregion

        #region IMediaManagementPresentationModule Members

        // Returns false until OnExtensionModulesInitialized has run. After that it returns true,
        // because nothing shown resets the flag.
        public bool AreModulesInitialized
        {
            get
            {
                lock (this._lockObject)
                {
                    return _areModulesInitialized;
                }
            }
        }

        // Raised only by OnExtensionModulesInitialized, always with true.
        public event EventHandler<ModulesLoadedChangedEventArgs> AreModulesLoadedChanged;

        #endregion

        #region Event Handler

        // The flag is set before the event is raised, so a subscriber that reads
        // AreModulesInitialized inside its handler sees true. The event is raised outside the
        // lock, so subscribers do not run while it is held.
        private void OnExtensionModulesInitialized(ModulesInitializedEventArgs args)
        {
            lock (this._lockObject)
            {
                this._areModulesInitialized = true;
            }
            this.AreModulesLoadedChanged?.Invoke(this, new ModulesLoadedChangedEventArgs(true));
        }
        #endregion
    }
}
