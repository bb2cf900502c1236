/*
 * Defers asking the container for the HIPAA configuration gateway until Gateway is first read,
 * then hands back that cached instance on later reads.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;

namespace SIDEXISNG
{
    public class HipaaConfigurationGatewayResolver
    {
        private readonly IOwsContainer _container;
        private IHipaaConfigurationGateway _gateway;

        public HipaaConfigurationGatewayResolver(IOwsContainer container)
        {
            _container = container;
        }

        public IHipaaConfigurationGateway Gateway
        {
            get
            {
                // If Resolve returns null, nothing is cached, so the container is asked again on
                // the next read.
                if(_gateway == null)
                {
                    _gateway = _container.Resolve<IHipaaConfigurationGateway>();
                }

                return _gateway;
            }
        }
    }
}
