/*
 * Bootstrapper configuration whose only effect is mapping TypeModel to OwsTypeModel in the
 * container; the other bootstrap hooks do nothing, and the async module hook returns an already
 * completed task.
 */
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Container.Contracts;
using ProtoBuf.Meta;
using VelnoLin.Data.Serialization.Protobuf;

namespace SIDEXISNG.OptMan
{
    internal class SerializationBootstrapperConfiguration : IOwsBootstrapperConfiguration
    {
        public void ConfigureContainer(IOwsContainer container)
        {
            // Components that ask for TypeModel get OwsTypeModel.
            container.Register<TypeModel, OwsTypeModel>();
        }

        public void ConfigureRegionAdapterMappings(IOwsContainer container, IOwsRegionAdapterMappings mappings)
        {
            
        }

        public void InitializeComponents(IOwsContainer container)
        {
            
        }

        public void InitializeModules(IOwsContainer container)
        {
        }

        public Task InitializeModulesAsync(IOwsContainer container, TaskScheduler taskScheduler)
        {
            // Returning Task.CompletedTask lets callers await this hook without it scheduling any
            // work.
            return Task.CompletedTask;
        }
    }
}
