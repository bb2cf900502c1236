using System;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    /// <summary>
    /// One part of the application's start-up. The bootstrapper calls every configuration in list order for each step:
    /// <see cref="ConfigureContainer"/>, <see cref="ConfigureRegionAdapterMappings"/>, <see cref="InitializeComponents"/>,
    /// then, after the core modules, <see cref="InitializeModules"/> and <see cref="InitializeModulesAsync"/>.
    /// </summary>
    public interface IOwsBootstrapperConfiguration
    {
        void ConfigureContainer(IOwsContainer container);

        void ConfigureRegionAdapterMappings(IOwsContainer container, IOwsRegionAdapterMappings mappings);

        void InitializeComponents(IOwsContainer container);

        void InitializeModules(IOwsContainer container);

        Task InitializeModulesAsync(IOwsContainer container, TaskScheduler taskScheduler);
    }

    /// <summary>
    /// Tells the region system which region adapter serves which control type.
    /// </summary>
    public interface IOwsRegionAdapterMappings
    {
        /// <summary>
        /// Maps <paramref name="controlType"/> (and controls derived from it, unless mapped themselves) to <paramref name="regionAdapter"/>.
        /// </summary>
        void RegisterMapping(Type controlType, object regionAdapter);

        /// <summary>
        /// The adapter for <paramref name="controlType"/> or its nearest mapped base type; null if none.
        /// </summary>
        object GetMapping(Type controlType);
    }
}
