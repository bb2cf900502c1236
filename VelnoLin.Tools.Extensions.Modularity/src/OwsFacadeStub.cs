using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// The process the application runs as and the module filter it was started with; registered in the container by
    /// the bootstrapper.
    /// </summary>
    public interface IExecutionContext
    {
        ModuleExecutionContext ExecutionContext { get; }

        ModuleFilter ModuleFilter { get; }
    }

    public class OwsExecutionContext : IExecutionContext
    {
        public OwsExecutionContext(ModuleExecutionContext executionContext, ModuleFilter moduleFilter)
        {
            ExecutionContext = executionContext;
            ModuleFilter = moduleFilter ?? new ModuleFilter();
        }

        public ModuleExecutionContext ExecutionContext { get; }

        public ModuleFilter ModuleFilter { get; }
    }

    /// <summary>
    /// The execution contexts an <see cref="OwsFacadeStub"/> is loaded in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class OwsFacadeContextAttribute : Attribute
    {
        public OwsFacadeContextAttribute(params ModuleExecutionContext[] contexts)
        {
            Contexts = (contexts ?? new ModuleExecutionContext[0]).ToList();
        }

        public IList<ModuleExecutionContext> Contexts { get; }
    }

    /// <summary>
    /// Entry point of an API facade: registers the facade's components, then initializes the facade's consumers
    /// (add-ons). Built by the container, so it may take services in its constructor.
    /// </summary>
    public abstract class OwsFacadeStub
    {
        public abstract void RegisterComponents(IOwsContainer container);

        public virtual Task RegisterComponentsAsync(IOwsContainer container)
        {
            return Task.CompletedTask;
        }

        public abstract void InitializeFacadeConsumers(IOwsContainer container);

        public virtual Task InitializeFacadeConsumersAsync(IOwsContainer container, TaskScheduler taskScheduler)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The facade stub classes in <paramref name="assemblies"/> marked for <paramref name="executionContext"/>.
        /// </summary>
        public static IList<Type> FindStubTypes(IEnumerable<Assembly> assemblies, ModuleExecutionContext executionContext)
        {
            // The attribute is looked at first: it is read from metadata, while the base type test loads the type,
            // which for types built on UI classes needs their assemblies (not there under Mono).
            return assemblies.Distinct()
                .SelectMany(OwsModuleCatalog.GetLoadableTypes)
                .Where(t => t.IsClass && !t.IsAbstract && t.GetCustomAttribute<OwsFacadeContextAttribute>(false)?.Contexts.Contains(executionContext) == true)
                .Where(t => typeof(OwsFacadeStub).IsAssignableFrom(t))
                .ToList();
        }

        /// <summary>
        /// The facade stub classes for <paramref name="executionContext"/> in the assemblies of <paramref name="directory"/>
        /// matching <paramref name="fileNameFilter"/>.
        /// </summary>
        public static IList<Type> FindStubTypes(string directory, string fileNameFilter, ModuleExecutionContext executionContext)
        {
            return FindStubTypes(OwsModuleCatalog.LoadAssemblies(directory, fileNameFilter), executionContext);
        }
    }
}
