/*
 * Error codes for the client provisioning model, numbered 1 to 5. The same numbers mean different
 * things in LegacyServerProvisioningModelErrorCode, so a code can only be read together with its
 * class.
 */
namespace Evvovik.Business.Provisioning.Model
{
    public static class ClientProvisioningModelErrorCode
    {
        public const int UpdateClientModelFailed = 1;

        public const int MigrationDetectionConflictBetweenClientAndServer = 2;

        public const int UnsupportedPreviousVersion = 3;

        public const int RetrievingClientProvisioningRecordFailed = 4;

        public const int UnsupportedDatabaseSystem = 5;
    }
}
