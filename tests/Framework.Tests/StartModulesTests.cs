using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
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
        private static readonly string ProgramFolder = Path.GetFullPath(Path.Combine(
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
        /// constructors of what they resolve, or by a Resolve in those classes — is registered by a configuration or a
        /// module of the program folder. Read from the assemblies' code (WPF types do not load under Mono).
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
            var registered = new Dictionary<string, List<TypeReference>>();
            var roots = new List<(TypeReference Type, string Path)>();

            void Register(TypeReference service, TypeReference implementation)
            {
                var key = service.GetElementType().FullName;
                if (!registered.TryGetValue(key, out var list)) registered[key] = list = new List<TypeReference>();
                if (implementation != null) list.Add(implementation);
            }

            foreach (var method in own.SelectMany(a => a.MainModule.GetTypes()).SelectMany(t => t.Methods).Where(m => m.HasBody))
            {
                var isRoot = method.Name == "InitializeComponents" || moduleTypes.Contains(method.DeclaringType.FullName);
                // An injection constructor or a factory supplies the constructor's arguments itself.
                var explicitArguments = method.Body.Instructions.Any(i => i.OpCode == OpCodes.Newobj && ((MethodReference)i.Operand).DeclaringType.Name == "OwsInjectionConstructor");
                foreach (var instruction in method.Body.Instructions)
                {
                    if (instruction.Operand is GenericInstanceMethod call && !call.GenericArguments[0].IsGenericParameter)
                    {
                        var arguments = call.GenericArguments;
                        if (call.Name == "RegisterHttpClient" || call.Name == "RegisterDataServiceClient" || call.Name == "RegisterClientProxy")
                            Register(arguments[0], null);
                        else if (call.Name.StartsWith("Register") || call.Name == "SetRole")
                            Register(arguments[0], arguments.Count > 1 && !explicitArguments ? arguments[1] : IsConcrete(arguments[0]) && !explicitArguments ? arguments[0] : null);
                        else if (call.Name.StartsWith("Resolve") && isRoot)
                            roots.Add((arguments[0], method.DeclaringType.Name + "." + method.Name));
                    }
                    else if (instruction.Operand is MethodReference plain && plain.Name.StartsWith("Register") && plain.Parameters.Any(p => p.ParameterType.FullName == "System.Type"))
                    {
                        // Registrations by Type arguments: the types the method loads by token.
                        foreach (var type in method.Body.Instructions.Where(i => i.OpCode == OpCodes.Ldtoken).Select(i => i.Operand).OfType<TypeReference>())
                            Register(type, null);
                    }
                }
            }

            bool IsConcrete(TypeReference type) { var definition = Resolve(type); return definition != null && !definition.IsInterface && !definition.IsAbstract; }
            TypeDefinition Resolve(TypeReference type) { try { return type.Resolve(); } catch (AssemblyResolutionException) { return null; } }

            roots.AddRange(own.SelectMany(a => a.MainModule.GetTypes()).Where(t => moduleTypes.Contains(t.FullName)).Select(t => ((TypeReference)t, "module " + t.Name)));
            var missing = new List<string>();
            var seen = new HashSet<string>();
            var queue = new Queue<(TypeReference Type, string Path)>(roots);
            while (queue.Count > 0)
            {
                var (type, path) = queue.Dequeue();
                var key = type.GetElementType().FullName;
                if (type.IsArray || type.IsGenericParameter || !seen.Add(key) || !ownNames.Contains(type.Scope.Name.Replace(".dll", "").Replace(".exe", "")))
                    continue;
                if (registered.TryGetValue(key, out var implementations))
                {
                    foreach (var implementation in implementations.Where(i => i.GetElementType().FullName != key)) queue.Enqueue((implementation, path + " > " + implementation.Name));
                    if (implementations.All(i => i.GetElementType().FullName != key)) continue;
                }

                var definition = Resolve(type);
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
            Assert.Empty(missing);
        }

        private static System.Collections.Generic.IList<OwsModuleInfo> ClientModules()
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(ProgramFolder, "Sidexis3G.exe.config") };
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            var filter = new ModuleFilter();
            filter.ConfigureBySection((ModuleFilterSection)configuration.GetSection(ModuleFilter.SectionName));
            return OwsModuleCatalog.Filter(OwsModuleCatalog.FromDirectory(ProgramFolder), filter, "Client").ToList();
        }
    }
}
