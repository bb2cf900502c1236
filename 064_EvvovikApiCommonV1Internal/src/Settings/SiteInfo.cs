using VelnoLin.Business.SiteManagement.Contracts;
using Evvovik.Api.Common.V1.CoreServices;

namespace Evvovik.Api.Common.V1.Internal.Settings
{
    /// <summary>
    /// The first API version's site information: the second version's.
    /// </summary>
    internal class SiteInfo : V2.Internal.Settings.SiteInfo, ISiteInfo
    {
        public SiteInfo(ISiteManager siteManager)
            : base(siteManager)
        {
        }
    }
}
