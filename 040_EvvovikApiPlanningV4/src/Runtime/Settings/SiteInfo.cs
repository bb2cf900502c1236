/*
 * Copies the site's address and contact details, display format, formatted info lines and logo
 * from the configuration, which is loaded once at construction. Every null text field becomes an
 * empty string, so callers need no null checks on them.
 */
using System.Linq;
using System.Windows.Media.Imaging;
using VelnoLin.Business.SiteManagement.Contracts;

namespace Evvovik.Api.Planning.V4.Runtime.Settings
{
    public sealed class SiteInfo
    {
        internal SiteInfo(ISiteManager siteManager)
        {
            var siteModel = siteManager.LoadConfiguration();
            Name = siteModel.Name ?? string.Empty;
            AdditionalInfo = siteModel.AdditionalInfo ?? string.Empty;
            Street = siteModel.Street ?? string.Empty;
            Zip = siteModel.Zip ?? string.Empty;
            City = siteModel.City ?? string.Empty;
            Country = siteModel.Country ?? string.Empty;
            Phone = siteModel.Phone ?? string.Empty;
            Fax = siteModel.Fax ?? string.Empty;
            EMail = siteModel.EMail ?? string.Empty;
            WebAddress = siteModel.WebAddress ?? string.Empty;
            Format = siteModel.Format ?? string.Empty;
            // Each line gets "\r\n" appended, so ["A", "B"] becomes "A\r\nB\r\n" and an empty
            // sequence gives an empty string; a null sequence throws.
            FormattedInfo = siteModel.FormattedSiteInfo.Aggregate(string.Empty, (a, b) => a + b + "\r\n");
            // Stored as given, without the empty default that the text fields get.
            Logo = siteModel.Logo;
        }

        public string Name { get; private set; }
        public string AdditionalInfo { get; private set; }
        public string Street { get; private set; }
        public string Zip { get; private set; }
        public string City { get; private set; }
        public string Country { get; private set; }
        public string Phone { get; private set; }
        public string Fax { get; private set; }
        public string EMail { get; private set; }
        public string WebAddress { get; private set; }
        public string Format { get; private set; }
        public string FormattedInfo { get; private set; }
        public BitmapSource Logo { get; private set; }
    }
}
