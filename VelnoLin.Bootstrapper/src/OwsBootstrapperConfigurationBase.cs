using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    /// <summary>
    /// Base of the bootstrapper configurations: every step does nothing unless overridden, so a configuration
    /// overrides only the steps it takes part in.
    /// </summary>
    public abstract class OwsBootstrapperConfigurationBase : IOwsBootstrapperConfiguration
    {
        public virtual void ConfigureContainer(IOwsContainer container)
        {
        }

        public virtual void ConfigureRegionAdapterMappings(IOwsContainer container, IOwsRegionAdapterMappings mappings)
        {
        }

        public virtual void InitializeComponents(IOwsContainer container)
        {
        }

        public virtual void InitializeModules(IOwsContainer container)
        {
        }

        public virtual Task InitializeModulesAsync(IOwsContainer container, TaskScheduler taskScheduler)
        {
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Configuration of the API extensions: drives the API facade stubs (<see cref="OwsFacadeStub"/>) marked for the
    /// execution context. Their components are registered with the container; their consumers are initialized when the
    /// bootstrapper adapter initializes the API configurations' modules, after the extension modules.
    /// </summary>
    public class BootstrapperApiConfiguration : OwsBootstrapperConfigurationBase
    {
        private readonly Func<IList<Type>> _findStubTypes;
        private List<OwsFacadeStub> _stubs;

        /// <summary>
        /// Uses the facade stubs in the assemblies of <paramref name="directory"/> (null for the application folder)
        /// matching <paramref name="fileNameFilter"/>.
        /// </summary>
        public BootstrapperApiConfiguration(ModuleExecutionContext executionContext, string directory = null, string fileNameFilter = null)
        {
            var folder = directory ?? AppDomain.CurrentDomain.BaseDirectory;
            _findStubTypes = () => OwsFacadeStub.FindStubTypes(folder, fileNameFilter, executionContext);
        }

        public BootstrapperApiConfiguration(ModuleExecutionContext executionContext, IEnumerable<Assembly> assemblies)
        {
            var assemblyList = assemblies.ToList();
            _findStubTypes = () => OwsFacadeStub.FindStubTypes(assemblyList, executionContext);
        }

        public override void ConfigureContainer(IOwsContainer container)
        {
            _stubs = _findStubTypes().Select(t => (OwsFacadeStub)container.Resolve(t)).ToList();
            foreach (var stub in _stubs)
            {
                stub.RegisterComponents(container);
            }
        }

        public override void InitializeModules(IOwsContainer container)
        {
            foreach (var stub in Stubs)
            {
                stub.InitializeFacadeConsumers(container);
            }
        }

        public override async Task InitializeModulesAsync(IOwsContainer container, TaskScheduler taskScheduler)
        {
            foreach (var stub in Stubs)
            {
                await stub.RegisterComponentsAsync(container).ConfigureAwait(false);
            }

            await Task.WhenAll(Stubs.Select(s => s.InitializeFacadeConsumersAsync(container, taskScheduler))).ConfigureAwait(false);
        }

        private IEnumerable<OwsFacadeStub> Stubs => _stubs ?? throw new InvalidOperationException("ConfigureContainer must run first.");
    }
}
