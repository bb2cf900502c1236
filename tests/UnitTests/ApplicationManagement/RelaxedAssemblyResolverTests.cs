using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using VelnoLin.Fundamentals.ApplicationManagement;
using Xunit;

namespace UnitTests.ApplicationManagement
{
    public class RelaxedAssemblyResolverTests
    {
        [Fact]
        public void InstalledResolverLoadsANewerAssemblyFromAConfiguredLocation()
        {
            // A fresh name per run means no earlier probe can already be loaded in this domain or
            // clash on disk.
            var name = "ResolverProbe" + Guid.NewGuid().ToString("N");
            var directory = Path.Combine(Path.GetTempPath(), name);
            Directory.CreateDirectory(directory);

            // Written from another domain so that this domain has not loaded the probe already.
            var writer = AppDomain.CreateDomain("ProbeWriter", null, AppDomain.CurrentDomain.SetupInformation);
            // DoCallBack takes a parameterless static method, so the inputs travel through the
            // writer domain's data slots.
            writer.SetData("name", name);
            writer.SetData("directory", directory);
            writer.DoCallBack(WriteProbeAssembly);
            AppDomain.Unload(writer);

            // Locations is set before Install.
            RelaxedAssemblyResolver.Locations = directory;
            RelaxedAssemblyResolver.Install();

            // Not in the probing paths: only the resolver finds it, and it accepts a newer
            // version than the one requested.
            var loaded = Assembly.Load(name + ", Version=1.0.0.0");

            Assert.Equal(new Version(1, 2, 3, 4), loaded.GetName().Version);
            Assert.Equal(Path.Combine(directory, name + ".dll"), loaded.Location);
        }

        [Fact]
        public void InstalledResolverLoadsASatelliteAssemblyFromItsCultureFolder()
        {
            // The ".resources" suffix gives the probe a satellite assembly name.
            var name = "ResolverProbe" + Guid.NewGuid().ToString("N") + ".resources";
            var directory = Path.Combine(Path.GetTempPath(), name);
            Directory.CreateDirectory(Path.Combine(directory, "de"));

            var writer = AppDomain.CreateDomain("ProbeWriter", null, AppDomain.CurrentDomain.SetupInformation);
            writer.SetData("name", name);
            writer.SetData("directory", Path.Combine(directory, "de"));
            writer.SetData("culture", "de");
            writer.DoCallBack(WriteProbeAssembly);
            AppDomain.Unload(writer);

            RelaxedAssemblyResolver.Locations = directory + "/*";
            RelaxedAssemblyResolver.Install();

            var loaded = Assembly.Load(name + ", Version=1.0.0.0, Culture=de");

            Assert.Equal(Path.Combine(directory, "de", name + ".dll"), loaded.Location);
        }

        private static void WriteProbeAssembly()
        {
            var name = (string)AppDomain.CurrentDomain.GetData("name");
            var directory = (string)AppDomain.CurrentDomain.GetData("directory");
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(
                new AssemblyName(name) { Version = new Version(1, 2, 3, 4), CultureName = (string)AppDomain.CurrentDomain.GetData("culture") }, AssemblyBuilderAccess.Save, directory);
            builder.DefineDynamicModule(name, name + ".dll").DefineType("Probe", TypeAttributes.Public).CreateType();
            builder.Save(name + ".dll");
        }
    }
}
