using VelnoLin.Business.SiteManagement.Contracts;
using Evvovik.Api.Common.V1.CoreServices;

namespace Evvovik.Api.Common.V1.Internal.Settings
{
    /// <summary>
    /// The first API version's dental notation information: the second version's.
    /// </summary>
    internal class DentalInfo : V2.Internal.Settings.DentalInfo, IDentalInfo
    {
        public DentalInfo(ISiteManager siteManager)
            : base(siteManager)
        {
        }
    }
}
