using System;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace VelnoLin.Business.SiteManagement
{
    /// <summary>
    /// The site data as the categorized configuration keeps it, once for all stations. It is kept under the
    /// identifier of <see cref="SiteConfigurationModel"/>, so the readers of that configuration (the site name
    /// written into exported images) read the site saved here. The logo is kept beside it (see
    /// <see cref="SiteManager.LogoKey"/>).
    /// </summary>
    public class SiteConfiguration : IVersionableConfiguration
    {
        /// <summary>
        /// The header layout the site has until one is saved (the one the site settings and the configuration
        /// migration fall back on).
        /// </summary>
        public const string DefaultFormat = "[NAME][CRLF][STREET][CRLF][ZIP] [CITY][CRLF][EMAIL]";

        public SiteConfiguration()
        {
            Format = DefaultFormat;
            IsFdi = true;
            FontSizeHeaderRow0 = 12;
            FontSizeHeaderRow1 = 10;
            FontSizeHeaderRow2 = 10;
            FontSizeHeaderRow3 = 10;
        }

        public string TypeIdentifier => nameof(SiteConfigurationModel);

        public string Name { get; set; }

        public string AdditionalInfo { get; set; }

        public string Street { get; set; }

        public string Zip { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string Phone { get; set; }

        public string Fax { get; set; }

        public string EMail { get; set; }

        public string WebAddress { get; set; }

        public string Format { get; set; }

        public string LogoFilename { get; set; }

        /// <summary>
        /// True if teeth are numbered after FDI, false for ADA.
        /// </summary>
        public bool IsFdi { get; set; }

        public Guid? DefaultUserGuid { get; set; }

        public string SerialNumber { get; set; }

        public double FontSizeHeaderRow0 { get; set; }

        public double FontSizeHeaderRow1 { get; set; }

        public double FontSizeHeaderRow2 { get; set; }

        public double FontSizeHeaderRow3 { get; set; }
    }
}
