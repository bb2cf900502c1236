/*
 * Supplies a bootstrapper configuration whose only real work is one container registration, which
 * maps protobuf-net's TypeModel to OwsTypeModel. Its region adapter, component and module hooks
 * are empty, so it adds nothing after the container is configured.
 */
using Microsoft.Practices.Prism;
using VelnoLin.Data.Serialization.Protobuf;
using VelnoLin.Services.Notifications;
using ProtoBuf.Meta;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Sidexis3G.BootstrapperConfigurations
{
    /// <summary>
    /// 3G bootstrapper configuration for runtimeserialization
    /// </summary>
    internal class SerializationBootstrapperConfiguration : VelnoLin.Tools.Extensions.Container.Contracts.IOwsBootstrapperConfiguration
    {
        /// <inheritdoc/>
        public void ConfigureContainer(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
        {
            // Resolving TypeModel yields OwsTypeModel, so protobuf-net serialization goes
            // through that model.
            container.Register<TypeModel, OwsTypeModel>();
        }

        /// <inheritdoc/>
        public void ConfigureRegionAdapterMappings(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container, VelnoLin.Tools.Extensions.Container.Contracts.IOwsRegionAdapterMappings mappings)
        {
        }

        /// <inheritdoc/>
        public void InitializeComponents(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
        {
        }

        /// <inheritdoc/>
        public void InitializeModules(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
        {
        }

        /// <inheritdoc/>
        public Task InitializeModulesAsync(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container, TaskScheduler taskScheduler)
        {
            // Returns an already completed task, so a caller that awaits asynchronous module
            // initialization continues at once.
            return Task.CompletedTask;
        }
    }
}
