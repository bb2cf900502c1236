/*
 * Reads the site configuration once at construction and keeps its two dental chart flags. The
 * flags are copied separately, and nothing here keeps them mutually exclusive.
 */
using VelnoLin.Business.SiteManagement.Contracts;

namespace Evvovik.Api.Planning.V4.Runtime.Settings
{
    public sealed class DentalInfo
    {
        internal DentalInfo(ISiteManager siteManager)
        {
            var siteModel = siteManager.LoadConfiguration();
            IsDentalChartFdi = siteModel.IsFdi;
            IsDentalChartAda = siteModel.IsAda;
        }

        public bool IsDentalChartFdi { get; private set; }
        public bool IsDentalChartAda { get; private set; }
    }
}
