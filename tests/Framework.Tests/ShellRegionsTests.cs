using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Xml.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Context;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The shell window has a host for every layout region that the views of the program's folder register for. The
    /// regions are read from the assemblies' code (a context category handed to a view's creation in a class that
    /// registers views with the layout manager); the hosts from the shell's markup, as compiled into VelnoLin.Shell
    /// (WPF does not load under Mono).
    /// </summary>
    public class ShellRegionsTests
    {
        private const string ContextCategoryType = "VelnoLin.Tools.Context.ContextCategory";

        private static readonly string ProgramFolder = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "114_Sidexis3G", "bin", "Debug"));

        private static readonly string ShellMarkup = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "VelnoLin.Shell", "src", "Shell", "ShellWindow.xaml"));

        [Fact]
        public void Shell_HasAHostForEveryRegionTheViewsRegisterFor()
        {
            var hosts = ShellHosts();
            var hosted = hosts.SelectMany(h => h.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)).ToList();
            Assert.Equal(hosted.Count, hosted.Distinct().Count());
            Assert.All(hosted, name => Assert.NotNull(typeof(ContextCategory).GetField(name, BindingFlags.Public | BindingFlags.Static)));

            // The markup is what the shell's assembly holds.
            var baml = CompiledShell();
            Assert.All(hosts, h => Assert.Contains(h, baml));

            // A view of several categories goes into the region of the first one that has a host.
            var groups = RegisteredCategories();
            var registered = new HashSet<string>(groups.SelectMany(g => g));
            Assert.Subset(registered, new HashSet<string> { "LayoutRegionMainContent", "HomeScreen", "LayoutRegionLeftTopBar", "LayoutRegionMiddleTopBar", "Model", "QuickControl", "MediaWorkspace", "LightDesk", "Patient" });
            // All stands for every category.
            var missing = groups.Where(g => !g.Any(c => c == nameof(ContextCategory.All) || hosted.Contains(c))).Select(g => string.Join("|", g)).ToList();
            Assert.True(missing.Count == 0, "no host for: " + string.Join(", ", missing) + " (registered: " + string.Join(", ", registered.OrderBy(c => c)) + ")");

            // The workspaces share the main content host, which shows the current one.
            var mainContent = hosts.Single(h => h.Split(' ').Contains(nameof(ContextCategory.LayoutRegionMainContent))).Split(' ');
            Assert.All(LayoutManager.DefaultWorkspaceCategories.Select(c => c.ToString()), c => Assert.Contains(c, mainContent));
        }

        private static List<string> ShellHosts()
        {
            XNamespace layout = "clr-namespace:VelnoLin.Shell.Layout";
            return XDocument.Load(ShellMarkup).Descendants()
                .Select(e => (string)e.Attribute(layout + "LayoutRegion.Categories"))
                .Where(v => v != null).ToList();
        }

        private static string CompiledShell()
        {
            var module = ModuleDefinition.ReadModule(Path.Combine(ProgramFolder, "VelnoLin.Shell.dll"));
            var resources = module.Resources.OfType<EmbeddedResource>().Single(r => r.Name == "VelnoLin.Shell.g.resources");
            using (var reader = new ResourceReader(resources.GetResourceStream()))
            {
                var name = reader.Cast<System.Collections.DictionaryEntry>().Select(e => (string)e.Key).Single(k => k.EndsWith("shell/shellwindow.baml"));
                reader.GetResourceData(name, out _, out var data);
                return Encoding.UTF8.GetString(data);
            }
        }

        /// <summary>
        /// The context categories handed to the creation of each view (several where they are combined) (a LayoutableView, CreateLayoutableView, or the base
        /// constructor of a visibility controller) in the classes that register views with the layout manager.
        /// </summary>
        private static List<HashSet<string>> RegisteredCategories()
        {
            var resolver = new DefaultAssemblyResolver();
            resolver.AddSearchDirectory(ProgramFolder);
            var types = Directory.GetFiles(ProgramFolder, "*.dll").Concat(Directory.GetFiles(ProgramFolder, "*.exe"))
                .Where(f => Path.GetFileName(f).StartsWith("VelnoLin") || Path.GetFileName(f).StartsWith("Evvovik") || Path.GetFileName(f) == "Sidexis3G.exe")
                .Select(f => AssemblyDefinition.ReadAssembly(f, new ReaderParameters { AssemblyResolver = resolver }))
                .SelectMany(a => a.MainModule.GetTypes()).ToList();

            TypeDefinition Outer(TypeDefinition type) => type.DeclaringType == null ? type : Outer(type.DeclaringType);
            IEnumerable<TypeReference> BaseTypes(TypeDefinition type)
            {
                for (var current = type.BaseType; current != null; current = Resolve(current)?.BaseType)
                    yield return current;
            }

            bool IsVisibilityController(TypeDefinition type) => BaseTypes(type).Any(b => b.Name == "DockableViewVisibiltyControllerBase");
            var registering = new HashSet<TypeDefinition>(types.Where(t => t.Methods.Where(m => m.HasBody)
                    .Any(m => m.Body.Instructions.Select(i => i.Operand).OfType<MethodReference>()
                        .Any(c => (c.Name == "RegisterView" || c.Name == "TryRegisterView" || c.Name == "ShowView") && c.DeclaringType.Name.EndsWith("LayoutManager"))))
                .Select(Outer).Concat(types.Where(IsVisibilityController)));

            var categories = new List<HashSet<string>>();
            foreach (var method in types.Where(t => registering.Contains(Outer(t))).SelectMany(t => t.Methods).Where(m => m.HasBody))
            {
                var pending = new List<string>();
                foreach (var instruction in method.Body.Instructions)
                {
                    if (instruction.OpCode == OpCodes.Ldsfld && ((FieldReference)instruction.Operand).FieldType.FullName == ContextCategoryType)
                    {
                        pending.AddRange(CategoryNames((FieldReference)instruction.Operand));
                        continue;
                    }

                    if (instruction.OpCode.Code == Code.Stfld || instruction.OpCode.Code == Code.Stsfld || instruction.OpCode.Code == Code.Pop || instruction.OpCode.Code == Code.Ret
                        || instruction.OpCode.Name.StartsWith("stloc"))
                        pending.Clear();
                    if (!(instruction.Operand is MethodReference call) || (instruction.OpCode != OpCodes.Call && instruction.OpCode != OpCodes.Callvirt && instruction.OpCode != OpCodes.Newobj))
                        continue;
                    if (call.ReturnType.FullName == ContextCategoryType && call.Name.StartsWith("get_") && call.DeclaringType.FullName != ContextCategoryType)
                    {
                        pending.AddRange(Resolve(call.DeclaringType)?.Methods.Single(m => m.Name == call.Name).Body.Instructions
                            .Where(i => i.OpCode == OpCodes.Ldsfld).SelectMany(i => CategoryNames((FieldReference)i.Operand)) ?? Enumerable.Empty<string>());
                        continue;
                    }

                    if (call.DeclaringType.FullName == ContextCategoryType)
                        continue;
                    var createsView = call.Name == "CreateLayoutableView"
                        || (call.Name == ".ctor" && call.DeclaringType.Name == "LayoutableView")
                        || (call.Name == ".ctor" && method.IsConstructor && IsVisibilityController(method.DeclaringType)
                            && BaseTypes(method.DeclaringType).Any(b => b.GetElementType().FullName == call.DeclaringType.GetElementType().FullName));
                    if (createsView && pending.Count > 0)
                        categories.Add(new HashSet<string>(pending));
                    // A call that takes no category (e.g. a resource text's getter) leaves the loaded categories on the stack.
                    if (createsView || call.Parameters.Any(p => p.ParameterType.FullName == ContextCategoryType))
                        pending.Clear();
                }
            }

            return categories;
        }

        /// <summary>
        /// A category field's name, or the categories an alias field (a static field of another class) is set to.
        /// </summary>
        private static IEnumerable<string> CategoryNames(FieldReference field)
        {
            if (field.DeclaringType.FullName == ContextCategoryType)
                return new[] { field.Name };
            var initializer = Resolve(field.DeclaringType)?.Methods.SingleOrDefault(m => m.Name == ".cctor")?.Body.Instructions.ToList();
            var store = initializer?.FindIndex(i => i.OpCode == OpCodes.Stsfld && ((FieldReference)i.Operand).Name == field.Name) ?? -1;
            return store > 0 && initializer[store - 1].OpCode == OpCodes.Ldsfld ? CategoryNames((FieldReference)initializer[store - 1].Operand) : Enumerable.Empty<string>();
        }

        private static TypeDefinition Resolve(TypeReference type)
        {
            try { return type.Resolve(); } catch (AssemblyResolutionException) { return null; }
        }
    }
}
