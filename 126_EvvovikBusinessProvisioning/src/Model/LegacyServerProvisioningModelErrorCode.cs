/*
 * Error codes for the legacy server provisioning model, numbered 1 to 4;
 * UnsupportedPreviousVersion is 2 here but 3 in the client codes.
 */
namespace Evvovik.Business.Provisioning.Model
{
    public static class LegacyServerProvisioningModelErrorCode
    {
        public const int UpdateServerModelFailed = 1;

        public const int UnsupportedPreviousVersion = 2;

        public const int RetrievingServerProvisioningRecordFailed = 3;

        public const int UnsupportedDatabaseSystem = 4;
    }
}
