namespace Evvovik.MediaEraser.ServerModule
{
    using VelnoLin.Tools.Extensions.Container.Contracts;
    using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;
    using VelnoLin.Tools.Extensions.Modularity;
    using VelnoLin.Tools.Extensions.Modularity.Contracts;

    using Evvovik.Sidexis.Services.Common.Contracts.InternalErasers;

    /// <summary>
    /// Represents the server module of the media eraser.
    /// </summary>
    [OwsModule(ModuleName = "Evvovik.MediaEraser.Server", IncludeInRoles = "Server")]
    public class EraserServerModule : OwsModuleBase
    {
        /// <summary>
        /// Called by the container before <c>OnInitialization()</c> and after <c>OnConfiguration()</c>.
        /// </summary>
        /// <param name="container">The <see cref="IOwsContainer"/> to use.</param>
        public override void OnPreInitialization(IOwsContainer container)
        {
            // Base pre-initialization runs first so the container is prepared before this module
            // adds its registrations.
            base.OnPreInitialization(container);
            // Singleton registration comes before hosting, so each hosted service and any injected
            // factory share one instance per eraser type.
            container.RegisterSingletonInstance<MediaEraser>();
            container.RegisterSingletonInstance<PatientEraser>();
            container.Register<IMediaEraser, MediaEraser>();
        }

        /// <summary>
        /// Called by the container after every module's <c>OnPreInitialization()</c>: the hosts open with the erasers'
        /// instances, which take the raw data eraser's scheduler and service (registered by its module's
        /// pre-initialization), and register their scheduled jobs from the server's start on.
        /// </summary>
        /// <param name="container">The <see cref="IOwsContainer"/> to use.</param>
        public override void OnInitialization(IOwsContainer container)
        {
            base.OnInitialization(container);
            // The host name is taken from the contract name and is expected to match what clients
            // resolve.
            container.RegisterHost<IMediaEraser, MediaEraser>(nameof(IMediaEraser), null);
            container.RegisterHost<IPatientEraser, PatientEraser>(nameof(IPatientEraser), null);
        }
    }
}
