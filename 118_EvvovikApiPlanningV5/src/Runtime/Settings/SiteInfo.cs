using System.Windows.Media.Imaging;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core;

namespace Evvovik.Api.Planning.V5.Runtime.Settings
{
    /// <summary>
    /// POCO class to hold the site information.
    /// </summary>
    public sealed class SiteInfo
    {
        /// <summary>
        /// Every field is readonly, and no constructor or assignment is shown in this class, so the
        /// values cannot change after the instance is built. Any of these strings may be null or
        /// empty when a setting is not filled in.
        /// </summary>
        private readonly string _name;
        private readonly string _additionalInfo;
        private readonly string _street;
        private readonly string _zip;
        private readonly string _city;
        private readonly string _country;
        private readonly string _phone;
        private readonly string _fax;
        private readonly string _email;
        private readonly string _webAddress;
        /// <summary>
        /// Format is kept alongside FormattedInfo, and no code here derives one from the other. A
        /// consumer should read FormattedInfo for display and should not rebuild it from Format.
        /// </summary>
        private readonly string _format;
        /// <summary>
        /// This holds the site's combined information as a single string. A change to any separate
        /// field after construction will not update it.
        /// </summary>
        private readonly string _formattedInfo;
        /// <summary>
        /// The logo is a WPF BitmapSource, which has thread affinity unless it has been frozen. A
        /// caller on another thread should therefore check IsFrozen before using it.
        /// </summary>
        private readonly BitmapSource _logo;

        internal SiteInfo(ISiteManager siteManager)
        {
            var siteModel = siteManager.LoadConfiguration();
            // Missing text values become empty strings, so consumers need no null checks; Logo can
            // still be null.
            _name = siteModel.Name ?? string.Empty;
            _additionalInfo = siteModel.AdditionalInfo ?? string.Empty;
            _street = siteModel.Street ?? string.Empty;
            _zip = siteModel.Zip ?? string.Empty;
            _city = siteModel.City ?? string.Empty;
            _country = siteModel.Country ?? string.Empty;
            _phone = siteModel.Phone ?? string.Empty;
            _fax = siteModel.Fax ?? string.Empty;
            _email = siteModel.EMail ?? string.Empty;
            _webAddress = siteModel.WebAddress ?? string.Empty;
            _format = siteModel.Format ?? string.Empty;
            // Each line is followed by CRLF, including the last.
            _formattedInfo = System.Linq.Enumerable.Aggregate(siteModel.FormattedSiteInfo, string.Empty, (a, b) => a + b + "\r\n");
            _logo = siteModel.Logo;
        }

        /// <summary>
        /// Gets the name of the site as per the information in Sidexis settings.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Additional info for the the site.
        /// </summary>
        public string AdditionalInfo
        {
            get
            {
                return _additionalInfo;
            }
        }

        /// <summary>
        /// Address (street) of the site.
        /// </summary>
        public string Street
        {
            get
            {
                return _street;
            }
        }

        /// <summary>
        /// Address (ZIP code) of the site.
        /// </summary>
        public string Zip
        {
            get
            {
                return _zip;
            }
        }

        /// <summary>
        /// Address (city) of the site.
        /// </summary>
        public string City
        {
            get
            {
                return _city;
            }
        }

        /// <summary>
        /// Gets the country of the site.
        /// </summary>
        public string Country
        {
            get
            {
                return _country;
            }
        }

        /// <summary>
        /// Gets the phone number of the site.
        /// </summary>
        public string Phone
        {
            get
            {
                return _phone;
            }
        }

        /// <summary>
        /// Gets the fax number of the site.
        /// </summary>
        public string Fax
        {
            get
            {
                return _fax;
            }
        }

        /// <summary>
        /// Gets the email address of the site.
        /// </summary>
        public string EMail
        {
            get
            {
                return _email;
            }
        }

        /// <summary>
        /// Gets the www address of the site.
        /// </summary>
        public string WebAddress
        {
            get
            {
                return _webAddress;
            }
        }

        /// <summary>
        /// Gets the format of the site.
        /// </summary>
        public string Format
        {
            get
            {
                return _format;
            }
        }

        /// <summary>
        /// Gets the combined information of the site.
        /// </summary>
        public string FormattedInfo
        {
            get
            {
                return _formattedInfo;
            }
        }

        /// <summary>
        /// Gets the logo of the site.
        /// </summary>
        public BitmapSource Logo
        {
            get
            {
                return _logo;
            }
        }
    }
}
