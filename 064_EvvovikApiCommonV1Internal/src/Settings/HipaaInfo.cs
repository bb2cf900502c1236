using VelnoLin.Business.PatientManagement.Contracts.Configuration;
using Evvovik.Api.Common.V1.CoreServices;

namespace Evvovik.Api.Common.V1.Internal.Settings
{
    /// <summary>
    /// The first API version's HIPAA information: the second version's.
    /// </summary>
    internal class HipaaInfo : V2.Internal.Settings.HipaaInfo, IHipaaInfo
    {
        public HipaaInfo(IHipaaConfigurationGateway hipaaConfigurationGateway)
            : base(hipaaConfigurationGateway)
        {
        }
    }
}
