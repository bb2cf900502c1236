using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;

namespace Framework.Tests
{
    /// <summary>
    /// Records the phases the test modules run, in order.
    /// </summary>
    public class PhaseLog
    {
        /// <summary>
        /// All modules of a run share one log, so the entries show the order across modules as well
        /// as phases.
        /// </summary>
        public List<string> Entries { get; } = new List<string>();
    }

    public interface IGreeter
    {
        string Greet();
    }

    public class Greeter : IGreeter
    {
        public string Greet() => "hello";
    }

    public class GreeterUser
    {
        public GreeterUser(IGreeter greeter)
        {
            Greeter = greeter;
        }

        public IGreeter Greeter { get; }
    }

    /// <summary>
    /// Each phase appends "&lt;name&gt;.&lt;phase&gt;" to the shared log, e.g. "Core.Pre" or
    /// "Consumer.Post".
    /// </summary>
    public abstract class LoggingModule : OwsModuleBase
    {
        private readonly PhaseLog _log;
        private readonly string _name;

        protected LoggingModule(PhaseLog log, string name)
        {
            _log = log;
            _name = name;
        }

        public override void OnPreInitialization(IOwsContainer container) => _log.Entries.Add(_name + ".Pre");

        public override void OnInitialization(IOwsContainer container) => _log.Entries.Add(_name + ".Init");

        public override void OnPostInitialization(IOwsContainer container) => _log.Entries.Add(_name + ".Post");

        public override void OnStartUp(IOwsContainer container) => _log.Entries.Add(_name + ".StartUp");
    }

    // Registered first by load order but depends on Core, so it must run after Core in every phase.
    [OwsModule(ModuleName = "Test.Consumer", DependsOn = new[] { "Test.Core" }, LoadOrder = 1, IsLegacy = false)]
    public class ConsumerModule : LoggingModule
    {
        public ConsumerModule(PhaseLog log) : base(log, "Consumer")
        {
        }

        // Resolving GreeterUser needs the IGreeter that Core registers in its pre-initialization.
        // This works only because Core runs before Consumer despite Consumer's lower LoadOrder.
        public override void OnPostInitialization(IOwsContainer container)
        {
            // The phase is logged before resolving, so the entry appears even if the resolve
            // throws.
            base.OnPostInitialization(container);
            container.RegisterSingletonInstance(container.Resolve<GreeterUser>());
        }
    }

    [OwsModule(ModuleName = "Test.Core", LoadOrder = 5)]
    public class CoreModule : LoggingModule
    {
        public CoreModule(PhaseLog log) : base(log, "Core")
        {
        }

        public override void OnPreInitialization(IOwsContainer container)
        {
            base.OnPreInitialization(container);
            // The registration happens in pre-initialization, so IGreeter exists before Consumer's
            // post-initialization resolves GreeterUser.
            container.RegisterSingletonInstance<IGreeter, Greeter>();
        }
    }

    /// <summary>
    /// This module is limited to the "Client" role, so whether its entries appear depends on the
    /// role of the run.
    /// </summary>
    [OwsModule(ModuleName = "Test.Optional", LoadOrder = 0, IncludeInRoles = "Client")]
    public class OptionalModule : LoggingModule
    {
        public OptionalModule(PhaseLog log) : base(log, "Optional")
        {
        }
    }
}

namespace Framework.Tests.OnDemand
{
    using VelnoLin.Tools.Extensions.Container.Contracts;
    using VelnoLin.Tools.Extensions.Modularity;

    /// <summary>
    /// Only start-up and shutdown are logged, so the log shows just those two steps of this module.
    /// </summary>
    [OwsModule(ModuleName = "Demand.Base")]
    public class DemandBaseModule : OwsModuleBase
    {
        private readonly PhaseLog _log;

        public DemandBaseModule(PhaseLog log)
        {
            _log = log;
        }

        public override void OnStartUp(IOwsContainer container) => _log.Entries.Add("Base.StartUp");

        public override void OnShutdown() => _log.Entries.Add("Base.Shutdown");
    }

    /// <summary>
    /// Depends on Demand.Base, so its start-up entry is expected after Base's. The shutdown entries
    /// record the shutdown order too.
    /// </summary>
    [OwsModule(ModuleName = "Demand.Extension", DependsOn = new[] { "Demand.Base" }, LoadOrder = 101)]
    public class DemandExtensionModule : OwsModuleBase
    {
        private readonly PhaseLog _log;

        public DemandExtensionModule(PhaseLog log)
        {
            _log = log;
        }

        public override void OnStartUp(IOwsContainer container) => _log.Entries.Add("Extension.StartUp");

        public override void OnShutdown() => _log.Entries.Add("Extension.Shutdown");
    }
}
