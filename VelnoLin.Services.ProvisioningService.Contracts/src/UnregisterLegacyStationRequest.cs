using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Services.ProvisioningService.Contracts
{
    /// <summary>
    /// Removes a station from the legacy database; the server is the master station. The wizard
    /// gives the legacy database directly; the station commands leave it to the service
    /// (DatabaseDescriptor null).
    /// </summary>
    public class UnregisterLegacyStationRequest
    {
        public UnregisterLegacyStationRequest()
        {
        }

        public UnregisterLegacyStationRequest(DatabaseDescriptor databaseDescriptor, string stationName, bool isMasterStation)
        {
            DatabaseDescriptor = databaseDescriptor;
            StationName = stationName;
            IsMasterStation = isMasterStation;
        }

        public UnregisterLegacyStationRequest(bool isMasterStation, string stationName)
            : this(null, stationName, isMasterStation)
        {
        }

        public DatabaseDescriptor DatabaseDescriptor { get; set; }

        public string StationName { get; set; }

        public bool IsMasterStation { get; set; }
    }
}
