using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Xunit;

namespace Framework.Tests
{
    public class ModuleLoadingTests
    {
        /// <summary>
        /// The test modules write their phase names into this shared PhaseLog singleton.
        /// </summary>
        private static (IOwsContainer, PhaseLog) CreateContainer()
        {
            var container = new OwsContainer();
            var log = new PhaseLog();
            container.RegisterSingletonInstance(log);
            return (container, log);
        }

        [Fact]
        public void LoadModules_RunsEachPhaseForAllModulesInDependencyOrder_AndResolvesWhatModulesRegistered()
        {
            var (container, log) = CreateContainer();
            var service = new ModuleInitializationService();
            var ready = new List<string>();
            service.ModuleInitializationReady += (s, e) => ready.Add(e.ModuleName);

            // The Demand modules are blacklisted, so only Optional, Core and Consumer run.
            new OwsModuleLoader(service).LoadModules(container, new[] { typeof(CoreModule).Assembly }, new ModuleFilter(ModuleFilterMode.Blacklist, new[] { "Demand.Base", "Demand.Extension" }), "Client");

            // Each phase runs for every module before the next phase starts. Within a phase,
            // modules run in dependency order.
            Assert.Equal(new[]
            {
                "Optional.Pre", "Core.Pre", "Consumer.Pre",
                "Optional.Init", "Core.Init", "Consumer.Init",
                "Optional.Post", "Core.Post", "Consumer.Post",
                "Optional.StartUp", "Core.StartUp", "Consumer.StartUp"
            }, log.Entries);
            Assert.Equal("hello", container.Resolve<GreeterUser>().Greeter.Greet());
            Assert.Same(container.Resolve<IGreeter>(), container.Resolve<GreeterUser>().Greeter);
            Assert.True(service.IsModuleLoaded("Test.Consumer"));
            // Modules are reported ready in the same order they ran.
            Assert.Equal(new[] { "Test.Optional", "Test.Core", "Test.Consumer" }, ready);
        }

        [Theory]
        [InlineData(ModuleFilterMode.Blacklist, "Test.Optional")]
        [InlineData(ModuleFilterMode.Whitelist, "Test.Core;Test.Consumer")]
        public void LoadModules_LeavesOutFilteredModule(ModuleFilterMode mode, string names)
        {
            var (container, log) = CreateContainer();
            var service = new ModuleInitializationService();

            var loaded = new OwsModuleLoader(service).LoadModules(container, new[] { typeof(CoreModule).Assembly },
                new ModuleFilter(mode, names.Split(';')));

            Assert.DoesNotContain(loaded, m => m.ModuleName == "Test.Optional");
            Assert.DoesNotContain(log.Entries, e => e.StartsWith("Optional."));
            Assert.False(service.IsModuleLoaded("Test.Optional"));
            Assert.Contains("Consumer.StartUp", log.Entries);
        }

        [Fact]
        public void LoadModules_LeavesOutModuleOfOtherRole_AndExcludedModule()
        {
            var (container, log) = CreateContainer();
            var filter = new ModuleFilter();
            // Exclusion adds to a default filter that otherwise lets every module through.
            filter.ExcludeModules(new[] { "Test.Consumer", "Demand.Base", "Demand.Extension" });

            // The "Server" role leaves out modules of other roles as well, so only Test.Core is
            // left.
            var loaded = new OwsModuleLoader(new ModuleInitializationService()).LoadModules(container, new[] { typeof(CoreModule).Assembly }, filter, "Server");

            Assert.Equal(new[] { "Test.Core" }, loaded.Select(m => m.ModuleName));
        }

        [Fact]
        public void Initialize_ReportsMissingDependency_AndRunsNoModule()
        {
            var (container, log) = CreateContainer();
            var service = new ModuleInitializationService();
            InitializationErrorEventArgs error = null;
            var readyRaised = false;
            service.InitializationError += (s, e) => error = e;
            service.InitializationReady += (s, e) => readyRaised = true;

            new OwsModuleLoader(service).LoadModules(container, new[] { typeof(CoreModule).Assembly },
                new ModuleFilter(ModuleFilterMode.Blacklist, new[] { "Test.Core" }));

            Assert.NotNull(error);
            Assert.Equal("Test.Consumer", error.ModuleName);
            Assert.IsType<ModuleDependencyException>(error.Error);
            Assert.Empty(log.Entries);
            Assert.False(readyRaised);
        }

        [Fact]
        public void Initialize_WithoutErrorHandler_RethrowsPhaseFailure()
        {
            var (container, _) = CreateContainer();
            var service = new ModuleInitializationService();
            // No InitializationError handler is attached, so the phase failure comes out of
            // Initialize.
            service.RegisterForStage(GetType(), "Failing", 0, true, onModuleInitialize: c => throw new InvalidOperationException("boom"));

            var exception = Assert.Throws<InvalidOperationException>(() => service.Initialize(container));

            Assert.Equal("boom", exception.Message);
            // A module that failed is not marked as loaded.
            Assert.False(service.IsModuleLoaded("Failing"));
        }

        [Fact]
        public void RegisterForStage_RunsAfterItsDependency_AndClearRegistrationsLimitsNextRun()
        {
            var (container, log) = CreateContainer();
            var service = new ModuleInitializationService();
            // Api is registered first and with int.MaxValue, yet Base.Init still runs before it
            // because of the dependency.
            service.RegisterForStage(GetType(), "Api", int.MaxValue, true, new[] { "Base" },
                onModuleInitialize: c => log.Entries.Add("Api.Init"), onAfterModuleLoad: c => log.Entries.Add("Api.Post"));
            service.RegisterForStage(GetType(), "Base", 0, true, onModuleInitialize: c => log.Entries.Add("Base.Init"));

            service.Initialize(container);
            // Clearing drops Api and Base, so the second run only runs Later. Its dependency on
            // Api is met because Api is already loaded.
            service.ClearRegistrations();
            service.RegisterForStage(GetType(), "Later", 0, true, new[] { "Api" }, onModuleInitialize: c => log.Entries.Add("Later.Init"));
            service.Initialize(container);

            Assert.Equal(new[] { "Base.Init", "Api.Init", "Api.Post", "Later.Init" }, log.Entries);
        }

        [Fact]
        public void Order_DetectsDependencyCycle()
        {
            var (container, _) = CreateContainer();
            var service = new ModuleInitializationService();
            // A and B depend on each other, so no order exists.
            service.RegisterForStage(GetType(), "A", 0, true, new[] { "B" });
            service.RegisterForStage(GetType(), "B", 0, true, new[] { "A" });

            Assert.Throws<ModuleDependencyException>(() => service.Initialize(container));
        }
    }
}
