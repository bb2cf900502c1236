/*
 * Resolves managed assemblies that the runtime cannot bind, by searching DLLs in configured
 * folders under the application's directory, and can also register those folders for native DLL
 * loading. Install must run first: it builds the folder list from Locations, reads binding
 * redirects from the application configuration, collects every candidate *.dll file and hooks
 * AppDomain.AssemblyResolve. Each resolve request then passes through a per-thread guard against
 * re-entry, a shared name-to-assembly cache, redirect rewriting, a check of assemblies already
 * loaded and finally a file scan. Version checks are loose (newer accepted) unless a redirect
 * applied, in which case they are exact.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using VelnoLin.Fundamentals.ApplicationManagement.Configuration;
using VelnoLin.Fundamentals.ApplicationManagement.Native;
using VelnoLin.Fundamentals.ApplicationManagement.Utilities;

namespace VelnoLin.Fundamentals.ApplicationManagement
{
    public abstract class RelaxedAssemblyResolver
    {
        /// <summary>
        /// Name being resolved on the current thread; lets OnAssemblyResolve return null when
        /// resolving that same name re-enters the handler, instead of recursing.
        /// </summary>
        [ThreadStatic]
        private static string _Resolving;
        /// <summary>
        /// Candidate DLL files gathered once by Install; files added to the folders afterwards are
        /// not seen.
        /// </summary>
        private static readonly List<FileInfo> _Files;
        private static IEnumerable<AssemblyBindingRedirect> _BindingRedirects;
        /// <summary>
        /// Maps requested, redirected and actual full names to the assembly found, including null
        /// for names that could not be resolved, so later requests for them return null straight
        /// from the cache.
        /// </summary>
        private static readonly Dictionary<string, Assembly> _Cache;
        private static readonly object _GlobalAccessLocker;

        static RelaxedAssemblyResolver()
        {
            _Cache = new Dictionary<string, Assembly>();
            _GlobalAccessLocker = new object();
            _Files = new List<FileInfo>();
        }

        public static IEnumerable<AssemblyBindingRedirect> BindingRedirects
        {
            get { return _BindingRedirects; }
            // The setter takes a snapshot with ToArray, so later changes to the source sequence do
            // not affect matching; Install overwrites this with the redirects parsed from
            // configuration.
            set { _BindingRedirects = value.ToArray(); }
        }

        public static string Locations { get; set; }

        /// <summary>
        /// When true, Install also adds the resolved folders to the native DLL search path.
        /// </summary>
        public static bool EnableNativeResolving { get; set; }

        /// <summary>
        /// Configures the resolver and subscribes the handler under a global lock; set Locations
        /// and EnableNativeResolving before calling it, since both are read only here.
        /// </summary>
        public static void Install()
        {
            lock (_GlobalAccessLocker)
            {
                var assembly = Assembly.GetEntryAssembly();

                if (assembly == null)
                    assembly = Assembly.GetExecutingAssembly();

                // Relative entries in Locations are combined with this folder; Path.Combine
                // returns an absolute entry unchanged.
                var root = Path.GetDirectoryName(assembly.Location);
                var directories = new List<DirectoryInfo>();

                // A null Locations yields no paths, so only redirects and the event hook are
                // installed.
                var paths = Locations?.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                      .Select(Environment.ExpandEnvironmentVariables)
                              ?? Enumerable.Empty<string>();

                foreach (var path in paths)
                    if (path.EndsWith(@"/*/*"))
                    {
                        var directory = new DirectoryInfo(Path.Combine(root, path.Substring(0, path.Length - 4)));
                        if (directory.Exists)
                            directories.AddRange(directory.YieldApplicableDirectories(SearchOption.AllDirectories));
                    }
                    else if (path.EndsWith(@"\*\*"))
                    {
                        var directory = new DirectoryInfo(Path.Combine(root, path.Substring(0, path.Length - 4)));
                        if (directory.Exists)
                            directories.AddRange(directory.YieldApplicableDirectories(SearchOption.AllDirectories));
                    }
                    else if (path.EndsWith(@"/*"))
                    {
                        var directory = new DirectoryInfo(Path.Combine(root, path.Substring(0, path.Length - 2)));
                        if (directory.Exists)
                            directories.AddRange(directory.YieldApplicableDirectories(SearchOption.TopDirectoryOnly));
                    }
                    else if (path.EndsWith(@"\*"))
                    {
                        var directory = new DirectoryInfo(Path.Combine(root, path.Substring(0, path.Length - 2)));
                        if (directory.Exists)
                            directories.AddRange(directory.YieldApplicableDirectories(SearchOption.TopDirectoryOnly));
                    }
                    else
                    {
                        var directory = new DirectoryInfo(Path.Combine(root, path));
                        // A plain entry adds just that folder, and only if it exists and passes
                        // the processor-architecture check.
                        if (directory.Exists && directory.IsProcessorArchitectureMatching(null)) directories.Add(directory);
                    }

                // Removes folders reached through more than one entry so their files are not
                // listed twice.
                directories = directories.Distinct(new DirectoryInfoEqualityComparer()).ToList();

                // Parsing is lazy, so ToArray forces it here and any malformed redirect entry
                // throws from Install.
                _BindingRedirects = ParseBindingRedirects().ToArray();

                _Files.AddRange(directories.SelectMany(dirInfo => dirInfo.GetFiles("*.dll")));

                AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;

                // SetDefaultDllDirectories with LOAD_LIBRARY_SEARCH_DEFAULT_DIRS makes native
                // loads search the application folder, System32 and directories registered through
                // AddDllDirectory, which each found folder then becomes.
                if (EnableNativeResolving)
                {
                    Kernel32.SetDefaultDllDirectories(Kernel32.DirectoryFlags.LOAD_LIBRARY_SEARCH_DEFAULT_DIRS);
                    foreach (var directory in directories)
                        Kernel32.AddDllDirectory(directory.FullName);
                }
            }
        }

        /// <summary>
        /// Saves the previous guard value and restores it in finally, so nested resolves of
        /// different names on the same thread keep their own guard.
        /// </summary>
        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            var currentlyResolving = _Resolving;
            var strict = false;

            try
            {
                if (string.Equals(_Resolving, args.Name))
                    return null;

                _Resolving = args.Name;

                if (TryGetFromCache(args.Name, out var assembly))
                    return assembly;

                // Redirected names are matched with exact versions; others accept any version at
                // least as high as requested.
                var assemblyName = ApplyBindingRedirect(new AssemblyName(args.Name), out strict);
                var found = TryLoadAssembly(assemblyName, strict);
                // Caching under the requested name, the redirected name and the found assembly's
                // own name lets any of these spellings hit the cache next time, including a null
                // result.
                AddToCache(args.Name, found);
                AddToCache(assemblyName.FullName, found);

                if (found != null)
                    AddToCache(found.FullName, found);

                return found;
            }
            finally
            {
                _Resolving = currentlyResolving;
            }
        }

        /// <summary>
        /// Returns null unless some collected file is named exactly "&lt;Name&gt;.dll"
        /// (case-sensitive comparison), even when a matching assembly is already loaded.
        /// </summary>
        private static Assembly TryLoadAssembly(AssemblyName assemblyName, bool strict)
        {
            var files = _Files.Where(fileInfo => fileInfo.Name == assemblyName.Name + ".dll").ToArray();

            if (files.Any() is false)
                return null;

            // An already loaded matching assembly is returned first so that no second copy of it
            // is loaded from a file.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();

            for (var i = 0; i < assemblies.Length; i++)
            {
                var assembly = assemblies[i];

                if (IsAssemblyMatching(assemblyName, assembly.GetName(), strict))
                    return assembly;
            }

            var matches = new Dictionary<AssemblyName, FileInfo>();

            for (var i = 0; i < files.Length; i++)
            {
                var file = files[i];
                var path = file.FullName;

                if (File.Exists(path) is false)
                    continue;

                // Satellite resource assemblies with a culture only consider files whose parent
                // folder name matches that culture, for example a "de" folder for culture "de".
                if (string.IsNullOrEmpty(assemblyName.CultureName) is false
                    && assemblyName.Name.EndsWith(".resources")
                    && assemblyName.IsCultureMatching(file.Directory?.Name) is false)
                    continue;

                // Reads the file's assembly identity without loading the assembly into the domain.
                var available = AssemblyName.GetAssemblyName(path);

                if (IsAssemblyMatching(assemblyName, available, strict))
                    matches[assemblyName] = file;
            }

            if (matches.Any() is false)
                return null;

            var match = matches.OrderBy(kvp => kvp.Key.Version).First();
            // LoadFile loads from the exact path, so the chosen file is used even if an identical
            // identity exists elsewhere.
            return Assembly.LoadFile(match.Value.FullName);
        }

        /// <summary>
        /// Compares name, public key token when the requested name carries one, version, culture
        /// and processor architecture, in that order, rejecting at the first mismatch.
        /// </summary>
        private static bool IsAssemblyMatching(AssemblyName required, AssemblyName available, bool strict)
        {
            if (required.Name != available.Name)
                return false;

            var requiredPublicKeyToken = required.GetPublicKeyToken();

            if (requiredPublicKeyToken != null && requiredPublicKeyToken.Any() // is signed
                && available.GetPublicKeyToken().SequenceEqual(requiredPublicKeyToken) is false)
                return false;

            if (required.Version != null)
            {
                var versionMatches = strict
                                         ? available.Version == required.Version
                                         : available.Version >= required.Version;

                if (versionMatches is false)
                    return false;
            }

            // Null and empty cultures are treated alike, so a neutral request matches a neutral
            // assembly.
            if ((required.CultureName ?? string.Empty) != (available.CultureName ?? string.Empty))
                return false;

            // MSIL or unspecified architecture fits any process; X86 needs a 32-bit process and
            // IA64 or Amd64 a 64-bit one; anything else is rejected.
            switch (available.ProcessorArchitecture)
            {
                case ProcessorArchitecture.None:
                case ProcessorArchitecture.MSIL:
                    return true;
                case ProcessorArchitecture.X86:
                    return Environment.Is64BitProcess is false;
                case ProcessorArchitecture.IA64:
                case ProcessorArchitecture.Amd64:
                    return Environment.Is64BitProcess;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Keeps the first value stored for a name; later results for the same name are ignored.
        /// </summary>
        private static void AddToCache(string name, Assembly assembly)
        {
            var lockTaken = false;

            try
            {
                // Monitor.Enter with lockTaken ensures Exit is called only when the lock was
                // really acquired.
                Monitor.Enter(_Cache, ref lockTaken);

                if (_Cache.ContainsKey(name) is false)
                    _Cache.Add(name, assembly);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_Cache);
            }
        }

        private static bool TryGetFromCache(string name, out Assembly assembly)
        {
            var cache = _Cache;
            var lockTaken = false;

            try
            {
                Monitor.Enter(cache, ref lockTaken);
                return _Cache.TryGetValue(name, out assembly);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(cache);
            }
        }

        /// <summary>
        /// Picks the first redirect whose name and culture match case-insensitively, whose token
        /// matches when the request is signed, and whose old-version range contains the requested
        /// version, or any entry when the request has no version.
        /// </summary>
        private static AssemblyName ApplyBindingRedirect(AssemblyName assemblyName, out bool strict)
        {
            var entry = BindingRedirects.FirstOrDefault(redirect => string.Compare(assemblyName.Name, redirect.AssemblyName, StringComparison.InvariantCultureIgnoreCase) == 0 //
                                                                    && ((assemblyName.GetPublicKeyToken()?.Length ?? 0) == 0 //
                                                                        || string.Compare(assemblyName.GetPublicKeyTokenString(), redirect.PublicKeyToken,
                                                                                          StringComparison.InvariantCultureIgnoreCase) == 0)
                                                                    && string.Compare(assemblyName.CultureName ?? string.Empty, redirect.CultureName ?? string.Empty,
                                                                                      StringComparison.InvariantCultureIgnoreCase) == 0
                                                                    && (assemblyName.Version == null //
                                                                        || assemblyName.Version >= redirect.FromVersion
                                                                        && assemblyName.Version <= redirect.ToVersion));
            if (entry is null)
            {
                strict = false;
                return assemblyName;
            }

            strict = true;
            var result = new AssemblyName(assemblyName.FullName) { Version = entry.TargetVersion, CultureName = entry.CultureName };

            // The literal "null" from the configuration marks an unsigned assembly, so no token is
            // set in that case.
            if (entry.PublicKeyToken != "null")
                result.SetPublicKeyToken(entry.PublicKeyToken);

            return result;
        }

        /// <summary>
        /// Reads binding redirects from the configuration bytes of the current AppDomain, falling
        /// back to its configuration file, or from a given file; yields nothing when neither
        /// supplies bytes.
        /// </summary>
        private static IEnumerable<AssemblyBindingRedirect> ParseBindingRedirects(string configFile = null)
        {
            byte[] encoding;

            if (configFile is null)
            {
                encoding = AppDomain.CurrentDomain.SetupInformation.GetConfigurationBytes();

                if (encoding == null && File.Exists(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile))
                    encoding = File.ReadAllBytes(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            }
            else
                encoding = File.ReadAllBytes(configFile);

            if (encoding == null)
                yield break;

            var document = new XmlDocument();

            using (var stream = new MemoryStream(encoding))
                document.Load(stream);

            var namespaceManager = new XmlNamespaceManager(document.NameTable);
            // The runtime's assemblyBinding elements live in this XML namespace, so XPath queries
            // must use the prefix to find them.
            namespaceManager.AddNamespace("bindings", "urn:schemas-microsoft-com:asm.v1");

            var dependentAssemblies = document.DocumentElement?.SelectNodes("/configuration/runtime/bindings:assemblyBinding/bindings:dependentAssembly", namespaceManager);

            if (dependentAssemblies == null)
                yield break;

            IEnumerator enumerator = null;

            try
            {
                enumerator = dependentAssemblies.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    var dependentAssembly = (XmlNode)enumerator.Current;
                    // Each dependentAssembly must have an identity with name and publicKeyToken
                    // and a bindingRedirect with newVersion and oldVersion; a missing one throws
                    // during enumeration, while culture is optional and defaults to empty.
                    var assemblyIdentity = dependentAssembly.SelectSingleNode("bindings:assemblyIdentity", namespaceManager)
                               ?? throw new InvalidOperationException("The assemblyIdentity node is missing in the dependentAssembly tag.");
                    var nameAttribute = assemblyIdentity.SelectSingleNode("@name")
                                     ?? throw new InvalidOperationException("The name attribute is missing in the assemblyIdentity node.");
                    var publicKeyTokenAttribute = assemblyIdentity.SelectSingleNode("@publicKeyToken")
                                     ?? throw new InvalidOperationException("The publicKeyToken attribute is missing in the assemblyIdentity node.");
                    var cultureAttribute = assemblyIdentity.SelectSingleNode("@culture");
                    var culture = cultureAttribute is not null
                                   ? cultureAttribute.Value
                                   : string.Empty;

                    var bindingRedirect = dependentAssembly.SelectSingleNode("bindings:bindingRedirect", namespaceManager)
                                     ?? throw new InvalidOperationException("The bindingRedirect node is missing in the dependentAssembly tag.");
                    var newVersionAttribute = bindingRedirect.SelectSingleNode("@newVersion")
                                    ?? throw new InvalidOperationException("The newVersion Attribute is missing for the bindingRedirectNode");
                    var oldVersionAttribute = bindingRedirect.SelectSingleNode("@oldVersion")
                                     ?? throw new InvalidOperationException("The oldVersion Attribute is missing for the bindingRedirectNode");

                    var oldVersions = oldVersionAttribute.Value.Split('-');

                    Version oldVersion;

                    switch (oldVersions.Length)
                    {
                        case 2:
                            oldVersion = Version.Parse(oldVersions[0]);
                            var toVersion = Version.Parse(oldVersions[1]);
                            yield return new AssemblyBindingRedirect(nameAttribute.Value, publicKeyTokenAttribute.Value, culture, oldVersion, toVersion, Version.Parse(newVersionAttribute.Value));
                            break;
                        case 1:
                            oldVersion = Version.Parse(oldVersions[0]);
                            yield return new AssemblyBindingRedirect(nameAttribute.Value, publicKeyTokenAttribute.Value, culture, oldVersion, oldVersion, Version.Parse(newVersionAttribute.Value));
                            break;
                        default:
                            throw new InvalidOperationException("The value of oldVersion attribute must be of the form 1.2.3.4 or 1.0.0.0-3.0.3.0");
                    }
                }
            }
            finally
            {
                // The enumerator is disposed even when enumeration stops early or a missing node
                // throws.
                if (enumerator is IDisposable disposable)
                    disposable.Dispose();
            }
        }
    }
}
