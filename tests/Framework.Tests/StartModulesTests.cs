using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Resources;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Import;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Unity;
using Unity.Resolution;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Media;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Memory.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The program's start finds its modules in its own folder (part 114's build output) with the module filter of
    /// its configuration and the client role, as the bootstrapper's module catalog does.
    /// </summary>
    public class StartModulesTests
    {
        internal static readonly string ProgramFolder = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "114_Sidexis3G", "bin", "Debug"));

        [Fact]
        public void ClientStart_FindsTheModulePartsInTheProgramFolder_WithUniqueNamesAndEveryDependencyFound()
        {
            var modules = ClientModules();
            var names = modules.Select(m => m.ModuleName).ToList();

            Assert.Equal(names.Count, names.Distinct().Count());
            Assert.Subset(names.ToHashSet(), new[] { "Business.MediaManagement", "Business.HomeScreen", "Business.SiteManagement",
                "Business.Export", "Business.ExportPluginSettings", "Evvovik.Filters", "Presentation.MediaWorkspaceNavigation",
                "Presentation.HomeScreen", "Business.MediaCompare", "Presentation.Reporting", "CadCamEditorModule", "Business.Sidexis3GApp",
                "Presentation.Sidexis3GApp", "Business.MediaWorkspaceNavigation" }.ToHashSet());
            Assert.DoesNotContain("Evvovik.QrEraseMarker", names);
            Assert.DoesNotContain("Sidexis3GApp", names);
            Assert.All(modules, m => Assert.All(m.DependsOn, d => Assert.Contains(d, names)));
        }

        /// <summary>
        /// Every service that the start's configurations and the client's modules resolve — directly, through the
        /// constructors of what they resolve (a <c>Func&lt;T&gt;</c> or <c>Lazy&lt;T&gt;</c> parameter asks for T, a factory
        /// of more arguments must be registered itself), or by a Resolve in those classes — is registered on the
        /// container by code that the start runs: its own program, the client's bootstrapper mappings and the modules
        /// the catalog loads. Read from the assemblies' code (WPF types do not load under Mono).
        /// </summary>
        [Fact]
        public void ClientStart_RegistersEveryServiceItsConfigurationsAndModulesResolve()
        {
            var moduleTypes = new HashSet<string>(ClientModules().Select(m => m.ModuleType.FullName));
            var resolver = new DefaultAssemblyResolver();
            resolver.AddSearchDirectory(ProgramFolder);
            var own = Directory.GetFiles(ProgramFolder, "*.dll").Concat(Directory.GetFiles(ProgramFolder, "*.exe"))
                .Select(f => { try { return AssemblyDefinition.ReadAssembly(f, new ReaderParameters { AssemblyResolver = resolver }); } catch (BadImageFormatException) { return null; } })
                .Where(a => a != null && (a.Name.Name.StartsWith("VelnoLin") || a.Name.Name.StartsWith("Evvovik") || a.Name.Name == "Sidexis3G")).ToList();
            var ownNames = new HashSet<string>(own.Select(a => a.Name.Name));
            var ownTypes = own.SelectMany(a => a.MainModule.GetTypes()).ToList();
            var registered = new Dictionary<string, List<TypeReference>>();
            var roots = new List<(TypeReference Type, string Path)>();

            bool IsOwn(TypeReference type) => ownNames.Contains(type.Scope.Name.Replace(".dll", "").Replace(".exe", ""));
            bool IsFactory(TypeReference type) => type is GenericInstanceType generic && generic.ElementType.Namespace == "System"
                && (generic.ElementType.Name.StartsWith("Func`") || generic.ElementType.Name == "Lazy`1");
            // A factory of more than one argument is registered as itself; other services by their (open) type.
            string Key(TypeReference type) => IsFactory(type) && ((GenericInstanceType)type).GenericArguments.Count > 1 ? type.FullName : type.GetElementType().FullName;
            bool IsContainerCall(MethodReference call) => call.DeclaringType.Namespace.StartsWith("VelnoLin.Tools.Extensions.Container")
                || call.DeclaringType.Namespace.StartsWith("VelnoLin.Common.Registration") || call.DeclaringType.Namespace.StartsWith("Unity")
                || call.Name == "RegisterHttpClient" || call.Name == "RegisterDataServiceClient" || call.Name == "RegisterClientProxy";

            void Register(TypeReference service, TypeReference implementation)
            {
                var key = Key(service);
                if (!registered.TryGetValue(key, out var list)) registered[key] = list = new List<TypeReference>();
                if (implementation != null) list.Add(implementation);
            }

            // What the start runs: the program's own code, the client's shell mappings and the loaded modules, and
            // every method of the program's assemblies that these call (all methods of a type they create).
            var clientRole = ownTypes.First(t => t.FullName == "VelnoLin.Common.Registration.RestRole").Fields.First(f => f.Name == "Client").Constant;
            bool IsClientMapping(TypeDefinition type) => type.CustomAttributes.Where(a => a.AttributeType.Name == "BootstrapperMappingAttribute")
                .Any(a => !(a.ConstructorArguments.Count > 1 && a.ConstructorArguments[1].Value is CustomAttributeArgument[] roles && roles.Length > 0)
                          || ((CustomAttributeArgument[])a.ConstructorArguments[1].Value).Any(r => Equals(r.Value, clientRole)));
            var reached = new HashSet<MethodDefinition>();
            var pending = new Queue<MethodDefinition>();
            void Reach(TypeDefinition type)
            {
                foreach (var method in new[] { type }.Concat(type.NestedTypes).SelectMany(t => t.Methods))
                    if (reached.Add(method)) pending.Enqueue(method);
            }

            foreach (var type in ownTypes.Where(t => t.Module.Assembly.Name.Name == "Sidexis3G" || moduleTypes.Contains(t.FullName) || IsClientMapping(t)))
                Reach(type);
            while (pending.Count > 0)
            {
                var method = pending.Dequeue();
                if (!method.HasBody) continue;
                foreach (var instruction in method.Body.Instructions)
                {
                    if (!(instruction.Operand is MethodReference call) || !IsOwn(call.DeclaringType)) continue;
                    var definition = ResolveType(call.DeclaringType);
                    if (definition == null) continue;
                    if (instruction.OpCode == OpCodes.Newobj) Reach(definition);
                    var target = ResolveMethod(call);
                    if (target != null && reached.Add(target)) pending.Enqueue(target);
                }
            }

            foreach (var method in reached.Where(m => m.HasBody))
            {
                var isRoot = method.Name == "InitializeComponents" || moduleTypes.Contains(method.DeclaringType.FullName);
                // An injection constructor or a factory supplies the constructor's arguments itself.
                var explicitArguments = method.Body.Instructions.Any(i => i.OpCode == OpCodes.Newobj && ((MethodReference)i.Operand).DeclaringType.Name == "OwsInjectionConstructor");
                var tokens = new List<TypeReference>();
                foreach (var instruction in method.Body.Instructions)
                {
                    if (instruction.OpCode == OpCodes.Ldtoken && instruction.Operand is TypeReference token)
                        tokens.Add(token);
                    if (instruction.Operand is GenericInstanceMethod call && !call.GenericArguments[0].IsGenericParameter)
                    {
                        var arguments = call.GenericArguments;
                        if (call.Name == "RegisterHttpClient" || call.Name == "RegisterDataServiceClient" || call.Name == "RegisterClientProxy")
                            Register(arguments[0], null);
                        else if ((call.Name.StartsWith("Register") || call.Name == "SetRole" || call.Name == "AddToRoles") && IsContainerCall(call))
                            Register(arguments[0], arguments.Count > 1 && !explicitArguments ? arguments[1] : IsConcrete(arguments[0]) && !explicitArguments ? arguments[0] : null);
                        else if (call.Name.StartsWith("Resolve") && isRoot)
                            roots.Add((arguments[0], method.DeclaringType.Name + "." + method.Name));
                    }
                    else if (instruction.Operand is MethodReference plain && plain.Name.StartsWith("Register") && IsContainerCall(plain) && plain.Parameters.Any(p => p.ParameterType.FullName == "System.Type"))
                    {
                        // Registrations by Type arguments: the types loaded by token for this call, the concrete one built
                        // for the others.
                        var implementation = tokens.FirstOrDefault(IsConcrete);
                        foreach (var type in tokens)
                            Register(type, explicitArguments ? null : implementation);
                        tokens.Clear();
                    }
                }
            }

            bool IsConcrete(TypeReference type) { var definition = ResolveType(type); return definition != null && !definition.IsInterface && !definition.IsAbstract; }
            TypeDefinition ResolveType(TypeReference type) { try { return type.Resolve(); } catch (AssemblyResolutionException) { return null; } }
            MethodDefinition ResolveMethod(MethodReference method) { try { return method.Resolve(); } catch (AssemblyResolutionException) { return null; } }

            roots.AddRange(ownTypes.Where(t => moduleTypes.Contains(t.FullName)).Select(t => ((TypeReference)t, "module " + t.Name)));
            var missing = new List<string>();
            var seen = new HashSet<string>();
            var queue = new Queue<(TypeReference Type, string Path)>(roots);
            while (queue.Count > 0)
            {
                var (type, path) = queue.Dequeue();
                if (IsFactory(type))
                {
                    var generic = (GenericInstanceType)type;
                    if (generic.GenericArguments.Count == 1)
                        queue.Enqueue((generic.GenericArguments[0], path));
                    else if (seen.Add(type.FullName) && !registered.ContainsKey(type.FullName) && generic.GenericArguments.Any(IsOwn))
                        missing.Add(type.FullName + " (" + path + ")");
                    continue;
                }

                var key = Key(type);
                if (type.IsArray || type.IsGenericParameter || !seen.Add(key) || !IsOwn(type))
                    continue;
                if (registered.TryGetValue(key, out var implementations))
                {
                    foreach (var implementation in implementations.Where(i => Key(i) != key)) queue.Enqueue((implementation, path + " > " + implementation.Name));
                    if (implementations.All(i => Key(i) != key)) continue;
                }

                var definition = ResolveType(type);
                if (definition == null) continue;
                if (definition.IsInterface || definition.IsAbstract)
                {
                    missing.Add(key + " (" + path + ")");
                    continue;
                }

                foreach (var method in new[] { definition }.Concat(definition.NestedTypes).SelectMany(t => t.Methods).Where(m => m.HasBody))
                    foreach (var call in method.Body.Instructions.Select(i => i.Operand).OfType<GenericInstanceMethod>().Where(c => c.Name.StartsWith("Resolve") && !c.GenericArguments[0].IsGenericParameter))
                        queue.Enqueue((call.GenericArguments[0], path + " > " + definition.Name + "." + method.Name));
                var constructors = definition.Methods.Where(m => m.IsConstructor && !m.IsStatic && m.IsPublic).ToList();
                var constructor = constructors.FirstOrDefault(c => c.CustomAttributes.Any(a => a.AttributeType.Name == "InjectionConstructorAttribute")) ?? constructors.OrderByDescending(c => c.Parameters.Count).FirstOrDefault();
                foreach (var parameter in constructor?.Parameters ?? Enumerable.Empty<ParameterDefinition>())
                    queue.Enqueue((parameter.ParameterType, path + " > " + definition.Name));
            }

            Assert.True(roots.Count > 50, "roots: " + roots.Count);
            Assert.True(missing.Count == 0, string.Join(Environment.NewLine, missing));
        }

        /// <summary>
        /// The start merges every loaded module's resource dictionary (its ModuleResourceDictionaryUri) before any phase;
        /// each is compiled into the assembly its URI names (its <c>.g.resources</c>), in the program's folder. The URIs are
        /// read from the module classes' code: creating the modules needs WPF.
        /// </summary>
        [Fact]
        public void ClientStart_FindsEveryLoadedModulesResourceDictionary_InTheAssemblyItsUriNames()
        {
            var missing = new List<string>();
            foreach (var module in ClientModules())
            {
                var type = AssemblyDefinition.ReadAssembly(module.ModuleType.Assembly.Location).MainModule.GetType(module.ModuleType.FullName);
                var uris = type.Methods.Where(m => (m.IsConstructor || m.Name == "get_ModuleResourceDictionaryUri") && m.HasBody).SelectMany(m => m.Body.Instructions)
                    .Select(i => i.Operand).OfType<string>().Where(s => s.StartsWith("pack://application:,,,/") && s.EndsWith(".xaml")).ToList();
                if (uris.Count == 0 && type.Methods.Any(m => m.Name == "get_ModuleResourceDictionaryUri"))
                    missing.Add(module.ModuleName + ": no URI read");
                foreach (var uri in uris)
                {
                    var parts = uri.Substring("pack://application:,,,/".Length).Split(new[] { ";component/" }, StringSplitOptions.None);
                    var file = Path.Combine(ProgramFolder, parts[0] + ".dll");
                    var resource = File.Exists(file) ? AssemblyDefinition.ReadAssembly(file).MainModule.Resources.OfType<EmbeddedResource>().FirstOrDefault(r => r.Name == parts[0] + ".g.resources") : null;
                    var compiled = new HashSet<string>();
                    using (var reader = resource == null ? null : new ResourceReader(resource.GetResourceStream()))
                        for (var entries = reader?.GetEnumerator(); entries != null && entries.MoveNext();)
                            compiled.Add((string)entries.Key);
                    if (!compiled.Contains(Path.ChangeExtension(parts[1], ".baml").ToLowerInvariant()))
                        missing.Add(module.ModuleName + ": " + uri);
                }
            }

            Assert.True(missing.Count == 0, string.Join(Environment.NewLine, missing));
        }

        /// <summary>
        /// The start registers the media import listener as a singleton under its interface (its essential configuration)
        /// and under its class (the import module), resolves it by class after its configurations and by interface in the
        /// import wizard: one listener, so imported media are handled once. The registrations are read from the start's
        /// code and made in its order (the configuration's method needs WPF); the listener gets its logger and event
        /// aggregator, its other services are left empty.
        /// </summary>
        [Fact]
        public void ClientStart_BuildsOneMediaImportListener_ForItsClassAndItsInterface()
        {
            var types = new[] { typeof(MediaImportListener), typeof(IMediaImportListener) }.ToDictionary(t => t.FullName);
            var overrides = typeof(MediaImportListener).GetConstructors().Single().GetParameters().Select(p => (ResolverOverride)new DependencyOverride(p.ParameterType,
                p.ParameterType == typeof(ILoggerService) ? LoggerService.GetInstance() : p.ParameterType == typeof(IOwsEventAggregator) ? new OwsEventAggregator() : null)).ToArray();
            MediaImportListener listener = null;
            using (var container = new OwsContainer())
            {
                foreach (var file in new[] { Path.Combine(ProgramFolder, "Sidexis3G.exe") }.Concat(ClientModules().Select(m => m.ModuleType.Assembly.Location)).Distinct())
                {
                    MakeRegistrations(container, file, types);
                    listener = listener ?? container.UnityContainer.Resolve<MediaImportListener>(overrides);
                }

                Assert.Same(listener, container.Resolve<MediaImportListener>());
                Assert.Same(listener, container.Resolve<IMediaImportListener>());
            }
        }

        /// <summary>
        /// The exposure's model and dialogs take the memory info, which the start's essential configuration registers for
        /// the stations (read from its code, made as it makes it: the configuration's method needs WPF).
        /// </summary>
        [Fact]
        public void ClientStart_RegistersTheMemoryInfoTheExposureTakes()
        {
            using (var container = new OwsContainer())
            {
                container.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());
                MakeRegistrations(container, Path.Combine(ProgramFolder, "Sidexis3G.exe"), new[] { typeof(IMemoryInfo), typeof(MemoryInfo) }.ToDictionary(t => t.FullName));

                Assert.True(container.Resolve<IMemoryInfo>().FreeMemoryInBytes > 0);
            }
        }

        /// <summary>
        /// The import's checks, which the start's essential configuration registers and each imported medium passes first,
        /// take the memory check and reassignment log that the media manager's configuration registers for the stations.
        /// </summary>
        [Fact]
        public void ClientStart_BuildsTheImportChecks_WithTheMediaManagersMemoryCheck()
        {
            using (var container = new OwsContainer())
            {
                container.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());
                new MediaManagerBootstrapperConfiguration().ConfigureContainer(container);
                MakeRegistrations(container, Path.Combine(ProgramFolder, "Sidexis3G.exe"), new[] { typeof(ImportContractsChecker) }.ToDictionary(t => t.FullName));

                container.Resolve<ImportContractsChecker>().AssertMemoryIsSufficient(new MediaInfo(null, "image.png", null, null, 1024, null, null, null));
            }
        }

        /// <summary>Makes the container registrations of <paramref name="types"/> that the file's code makes, in its order.</summary>
        private static void MakeRegistrations(IOwsContainer container, string file, Dictionary<string, Type> types)
        {
            var calls = AssemblyDefinition.ReadAssembly(file).MainModule.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody).SelectMany(m => m.Body.Instructions)
                .Select(i => i.Operand).OfType<GenericInstanceMethod>().Where(c => c.DeclaringType.Name == nameof(IOwsContainer) && c.Name.StartsWith("Register")
                    && c.GenericArguments.Any(a => types.ContainsKey(a.FullName)));
            foreach (var call in calls)
                typeof(IOwsContainer).GetMethods().Single(m => m.Name == call.Name && m.GetGenericArguments().Length == call.GenericArguments.Count
                        && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { typeof(OwsInjectionMember[]) }))
                    .MakeGenericMethod(call.GenericArguments.Select(a => types[a.FullName]).ToArray()).Invoke(container, new object[] { new OwsInjectionMember[0] });
        }

        internal static System.Collections.Generic.IList<OwsModuleInfo> ClientModules()
        {
            return OwsModuleCatalog.Filter(OwsModuleCatalog.FromDirectory(ProgramFolder), ClientModuleFilter(), "Client").ToList();
        }

        /// <summary>The module filter of the program's configuration (its App.config).</summary>
        internal static ModuleFilter ClientModuleFilter()
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(ProgramFolder, "Sidexis3G.exe.config") };
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            var filter = new ModuleFilter();
            filter.ConfigureBySection((ModuleFilterSection)configuration.GetSection(ModuleFilter.SectionName));
            return filter;
        }
    }
}
