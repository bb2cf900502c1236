using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Services.ProvisioningService.Contracts
{
    /// <summary>
    /// Registers a station in the legacy database with its local and UNC media (PDATA) path.
    /// The wizard gives the legacy database directly; the station commands leave it to the
    /// service (DatabaseDescriptor null).
    /// </summary>
    public class RegisterLegacyStationRequest
    {
        public RegisterLegacyStationRequest()
        {
        }

        public RegisterLegacyStationRequest(DatabaseDescriptor databaseDescriptor, string stationName, string dataPath, string masterDataPath)
        {
            DatabaseDescriptor = databaseDescriptor;
            StationName = stationName;
            DataPath = dataPath;
            MasterDataPath = masterDataPath;
        }

        public RegisterLegacyStationRequest(string stationName, string dataPath, string masterDataPath)
            : this(null, stationName, dataPath, masterDataPath)
        {
        }

        public DatabaseDescriptor DatabaseDescriptor { get; set; }

        public string StationName { get; set; }

        public string DataPath { get; set; }

        /// <summary>
        /// The UNC path of the media folder; may be null.
        /// </summary>
        public string MasterDataPath { get; set; }
    }
}
