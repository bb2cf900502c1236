using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Api.Common.V1.Settings;

namespace Evvovik.Api.Common.V1.Internal.Settings
{
    /// <summary>
    /// The first API version's settings gateway: the second version's.
    /// </summary>
    internal class SettingsGateway : V2.Internal.Settings.SettingsGateway, ISettingsGateway
    {
        public SettingsGateway(IOwsCategorizedConfiguration owsCategorizedConfiguration, CategorizedConfigurationSerializer serializer)
            : base(owsCategorizedConfiguration, serializer)
        {
        }
    }
}
