/*
 * Specializes the platform bootstrapper so that its adapter-creation hook returns a
 * SidexisBootstrapperAdapter, while the constructors and Run pass everything to the base class
 * unchanged.
 */
using System.Collections.Generic;
using VelnoLin;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;

namespace Sidexis3G.Bootstrapper
{
    public class SidexisBootstrapper : OwsBootstrapper
    {
        public SidexisBootstrapper(IEnumerable<IOwsBootstrapperConfiguration> bootstrapperConfigurations, ModuleFilter moduleFilter, ModuleExecutionContext executionContext)
            : base(bootstrapperConfigurations, moduleFilter, executionContext)
        {
            
        }

        /// <summary>
        /// Overload that also forwards a module catalog path and a module name filter to the base
        /// constructor.
        /// </summary>
        public SidexisBootstrapper(IEnumerable<IOwsBootstrapperConfiguration> bootstrapperConfigurations, string moduleCatalogPath, string moduleNameFilter, ModuleFilter moduleFilter, ModuleExecutionContext executionContext)
            : base(bootstrapperConfigurations, moduleCatalogPath, moduleNameFilter, moduleFilter, executionContext)
        {
            
        }
        
        public override void Run()
        {
            base.Run();
        }

        /// <summary>
        /// Builds the adapter from the given logger service, this bootstrapper instance and the
        /// inherited ModuleFilter property.
        /// </summary>
        protected override UnityBootstrapperAdapter CreateBootstrapperAdapter(ILoggerService loggerService)
        {
            return new SidexisBootstrapperAdapter(loggerService, this, ModuleFilter);
        }
    }
}
