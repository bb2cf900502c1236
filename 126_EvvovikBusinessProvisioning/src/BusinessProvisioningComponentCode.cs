/*
 * Integer codes for the four provisioning models: server and client, each with one code for
 * provisioning and one for unprovisioning.
 */
namespace Evvovik.Business.Provisioning
{
    public static class BusinessProvisioningComponentCode
    {
        public const int ServerProvisioningModel = 1;
        public const int ClientProvisioningModel = 2;
        public const int ServerUnprovisioningModel = 3;
        public const int ClientUnprovisioningModel = 4;
    }
}
