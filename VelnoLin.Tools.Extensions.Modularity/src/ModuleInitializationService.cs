using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// Runs module phases: resources, pre-initialization, initialization, post-initialization, start-up, each for all
    /// registered modules before the next. Modules run after the modules they depend on; modules without a dependency
    /// between them run by load order, then by registration order.
    /// </summary>
    public class ModuleInitializationService : IModuleInitializationService
    {
        private readonly object _sync = new object();
        private readonly List<ModuleStage> _registrations = new List<ModuleStage>();
        private readonly List<ModuleStage> _loaded = new List<ModuleStage>();
        private readonly ILogger _logger;

        public ModuleInitializationService()
            : this(null)
        {
        }

        public ModuleInitializationService(ILoggerService loggerService)
        {
            // Without a logger service the logger stays null, which is why every log call below is
            // null-conditional.
            _logger = loggerService?.GetLogger(typeof(ModuleInitializationService));
        }

        public event EventHandler<InitializationReadyEventArgs> ModuleInitializationReady;

        public event EventHandler InitializationReady;

        public event EventHandler<InitializationErrorEventArgs> InitializationError;

        /// <summary>
        /// Merges a module's resource dictionary into the application resources; set by a WPF host. Without it module
        /// resource dictionaries are not merged.
        /// </summary>
        public Action<Uri> ResourceDictionaryLoader { get; set; }

        /// <summary>
        /// Runs a piece of the modules' work (creating a module, merging its resources, one of its phases) and returns
        /// when it is done; set by a WPF host to run it on the UI thread, as the modules create views there. Without
        /// it the work runs on the calling thread.
        /// </summary>
        public Action<Action> ModuleWorkInvoker { get; set; }

        public void RegisterModules(IEnumerable<OwsModuleInfo> modules)
        {
            lock (_sync)
            {
                // A null sequence registers nothing instead of throwing.
                foreach (var module in modules ?? Enumerable.Empty<OwsModuleInfo>())
                {
                    AddRegistration(ModuleStage.ForModule(module));
                }
            }
        }

        public void RegisterForStage(Type ownerType, string moduleName, int loadOrder, bool isLegacy,
            string[] dependsOn = null,
            Action onLoadResources = null,
            Action<IOwsContainer> onModulePreInitialize = null,
            Action<IOwsContainer> onModuleInitialize = null,
            Action<IOwsContainer> onAfterModuleLoad = null,
            Action<IOwsContainer> onAfterCompositionRootStub = null)
        {
            if (string.IsNullOrEmpty(moduleName))
            {
                throw new ArgumentException("A stage needs a name.", nameof(moduleName));
            }

            lock (_sync)
            {
                // A negative load order is clamped, e.g. -5 becomes 0, so the stage sorts with the
                // lowest load orders and then by registration order.
                AddRegistration(ModuleStage.ForActions(ownerType, moduleName, loadOrder < 0 ? 0u : (uint)loadOrder, isLegacy, dependsOn,
                    onLoadResources, onModulePreInitialize, onModuleInitialize, onAfterModuleLoad, onAfterCompositionRootStub));
            }
        }

        public void ClearRegistrations()
        {
            lock (_sync)
            {
                // Loaded modules are not touched: they stay in _loaded, still count for
                // IsModuleLoaded and still block a different module type from registering under
                // their name.
                _registrations.Clear();
            }
        }

        public bool IsModuleLoaded(string moduleName)
        {
            lock (_sync)
            {
                return _loaded.Any(m => string.Equals(m.Name, moduleName, StringComparison.Ordinal));
            }
        }

        public void Initialize(IOwsContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            List<ModuleStage> stages;
            HashSet<string> loadedNames;
            // The snapshot is taken under the lock and the modules then run outside it, so
            // registrations made during this run wait for the next Initialize. Module code on
            // another thread (see ModuleWorkInvoker) does not wait on _sync for the whole run.
            lock (_sync)
            {
                // Only stages not yet loaded run, so calling again after registering more modules
                // runs just the new ones. loadedNames lets those depend on modules loaded earlier.
                stages = _registrations.Where(r => !_loaded.Contains(r)).ToList();
                loadedNames = new HashSet<string>(_loaded.Select(l => l.Name), StringComparer.Ordinal);
            }

            ModuleStage current = null;
            try
            {
                // Order runs inside the try, so a missing dependency or a cycle reaches
                // InitializationError with the module name it reports.
                var ordered = Order(stages, loadedNames);

                foreach (var stage in ordered)
                {
                    current = stage;
                    // Every module is created before any resources are merged or any phase runs,
                    // so a module's phase methods can rely on all modules of the run existing.
                    RunModuleWork(() => stage.CreateModule(container));
                    _logger?.Debug($"Module {stage.Name} created.");
                }

                foreach (var stage in ordered)
                {
                    current = stage;
                    RunModuleWork(() => stage.LoadResources(ResourceDictionaryLoader));
                }

                RunPhase(ordered, s => s.PreInitialize(container), "pre-initialization", ref current);
                RunPhase(ordered, s => s.Initialize(container), "initialization", ref current);
                RunPhase(ordered, s => s.PostInitialize(container), "post-initialization", ref current);
                RunPhase(ordered, s => s.StartUp(container), "start-up", ref current);
                // No stage is running past this point, so a failure in a ModuleInitializationReady
                // handler is reported without a module name.
                current = null;

                lock (_sync)
                {
                    // Stages become loaded only after all phases succeed. If any phase fails, none
                    // of this run is marked loaded, and a later Initialize runs all of them again.
                    _loaded.AddRange(ordered);
                }

                foreach (var stage in ordered)
                {
                    ModuleInitializationReady?.Invoke(this, new InitializationReadyEventArgs(stage.Name));
                }
            }
            catch (Exception exception)
            {
                // A dependency error names its module; any other failure names the stage whose
                // work was running, or none before the first stage started.
                var moduleName = (exception as ModuleDependencyException)?.ModuleName ?? current?.Name;
                _logger?.Error($"Module initialization failed{(moduleName == null ? string.Empty : " in module " + moduleName)}.", exception);
                var handler = InitializationError;
                if (handler == null)
                {
                    // With no subscriber the exception propagates. With one, it is reported there
                    // and InitializationReady is not raised.
                    throw;
                }

                handler(this, new InitializationErrorEventArgs(moduleName, exception));
                return;
            }

            InitializationReady?.Invoke(this, EventArgs.Empty);
        }

        public void Shutdown()
        {
            List<ModuleStage> loaded;
            lock (_sync)
            {
                // Taken out of the loaded list, so a second Shutdown does not shut the modules down again.
                loaded = _loaded.ToList();
                _loaded.Clear();
            }

            // Stages shut down in reverse order of loading, so a module shuts down before the
            // modules it depends on.
            for (var i = loaded.Count - 1; i >= 0; i--)
            {
                try
                {
                    loaded[i].Shutdown();
                }
                catch (Exception exception)
                {
                    // One module failing to shut down must not keep the others from it.
                    _logger?.Error($"Shutdown of module {loaded[i].Name} failed.", exception);
                }
            }
        }

        /// <summary>
        /// current is passed by ref so the catch in Initialize can name the stage whose phase
        /// threw.
        /// </summary>
        private void RunPhase(IEnumerable<ModuleStage> stages, Action<ModuleStage> phase, string phaseName, ref ModuleStage current)
        {
            foreach (var stage in stages)
            {
                current = stage;
                _logger?.Debug($"Module {stage.Name}: {phaseName}.");
                RunModuleWork(() => phase(stage));
            }
        }

        private void RunModuleWork(Action work)
        {
            var invoker = ModuleWorkInvoker;
            if (invoker == null)
            {
                work();
            }
            else
            {
                invoker(work);
            }
        }

        private void AddRegistration(ModuleStage stage)
        {
            // Names are compared ordinally against both pending and loaded stages. A stage
            // registered through actions has no ModuleType, so a second one with the same name
            // always throws.
            var existing = _registrations.Concat(_loaded).FirstOrDefault(r => string.Equals(r.Name, stage.Name, StringComparison.Ordinal));
            if (existing != null)
            {
                // The same module class registered again (e.g. loaded on demand twice) is kept once.
                if (stage.ModuleType != null && existing.ModuleType == stage.ModuleType)
                {
                    return;
                }

                throw new InvalidOperationException($"A module named '{stage.Name}' is already registered.");
            }

            _registrations.Add(stage);
        }

        /// <summary>
        /// Orders the stages so every stage comes after the ones it depends on; among the stages that are ready, the
        /// lowest load order (then the earliest registered) comes first. Throws if a dependency is neither registered
        /// nor loaded, or if the dependencies form a cycle; a legacy stage (an API facade's) only follows the stages it
        /// names that are there, as one API version may be absent from the installation.
        /// </summary>
        internal static List<ModuleStage> Order(IList<ModuleStage> stages, ISet<string> loadedNames)
        {
            // Names are unique here, because AddRegistration refuses a second stage with the same
            // name.
            var byName = stages.ToDictionary(s => s.Name, StringComparer.Ordinal);
            foreach (var stage in stages)
            {
                foreach (var dependency in stage.DependsOn)
                {
                    // A legacy stage skips this check. A name that is neither registered nor
                    // loaded is simply ignored for it, both here and in the readiness test below.
                    if (!stage.IsLegacy && !byName.ContainsKey(dependency) && !loadedNames.Contains(dependency))
                    {
                        throw new ModuleDependencyException(stage.Name,
                            $"Module '{stage.Name}' depends on module '{dependency}', which is neither registered nor loaded.");
                    }
                }
            }

            var ordered = new List<ModuleStage>();
            var done = new HashSet<string>(StringComparer.Ordinal);
            var pending = stages.Select((s, i) => new { Stage = s, Index = i }).ToList();
            while (pending.Count > 0)
            {
                // A dependency outside this run (already loaded, or absent for a legacy stage)
                // counts as met. Example: A (order 2), B (order 1, depends on A), C (order 1) run
                // as C, A, B.
                var next = pending
                    .Where(p => p.Stage.DependsOn.All(d => done.Contains(d) || !byName.ContainsKey(d)))
                    .OrderBy(p => p.Stage.LoadOrder)
                    .ThenBy(p => p.Index)
                    .FirstOrDefault();
                // If nothing is ready while stages remain, the rest wait on one another. The
                // message lists every remaining stage, including those that only wait behind the
                // cycle.
                if (next == null)
                {
                    var names = string.Join(", ", pending.Select(p => p.Stage.Name));
                    throw new ModuleDependencyException(pending[0].Stage.Name, $"The dependencies of the modules {names} form a cycle.");
                }

                ordered.Add(next.Stage);
                done.Add(next.Stage.Name);
                pending.Remove(next);
            }

            return ordered;
        }
    }

    /// <summary>
    /// A module's dependencies cannot be met.
    /// </summary>
    public class ModuleDependencyException : Exception
    {
        public ModuleDependencyException(string moduleName, string message)
            : base(message)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; }
    }

    /// <summary>
    /// A registered module class or stage with its phase actions.
    /// </summary>
    internal sealed class ModuleStage
    {
        private OwsModuleInfo _moduleInfo;
        private Action _onLoadResources;
        private Action<IOwsContainer> _onPreInitialize;
        private Action<IOwsContainer> _onInitialize;
        private Action<IOwsContainer> _onPostInitialize;
        private Action<IOwsContainer> _onStartUp;

        public string Name { get; private set; }

        public uint LoadOrder { get; private set; }

        public IList<string> DependsOn { get; private set; }

        public bool IsLegacy { get; private set; }

        public OwsModuleBase Module { get; private set; }

        public Type ModuleType => _moduleInfo?.ModuleType;

        public static ModuleStage ForModule(OwsModuleInfo moduleInfo)
        {
            return new ModuleStage
            {
                _moduleInfo = moduleInfo ?? throw new ArgumentNullException(nameof(moduleInfo)),
                Name = moduleInfo.ModuleName,
                LoadOrder = moduleInfo.LoadOrder,
                DependsOn = moduleInfo.DependsOn
            };
        }

        public static ModuleStage ForActions(Type ownerType, string name, uint loadOrder, bool isLegacy, string[] dependsOn, Action onLoadResources,
            Action<IOwsContainer> onPreInitialize, Action<IOwsContainer> onInitialize, Action<IOwsContainer> onPostInitialize, Action<IOwsContainer> onStartUp)
        {
            return new ModuleStage
            {
                Name = name,
                LoadOrder = loadOrder,
                IsLegacy = isLegacy,
                DependsOn = (dependsOn ?? new string[0]).Where(d => !string.IsNullOrEmpty(d)).ToList(),
                _onLoadResources = onLoadResources,
                _onPreInitialize = onPreInitialize,
                _onInitialize = onInitialize,
                _onPostInitialize = onPostInitialize,
                _onStartUp = onStartUp
            };
        }

        public void CreateModule(IOwsContainer container)
        {
            if (_moduleInfo != null && Module == null)
            {
                // The module is resolved only once. If it does not derive from OwsModuleBase, the
                // cast throws and the failure is reported for this stage.
                Module = (OwsModuleBase)container.Resolve(_moduleInfo.ModuleType);
            }
        }

        public void LoadResources(Action<Uri> resourceDictionaryLoader)
        {
            // A stage's resource action runs before its module's dictionary is merged.
            _onLoadResources?.Invoke();
            var uri = Module?.ModuleResourceDictionaryUri;
            if (uri != null)
            {
                resourceDictionaryLoader?.Invoke(uri);
            }
        }

        public void PreInitialize(IOwsContainer container)
        {
            // In every phase the module's own method runs before the stage's action for that
            // phase.
            Module?.OnPreInitialization(container);
            _onPreInitialize?.Invoke(container);
        }

        public void Initialize(IOwsContainer container)
        {
            Module?.OnInitialization(container);
            _onInitialize?.Invoke(container);
        }

        public void PostInitialize(IOwsContainer container)
        {
            Module?.OnPostInitialization(container);
            _onPostInitialize?.Invoke(container);
        }

        public void StartUp(IOwsContainer container)
        {
            Module?.OnStartUp(container);
            _onStartUp?.Invoke(container);
        }

        public void Shutdown()
        {
            Module?.OnShutdown();
        }
    }
}
