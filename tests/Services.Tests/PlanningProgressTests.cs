using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Evvovik.Api.Planning.Progress;
using VelnoLin.Tools.Extensions.Runtime;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// Part 085 (the planning extension's load progress) and the assembly resolver that its second application domain
    /// hands its AssemblyResolve event on to.
    /// </summary>
    public class PlanningProgressTests
    {
        [Fact]
        public void ProgressViewModel_ShowsLoadingTextsFromItsResources()
        {
            var viewModel = new LoadNorvalinProgressViewModel();

            Assert.Equal("Loading Norvalin Suite...", viewModel.Message);
            Assert.Equal("This can take a moment. Please wait.", viewModel.Hint);
        }

        [Fact]
        public void Resolver_LoadsAssemblyFromRegisteredProbingPath()
        {
            var folder = NewTempFolder();
            var name = SaveSampleAssembly(folder);
            var resolver = ExternalAssemblyResolver.Instance;

            // The sample's name is new, so until its folder is registered the singleton resolver
            // has nothing to answer with and returns null.
            Assert.Null(resolver.OnAssemblyResolve(null, new ResolveEventArgs(name + ", Version=0.0.0.0")));

            resolver.AddProbingPath(folder);
            // The request carries Version and Culture, yet the file is found under the simple name
            // plus ".dll" in the registered folder.
            var assembly = resolver.OnAssemblyResolve(null, new ResolveEventArgs(name + ", Version=0.0.0.0, Culture=neutral"));

            Assert.NotNull(assembly);
            Assert.Equal(name, assembly.GetName().Name);
            Assert.Equal(Path.Combine(folder, name + ".dll"), assembly.Location);
        }

        [Fact]
        public void Resolver_LoadsRegisteredAssemblyFileOutsideProbingPaths()
        {
            var folder = NewTempFolder();
            var name = SaveSampleAssembly(folder);
            var resolver = ExternalAssemblyResolver.Instance;

            resolver.AddProbingAssembly(Path.Combine(folder, name + ".dll"));
            var assembly = resolver.OnAssemblyResolve(null, new ResolveEventArgs(name));

            Assert.Equal(name, assembly.GetName().Name);
            // Registering a single file does not add its folder to the probing paths.
            Assert.DoesNotContain(folder, resolver.ProbingPaths);
        }

        [Fact]
        public void Resolver_RejectsEmptyProbingPath()
        {
            // Whitespace counts as empty; a null file path is rejected with the same exception
            // type.
            Assert.Throws<ArgumentException>(() => ExternalAssemblyResolver.Instance.AddProbingPath(" "));
            Assert.Throws<ArgumentException>(() => ExternalAssemblyResolver.Instance.AddProbingAssembly(null));
        }

        private static string NewTempFolder()
        {
            // A fresh folder per call keeps tests apart, because the resolver is one shared
            // instance whose registrations persist across tests.
            var folder = Path.Combine(Path.GetTempPath(), "probe-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes a small assembly of a fresh name into <paramref name="folder"/>, so no loaded assembly answers for it.
        /// </summary>
        private static string SaveSampleAssembly(string folder)
        {
            var name = "ProbeSample" + Guid.NewGuid().ToString("N");
            // AssemblyBuilderAccess.Save with a directory makes the later Save write the file into
            // the folder.
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, folder);
            var module = builder.DefineDynamicModule(name, name + ".dll");
            module.DefineType(name + ".Sample", TypeAttributes.Public).CreateType();
            builder.Save(name + ".dll");
            return name;
        }
    }
}
