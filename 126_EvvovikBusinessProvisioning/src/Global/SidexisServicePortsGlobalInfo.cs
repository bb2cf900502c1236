/*
 * Default port numbers. The six service ports run consecutively from 42927 to 42932, and the
 * database and the two multicast defaults use separate values.
 */
namespace Evvovik.Business.Provisioning.Global
{
    public static class SidexisServicePortsGlobalInfo
    {
        public const int DefaultServicePort = 42927;
        public const int DefaultServiceSslPort = 42928;
        public const int DefaultSecureAppServicesSslPort = 42929;
        public const int DefaultSecuredDataServicesPort = 42930;
        public const int DefaultHighSecuredAppServicesPort = 42931;
        public const int DefaultRabbitMqServicePort = 42932;
        public const int DefaultServiceDiscoveryMultiCastPort = 9050;
        public const int DefaultServiceRegistrationMultiCastPort = 2222;
        public const int DefaultDbPort = 42916;
    }
}
