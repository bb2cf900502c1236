/*
 * The provisioning areas that RelatesToProvisioningTypeAttribute can assign to a class.
 */
namespace Evvovik.Business.Provisioning.Contracts
{
    public enum ProvisioningType
    {
        Common,
        SqlServer,
        RabbitMqServer,
        MediaShare,
        Server,
        Client
    }
}
