using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace VelnoLin.Tools.Extensions.Runtime
{
    /// <summary>
    /// Resolves assemblies that the runtime does not find in the application folder from the folders and files that
    /// were registered through <see cref="IProbingRegistrar"/>. <see cref="Access"/> hooks the resolver into the
    /// current application domain (once); other domains hand their AssemblyResolve event on to
    /// <see cref="OnAssemblyResolve"/>.
    /// </summary>
    public sealed class ExternalAssemblyResolver : IProbingRegistrar
    {
        private static readonly Lazy<ExternalAssemblyResolver> _instance =
            new Lazy<ExternalAssemblyResolver>(CreateInstance);

        private static readonly string[] _extensions = { ".dll", ".exe" };

        private readonly object _sync = new object();
        private readonly List<string> _probingPaths = new List<string>();
        private readonly List<string> _probingAssemblies = new List<string>();
        private readonly Dictionary<string, Assembly> _cache = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);

        [ThreadStatic]
        private static HashSet<string> _resolving;

        private ExternalAssemblyResolver()
        {
        }

        /// <summary>
        /// The resolver of this application domain; the first access hooks it into the domain's AssemblyResolve event.
        /// </summary>
        public static ExternalAssemblyResolver Instance => _instance.Value;

        /// <summary>
        /// Makes sure the resolver is installed in the current application domain. Call it before code that loads
        /// assemblies from registered folders runs.
        /// </summary>
        public static void Access()
        {
            var unused = _instance.Value;
        }

        private static ExternalAssemblyResolver CreateInstance()
        {
            var resolver = new ExternalAssemblyResolver();
            AppDomain.CurrentDomain.AssemblyResolve += resolver.OnAssemblyResolve;
            return resolver;
        }

        /// <summary>
        /// The folders registered so far, in registration order.
        /// </summary>
        public IReadOnlyList<string> ProbingPaths
        {
            get { lock (_sync) return _probingPaths.ToList(); }
        }

        /// <inheritdoc />
        public void AddProbingPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException("The probing path must not be empty.", nameof(path));

            var fullPath = Path.GetFullPath(path);
            lock (_sync)
            {
                if (!_probingPaths.Contains(fullPath, StringComparer.OrdinalIgnoreCase))
                    _probingPaths.Add(fullPath);
            }
        }

        /// <inheritdoc />
        public void AddProbingAssembly(string fullFileName)
        {
            if (string.IsNullOrWhiteSpace(fullFileName))
                throw new ArgumentException("The assembly file name must not be empty.", nameof(fullFileName));

            var fullPath = Path.GetFullPath(fullFileName);
            lock (_sync)
            {
                if (!_probingAssemblies.Contains(fullPath, StringComparer.OrdinalIgnoreCase))
                    _probingAssemblies.Add(fullPath);
            }
        }

        /// <summary>
        /// Handler of an AssemblyResolve event: an assembly of that simple name that is already loaded, else the
        /// registered assembly file of that name, else the first file of that name in a registered folder; null when
        /// none is found (the runtime then reports the load failure).
        /// </summary>
        public Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (args?.Name == null)
                return null;

            var simpleName = new AssemblyName(args.Name).Name;

            // Loading a candidate may raise AssemblyResolve for the same name again; that nested request fails
            // instead of recursing.
            if (_resolving == null)
                _resolving = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (!_resolving.Add(simpleName))
                return null;

            try
            {
                lock (_sync)
                {
                    if (_cache.TryGetValue(simpleName, out var cached))
                        return cached;
                }

                var assembly = FindLoaded(simpleName) ?? LoadFromRegisteredFiles(simpleName);
                if (assembly != null)
                {
                    lock (_sync)
                    {
                        _cache[simpleName] = assembly;
                    }
                }

                return assembly;
            }
            finally
            {
                _resolving.Remove(simpleName);
            }
        }

        /// <summary>
        /// An assembly of that name already loaded from a file; dynamic (emitted) assemblies don't count.
        /// </summary>
        private static Assembly FindLoaded(string simpleName)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => !a.IsDynamic && string.Equals(a.GetName().Name, simpleName, StringComparison.OrdinalIgnoreCase));
        }

        private Assembly LoadFromRegisteredFiles(string simpleName)
        {
            List<string> assemblies;
            List<string> paths;
            lock (_sync)
            {
                assemblies = _probingAssemblies.ToList();
                paths = _probingPaths.ToList();
            }

            var file = assemblies.FirstOrDefault(f =>
                           string.Equals(Path.GetFileNameWithoutExtension(f), simpleName, StringComparison.OrdinalIgnoreCase) && File.Exists(f))
                       ?? paths.SelectMany(p => _extensions.Select(e => Path.Combine(p, simpleName + e))).FirstOrDefault(File.Exists);

            return file == null ? null : Assembly.LoadFrom(file);
        }
    }
}
