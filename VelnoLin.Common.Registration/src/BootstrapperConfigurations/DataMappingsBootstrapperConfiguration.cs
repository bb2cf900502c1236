using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    /// <summary>
    /// Runs, stage by stage, the data layer mappings (<see cref="BootstrapperMappingAttribute"/>) that the
    /// platform's assemblies provide for one role, so a program that brings its own business registrations gets the
    /// service clients of that role. The mappings are looked up once, on the first stage, in the application folder.
    /// </summary>
    public abstract class DataMappingsBootstrapperConfiguration : IOwsBootstrapperConfiguration
    {
        private readonly Lazy<IReadOnlyList<IOwsBootstrapperConfiguration>> _mappings;

        protected DataMappingsBootstrapperConfiguration(RestRole role)
            : this(role, new BootstrapperConfigurationFactory())
        {
        }

        protected DataMappingsBootstrapperConfiguration(RestRole role, BootstrapperConfigurationFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            Role = role;
            _mappings = new Lazy<IReadOnlyList<IOwsBootstrapperConfiguration>>(
                () => factory.GetMappings(new ClientRoleRequirement(role), new DataLayerRequirement()).ToList());
        }

        public RestRole Role { get; }

        public void ConfigureContainer(IOwsContainer container)
        {
            foreach (var mapping in _mappings.Value)
            {
                mapping.ConfigureContainer(container);
            }
        }

        public void ConfigureRegionAdapterMappings(IOwsContainer container, IOwsRegionAdapterMappings mappings)
        {
            foreach (var mapping in _mappings.Value)
            {
                mapping.ConfigureRegionAdapterMappings(container, mappings);
            }
        }

        public void InitializeComponents(IOwsContainer container)
        {
            foreach (var mapping in _mappings.Value)
            {
                mapping.InitializeComponents(container);
            }
        }

        public void InitializeModules(IOwsContainer container)
        {
            foreach (var mapping in _mappings.Value)
            {
                mapping.InitializeModules(container);
            }
        }

        /// <summary>Runs the mappings' asynchronous module initialization one after the other, in mapping order.</summary>
        public async Task InitializeModulesAsync(IOwsContainer container, TaskScheduler taskScheduler)
        {
            foreach (var mapping in _mappings.Value)
            {
                await mapping.InitializeModulesAsync(container, taskScheduler).ConfigureAwait(false);
            }
        }
    }
}
