using System.Net.Http;
using VelnoLin.Data.Management.Contracts;

namespace VelnoLin.Data.DeviceManagement.V3
{
    /// <summary>
    /// Factory for obtaining device service repository instances.
    /// </summary>
    public class DeviceServiceRepositoryFactory
    {
        private readonly IDataRepository _dataRepository;

        /// <summary>
        /// The constructor stores the repository exactly as passed, without checks, so every caller
        /// of GetRepository receives this one shared instance.
        /// </summary>
        public DeviceServiceRepositoryFactory(IDataRepository dataRepository) => _dataRepository = dataRepository;

        /// <summary>
        /// Retrieves the <see cref="IDataRepository"/> instance to interface with devices.
        /// </summary>
        internal IDataRepository GetRepository() => _dataRepository;
    }
}
