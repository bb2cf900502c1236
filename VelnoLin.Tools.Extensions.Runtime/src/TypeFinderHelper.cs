using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace VelnoLin.Tools.Extensions.Runtime
{
    /// <summary>
    /// How a found type's base type or interface is recognized as the one searched for.
    /// </summary>
    public enum AssemblyMatchMode
    {
        /// <summary>Same type name in an assembly of the same simple name, whatever its version.</summary>
        AssemblyNameOnly,

        /// <summary>Same type name in an assembly of the same full name (name, version, culture, key).</summary>
        CompleteFileName
    }

    /// <summary>
    /// An assembly file in which <see cref="TypeFinderHelper"/> found types.
    /// </summary>
    public sealed class LoadedAssemblyDefinition
    {
        public LoadedAssemblyDefinition(string fileName, string fullName)
        {
            FileName = fileName;
            FullName = fullName;
        }

        /// <summary>The full path of the assembly file.</summary>
        public string FileName { get; }

        public string FullName { get; }
    }

    /// <summary>
    /// A type found by inspection only; <see cref="LoadReflectedType"/> loads its assembly for execution.
    /// </summary>
    public sealed class LoadedTypeDefinition
    {
        public LoadedTypeDefinition(LoadedAssemblyDefinition assembly, string typeFullName)
        {
            Assembly = assembly ?? throw new ArgumentNullException(nameof(assembly));
            TypeFullName = typeFullName ?? throw new ArgumentNullException(nameof(typeFullName));
        }

        public LoadedAssemblyDefinition Assembly { get; }

        public string TypeFullName { get; }

        /// <summary>
        /// Loads the assembly from its file and returns the type; throws when it cannot be loaded.
        /// </summary>
        public Type LoadReflectedType()
        {
            return System.Reflection.Assembly.LoadFrom(Assembly.FileName).GetType(TypeFullName, true);
        }

        public override string ToString()
        {
            return TypeFullName + " (" + Assembly.FileName + ")";
        }
    }

    /// <summary>
    /// Finds the concrete classes deriving from or implementing a type in the assembly files of a folder without
    /// loading those assemblies for execution (they are inspected reflection-only), so that callers can decide per
    /// file which ones to load.
    /// </summary>
    public static class TypeFinderHelper
    {
        /// <summary>
        /// The concrete classes assignable to <paramref name="baseType"/> in the files of <paramref name="directory"/>
        /// (and its subfolders when <paramref name="includeSubdirectories"/>) matching <paramref name="searchPattern"/>.
        /// A missing folder yields nothing; files that are no loadable .NET assembly are skipped.
        /// </summary>
        public static IList<LoadedTypeDefinition> FindReflectedTypes(DirectoryInfo directory,
                                                                     bool includeSubdirectories,
                                                                     string searchPattern,
                                                                     Type baseType,
                                                                     AssemblyMatchMode assemblyMatchMode = AssemblyMatchMode.AssemblyNameOnly)
        {
            if (directory == null) throw new ArgumentNullException(nameof(directory));
            if (baseType == null) throw new ArgumentNullException(nameof(baseType));

            var result = new List<LoadedTypeDefinition>();
            if (!directory.Exists)
            {
                return result;
            }

            var files = directory.GetFiles(string.IsNullOrWhiteSpace(searchPattern) ? "*.dll" : searchPattern,
                                           includeSubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                                 .OrderBy(file => file.FullName, StringComparer.OrdinalIgnoreCase);

            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += ResolveReflectionOnly;
            try
            {
                foreach (var file in files)
                {
                    Assembly assembly;
                    try
                    {
                        assembly = Assembly.ReflectionOnlyLoadFrom(file.FullName);
                    }
                    catch (Exception e) when (e is BadImageFormatException || e is FileLoadException || e is IOException)
                    {
                        continue;
                    }

                    var assemblyDefinition = new LoadedAssemblyDefinition(file.FullName, assembly.FullName);
                    foreach (var type in GetInspectableTypes(assembly))
                    {
                        if (type.IsClass && !type.IsAbstract && IsAssignableTo(type, baseType, assemblyMatchMode))
                        {
                            result.Add(new LoadedTypeDefinition(assemblyDefinition, type.FullName));
                        }
                    }
                }
            }
            finally
            {
                AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= ResolveReflectionOnly;
            }

            return result;
        }

        /// <summary>
        /// Whether <paramref name="type"/> (inspected reflection-only) derives from or implements a type of the same
        /// name as <paramref name="baseType"/> from a matching assembly.
        /// </summary>
        internal static bool IsAssignableTo(Type type, Type baseType, AssemblyMatchMode assemblyMatchMode)
        {
            try
            {
                for (var current = type; current != null; current = current.BaseType)
                {
                    if (IsSameType(current, baseType, assemblyMatchMode))
                    {
                        return true;
                    }
                }

                return baseType.IsInterface && type.GetInterfaces().Any(i => IsSameType(i, baseType, assemblyMatchMode));
            }
            catch (Exception e) when (e is FileNotFoundException || e is FileLoadException || e is TypeLoadException)
            {
                // A base type whose assembly cannot be found cannot be the one searched for.
                return false;
            }
        }

        private static bool IsSameType(Type candidate, Type baseType, AssemblyMatchMode assemblyMatchMode)
        {
            if (candidate.FullName != baseType.FullName)
            {
                return false;
            }

            var candidateAssembly = candidate.Assembly.GetName();
            var baseAssembly = baseType.Assembly.GetName();
            return assemblyMatchMode == AssemblyMatchMode.CompleteFileName
                ? string.Equals(candidateAssembly.FullName, baseAssembly.FullName, StringComparison.OrdinalIgnoreCase)
                : string.Equals(candidateAssembly.Name, baseAssembly.Name, StringComparison.OrdinalIgnoreCase);
        }

        private static IEnumerable<Type> GetInspectableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
            catch (Exception e) when (e is FileNotFoundException || e is FileLoadException)
            {
                return Enumerable.Empty<Type>();
            }
        }

        /// <summary>
        /// Dependencies of inspected assemblies: by name first (application folder, GAC), else next to the
        /// requesting assembly.
        /// </summary>
        private static Assembly ResolveReflectionOnly(object sender, ResolveEventArgs args)
        {
            var loaded = AppDomain.CurrentDomain.ReflectionOnlyGetAssemblies()
                                  .FirstOrDefault(a => string.Equals(a.FullName, args.Name, StringComparison.OrdinalIgnoreCase));
            if (loaded != null)
            {
                return loaded;
            }

            try
            {
                return Assembly.ReflectionOnlyLoad(AppDomain.CurrentDomain.ApplyPolicy(args.Name));
            }
            catch (Exception e) when (e is FileNotFoundException || e is FileLoadException || e is BadImageFormatException)
            {
            }

            var folder = args.RequestingAssembly == null ? null : Path.GetDirectoryName(args.RequestingAssembly.Location);
            var candidate = folder == null ? null : Path.Combine(folder, new AssemblyName(args.Name).Name + ".dll");
            if (candidate != null && File.Exists(candidate))
            {
                return Assembly.ReflectionOnlyLoadFrom(candidate);
            }

            return null;
        }
    }
}
