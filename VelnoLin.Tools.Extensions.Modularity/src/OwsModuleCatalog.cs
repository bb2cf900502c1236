using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// Finds the modules (non-abstract <see cref="OwsModuleBase"/> classes marked with <see cref="OwsModuleAttribute"/>)
    /// in assemblies or in the assemblies of a folder.
    /// </summary>
    public static class OwsModuleCatalog
    {
        /// <summary>
        /// The modules in the assemblies of <paramref name="directory"/> whose file names match
        /// <paramref name="fileNameFilter"/> (a search pattern such as "*Module*.dll"; null or empty for all .dll files).
        /// Files that are no .NET assembly are skipped.
        /// </summary>
        public static IList<OwsModuleInfo> FromDirectory(string directory, string fileNameFilter = null)
        {
            if (directory == null)
            {
                throw new ArgumentNullException(nameof(directory));
            }

            if (!Directory.Exists(directory))
            {
                throw new DirectoryNotFoundException($"Module folder '{directory}' does not exist.");
            }

            return FromAssemblies(LoadAssemblies(directory, fileNameFilter));
        }

        /// <summary>
        /// Loads the assemblies in <paramref name="directory"/> whose file names match <paramref name="fileNameFilter"/>
        /// (null or empty for all .dll files); files that are no .NET assembly are skipped.
        /// </summary>
        public static IList<Assembly> LoadAssemblies(string directory, string fileNameFilter)
        {
            if (!Directory.Exists(directory))
            {
                throw new DirectoryNotFoundException($"Module folder '{directory}' does not exist.");
            }

            var pattern = string.IsNullOrWhiteSpace(fileNameFilter) ? "*.dll" : fileNameFilter;
            var assemblies = new List<Assembly>();
            // An assembly of the same identity that the process has loaded already is that one (Mono would load a second
            // copy from another folder, whose types are not the loaded ones).
            var loaded = AppDomain.CurrentDomain.GetAssemblies().GroupBy(assembly => assembly.FullName).ToDictionary(group => group.Key, group => group.First());
            foreach (var file in Directory.GetFiles(directory, pattern).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                try
                {
                    assemblies.Add(loaded.TryGetValue(AssemblyName.GetAssemblyName(file).FullName, out var assembly) ? assembly : Assembly.LoadFrom(file));
                }
                catch (BadImageFormatException)
                {
                    // Not a managed assembly (native dll): holds no module.
                }
            }

            return assemblies;
        }

        public static IList<OwsModuleInfo> FromAssemblies(IEnumerable<Assembly> assemblies)
        {
            var modules = new List<OwsModuleInfo>();
            foreach (var assembly in assemblies.Distinct())
            {
                foreach (var type in GetLoadableTypes(assembly))
                {
                    // The attribute is looked at first: it is read from metadata, while the base type test loads the
                    // type, which for types of other UI classes needs their assemblies; the base type is walked rather than
                    // the type's fields and interfaces loaded.
                    if (type.IsClass && !type.IsAbstract && IsMarkedAsModule(type) && type.IsSubclassOf(typeof(OwsModuleBase)))
                    {
                        var attribute = type.GetCustomAttribute<OwsModuleAttribute>(false);
                        if (attribute != null)
                        {
                            modules.Add(new OwsModuleInfo(type, attribute));
                        }
                    }
                }
            }

            return modules;
        }

        /// <summary>
        /// Leaves out the modules <paramref name="moduleFilter"/> does not allow and those not loaded in <paramref name="role"/>.
        /// </summary>
        public static IList<OwsModuleInfo> Filter(IEnumerable<OwsModuleInfo> modules, ModuleFilter moduleFilter, string role = null)
        {
            return modules.Where(m => (moduleFilter == null || moduleFilter.IsModuleAllowed(m)) && m.IsInRole(role)).ToList();
        }

        /// <summary>
        /// A type whose other attributes come from an assembly that cannot be loaded here (UI attributes of
        /// controls where WPF is missing) is no module class.
        /// </summary>
        private static bool IsMarkedAsModule(Type type)
        {
            try
            {
                return type.IsDefined(typeof(OwsModuleAttribute), false);
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }

        internal static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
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
