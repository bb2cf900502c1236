using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.Model.Contracts.Configuration
{
    /// <summary>
    /// Loads and stores configuration objects, either once for all stations (global) or for the
    /// current station only (station specific). A typed load gives a new T (its defaults) when nothing is stored; the TryLoad methods give null.
    /// </summary>
    public interface IOwsCategorizedConfiguration
    {
        T LoadGlobalConfigurationFor<T>() where T : class, IVersionableConfiguration;

        T LoadStationSpecificConfigurationFor<T>() where T : class, IVersionableConfiguration;

        void StoreGlobalConfigurationFor<T>(T configuration) where T : class, IVersionableConfiguration;

        void StoreStationSpecificConfigurationFor<T>(T configuration) where T : class, IVersionableConfiguration;

        /// <summary>
        /// Stores serialized data under the given key for all stations.
        /// </summary>
        void StoreGlobalConfigurationFor(Stream data, string key);

        /// <summary>
        /// Stores serialized data under the given key for the current station.
        /// </summary>
        void StoreStationSpecificConfigurationFor(Stream data, string key);

        /// <summary>
        /// The serialized data stored under the key for all stations, or null.
        /// </summary>
        Stream TryLoadGlobalConfigurationFor(string key);

        /// <summary>
        /// The serialized data stored under the key for the current station, or null.
        /// </summary>
        Stream TryLoadStationSpecificConfigurationFor(string key);

        Task<T> LoadGlobalConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration;

        Task<T> LoadStationSpecificConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration;

        Task<bool> ExistsGlobalConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration;

        Task StoreGlobalConfigurationForAsync<T>(T configuration, CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration;

        Task StoreStationSpecificConfigurationAsync<T>(T configuration, CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration;
    }
}
