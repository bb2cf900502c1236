using System.Linq;
using Framework.Tests.OnDemand;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Modularity;
using Xunit;

namespace Framework.Tests
{
    public class ModuleManagerTests
    {
        [Fact]
        public void LoadModule_LoadsOnDemandModuleWithItsOnDemandDependency_ShutdownRunsOnceInReverseOrder()
        {
            var container = new OwsContainer();
            var log = new PhaseLog();
            container.RegisterSingletonInstance(log);
            var modules = OwsModuleCatalog.FromAssemblies(new[] { typeof(DemandBaseModule).Assembly })
                .Where(m => m.ModuleName.StartsWith("Demand.")).ToList();
            // Every module is made on-demand, so Run alone starts none and the log stays empty
            // until LoadModule.
            modules.ForEach(m => m.InitializationMode = InitializationMode.OnDemand);
            var service = new ModuleInitializationService();
            var manager = new ModuleManager(new ModuleCatalog(modules), service);

            manager.Run();
            service.Initialize(container);
            Assert.Empty(log.Entries);

            manager.LoadModule("Demand.Extension");
            service.Initialize(container);
            // The repeated load and the second Shutdown must add nothing: each phase appears once,
            // and shutdown runs in reverse start order.
            manager.LoadModule("Demand.Extension");
            service.Initialize(container);
            service.Shutdown();
            service.Shutdown();

            Assert.Equal(new[] { "Base.StartUp", "Extension.StartUp", "Extension.Shutdown", "Base.Shutdown" }, log.Entries);
            Assert.False(service.IsModuleLoaded("Demand.Base"));
        }
    }
}
