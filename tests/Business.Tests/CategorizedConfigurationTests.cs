using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Evvovik.Sidexis.Business.Common.Configuration.SidexisStartup;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Startup;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Infrastructure.Core.Exceptions;
using Xunit;

namespace Business.Tests
{
    public class CategorizedConfigurationTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own directory under the temp path, so tests never share
        /// stored files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "CategorizedConfigurationTests", Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Recursive delete, because stores leave files and subdirectories under the root.
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }

        /// <summary>
        /// Every call builds a new instance over the same root, so two instances see each other's
        /// files the way two processes would.
        /// </summary>
        private OwsCategorizedConfiguration CreateConfiguration(string station = "STATION-A")
        {
            return new OwsCategorizedConfiguration(new CachingHelper<IVersionableConfiguration>(null), null, _root, station);
        }

        [Fact]
        public void StartupConfigurationSavedThroughItsProviderIsLoadedAgainByANewProcess()
        {
            new SidexisStartupConfigurationProvider(CreateConfiguration())
                .SaveConfiguration(new SidexisStartupConfiguration { InitializePlanningApiV5 = false });

            // The load uses a second instance, so the value can only come from what was stored,
            // not from the first instance's cache.
            var loaded = new SidexisStartupConfigurationProvider(CreateConfiguration()).LoadConfiguration();

            Assert.False(loaded.InitializePlanningApiV5);
        }

        [Fact]
        public void GlobalAndStationSpecificEntriesAreKeptApart()
        {
            var stationA = CreateConfiguration("STATION-A");
            var stationB = CreateConfiguration("STATION-B");
            stationA.StoreGlobalConfigurationFor(new SlidaConfiguration { Receiver = "global" });
            stationA.StoreStationSpecificConfigurationFor(new SlidaConfiguration { Receiver = "station A" });
            stationA.StoreStationSpecificConfigurationFor(new MemoryStream(new byte[] { 1, 2, 3 }), "layout");

            Assert.Equal("global", stationA.LoadGlobalConfigurationFor<SlidaConfiguration>().Receiver);
            Assert.Equal("station A", stationA.LoadStationSpecificConfigurationFor<SlidaConfiguration>().Receiver);
            Assert.Equal("global", stationB.LoadGlobalConfigurationFor<SlidaConfiguration>().Receiver);
            // Station B never stored a station-specific entry, yet the typed load still returns an
            // object, with Receiver left null.
            Assert.Null(stationB.LoadStationSpecificConfigurationFor<SlidaConfiguration>().Receiver);
            Assert.Equal(new byte[] { 1, 2, 3 }, ((MemoryStream)stationA.TryLoadStationSpecificConfigurationFor("layout")).ToArray());
            // Named stream loads return null when nothing was stored under that name in that
            // scope.
            Assert.Null(stationA.TryLoadGlobalConfigurationFor("layout"));
            Assert.Null(stationB.TryLoadStationSpecificConfigurationFor("layout"));
        }

        [Fact]
        public async Task AConfigurationNeverStoredLoadsAsItsDefaultsAndDoesNotExist()
        {
            var configuration = CreateConfiguration();

            var loaded = configuration.LoadGlobalConfigurationFor<SlidaConfiguration>();

            // A configuration that was never stored still loads as a new object with its defaults,
            // e.g. IsSlidaEnabled true.
            Assert.NotNull(loaded);
            Assert.True(loaded.IsSlidaEnabled);
            // Loading defaults does not create the entry; it exists only after the explicit store
            // below.
            Assert.False(await configuration.ExistsGlobalConfigurationForAsync<SlidaConfiguration>());
            await configuration.StoreGlobalConfigurationForAsync(loaded);
            Assert.True(await configuration.ExistsGlobalConfigurationForAsync<SlidaConfiguration>());
        }

        [Fact]
        public async Task AnOlderVersionStoredUnderTheSameTypeIdentifierIsReadByTheCurrentClassWithDefaultsForNewMembers()
        {
            var configuration = CreateConfiguration();
            // The V1 class is stored, then read back as the current class.
            configuration.StoreStationSpecificConfigurationFor(new SlidaConfiguration_V1 { Receiver = "partner", SingleOrderAccept = true });

            var current = await configuration.LoadStationSpecificConfigurationForAsync<SlidaConfiguration>();

            Assert.Equal("partner", current.Receiver);
            Assert.True(current.SingleOrderAccept);
            // Members that V1 lacks take the current class defaults.
            Assert.True(current.IsSlidaEnabled);
            Assert.False(current.IsUserEdited);
        }

        [Fact]
        public void AChangeStoredByAnotherProcessIsSeenByTheNextLoad()
        {
            var reader = CreateConfiguration();
            reader.StoreGlobalConfigurationFor(new SlidaConfiguration { Receiver = "first" });
            Assert.Equal("first", reader.LoadGlobalConfigurationFor<SlidaConfiguration>().Receiver);

            // The store comes from a separate instance; the reader must not keep returning
            // "first".
            CreateConfiguration().StoreGlobalConfigurationFor(new SlidaConfiguration { Receiver = "second, longer" });

            Assert.Equal("second, longer", reader.LoadGlobalConfigurationFor<SlidaConfiguration>().Receiver);
        }

        [Fact]
        public void UnreadableStoredDataThrowsAConfigurationError()
        {
            var configuration = CreateConfiguration();
            // The stream is stored under the name SlidaConfiguration, so the typed load below
            // reads these raw bytes.
            configuration.StoreStationSpecificConfigurationFor(new MemoryStream(Encoding.UTF8.GetBytes("not a configuration")), "SlidaConfiguration");

            Assert.Throws<OwsConfigurationErrorsException>(() => configuration.LoadStationSpecificConfigurationFor<SlidaConfiguration>());
        }

        [Fact]
        public void AConfigurationRequiringASignatureIsNotLoadedWithoutOne()
        {
            var configuration = CreateConfiguration();
            configuration.StoreGlobalConfigurationFor(new SignedTestConfiguration { Value = "unsigned" });

            // Without a signature, the load yields null rather than the stored value.
            Assert.Null(configuration.LoadGlobalConfigurationFor<SignedTestConfiguration>());
        }

        [RequiresSignature("Test[Issuer]")]
        public class SignedTestConfiguration : IVersionableConfiguration
        {
            public string Value { get; set; }

            public string TypeIdentifier => "SignedTestConfiguration";
        }
    }
}
