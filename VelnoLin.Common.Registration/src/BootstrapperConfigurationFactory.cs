using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;

namespace VelnoLin.Common.Registration
{
    /// <summary>
    /// Hands out the bootstrapper configurations that the platform's assemblies provide as mappings
    /// (<see cref="BootstrapperMappingAttribute"/>), chosen by the application's requirements (role, layer).
    /// </summary>
    public class BootstrapperConfigurationFactory
    {
        private readonly Func<IEnumerable<Assembly>> _assemblies;

        /// <summary>
        /// Uses the mappings of the assemblies in the application folder: its libraries (*.dll) and the program's own
        /// assembly (the entry assembly, e.g. the .exe).
        /// </summary>
        public BootstrapperConfigurationFactory()
        {
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            _assemblies = () =>
            {
                var assemblies = OwsModuleCatalog.LoadAssemblies(directory, null).ToList();
                var entryAssembly = Assembly.GetEntryAssembly();
                if (entryAssembly != null)
                {
                    assemblies.Add(entryAssembly);
                }

                return assemblies;
            };
        }

        /// <summary>
        /// Uses the mappings of the assemblies (*.dll) in <paramref name="directory"/>.
        /// </summary>
        public BootstrapperConfigurationFactory(string directory)
        {
            if (directory == null)
            {
                throw new ArgumentNullException(nameof(directory));
            }

            _assemblies = () => OwsModuleCatalog.LoadAssemblies(directory, null);
        }

        /// <summary>
        /// Uses the mappings of <paramref name="assemblies"/>.
        /// </summary>
        public BootstrapperConfigurationFactory(IEnumerable<Assembly> assemblies)
        {
            var list = (assemblies ?? throw new ArgumentNullException(nameof(assemblies))).ToList();
            _assemblies = () => list;
        }

        /// <summary>
        /// A new instance of every mapping that meets all <paramref name="requirements"/>, by
        /// <see cref="BootstrapperMappingAttribute.Order"/>, then layer (lower layers first), then type name.
        /// </summary>
        public IEnumerable<IOwsBootstrapperConfiguration> GetMappings(params IMappingRequirement[] requirements)
        {
            var required = (requirements ?? new IMappingRequirement[0]).Where(r => r != null).ToList();
            var mappings = new List<KeyValuePair<Type, BootstrapperMappingAttribute>>();
            foreach (var assembly in _assemblies().Distinct())
            {
                foreach (var type in GetLoadableTypes(assembly))
                {
                    var mapping = GetMapping(type);
                    if (mapping != null && required.All(r => r.IsMetBy(mapping)))
                    {
                        mappings.Add(new KeyValuePair<Type, BootstrapperMappingAttribute>(type, mapping));
                    }
                }
            }

            return mappings
                .OrderBy(m => m.Value.Order)
                .ThenBy(m => m.Value.Layer)
                .ThenBy(m => m.Key.FullName, StringComparer.Ordinal)
                .Select(m => (IOwsBootstrapperConfiguration)Activator.CreateInstance(m.Key))
                .ToList();
        }

        /// <summary>
        /// The mapping attribute of a bootstrapper configuration class; null for any other type, and for a type that
        /// cannot be loaded here (e.g. one whose members need an assembly the process does not have).
        /// </summary>
        private static BootstrapperMappingAttribute GetMapping(Type type)
        {
            try
            {
                if (!type.IsClass || type.IsAbstract)
                {
                    return null;
                }

                // The attribute is looked at first, so only the types marked as mappings are loaded any further.
                var mapping = type.GetCustomAttribute<BootstrapperMappingAttribute>(false);
                return mapping != null && typeof(IOwsBootstrapperConfiguration).IsAssignableFrom(type) ? mapping : null;
            }
            catch (TypeLoadException)
            {
                return null;
            }
            catch (System.IO.FileNotFoundException)
            {
                return null;
            }
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(t => t != null);
            }
        }
    }
}
