using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace VelnoLin.Business.SiteManagement.Contracts
{
    /// <summary>
    /// The site (practice or clinic) data: address, logo and the defaults of the site.
    /// </summary>
    public interface ISiteModel
    {
        string Name { get; set; }

        string AdditionalInfo { get; set; }

        string Street { get; set; }

        string Zip { get; set; }

        string City { get; set; }

        string Country { get; set; }

        string Phone { get; set; }

        string Fax { get; set; }

        string EMail { get; set; }

        string WebAddress { get; set; }

        /// <summary>
        /// The template of the site header printed on reports.
        /// </summary>
        string Format { get; set; }

        /// <summary>
        /// The name of the site's logo file.
        /// </summary>
        string LogoFilename { get; set; }

        /// <summary>
        /// True if teeth are numbered after FDI; the opposite of <see cref="IsAda"/>.
        /// </summary>
        bool IsFdi { get; set; }

        /// <summary>
        /// True if teeth are numbered after ADA; the opposite of <see cref="IsFdi"/>.
        /// </summary>
        bool IsAda { get; set; }

        /// <summary>
        /// The user chosen by default (for example as attending doctor); null or empty for none.
        /// </summary>
        Guid? DefaultUserGuid { get; set; }

        /// <summary>
        /// The serial number of the installation (SERIALNUMBER= of the setup call).
        /// </summary>
        string SerialNumber { get; set; }

        /// <summary>
        /// The site's logo, loaded from <see cref="LogoFilename"/>; null when there is none. Setting
        /// null drops the loaded logo.
        /// </summary>
        BitmapSource Logo { get; set; }

        /// <summary>The stored logo's bytes (for copying the logo file), or null.</summary>
        System.IO.MemoryStream LogoStream { get; }

        /// <summary>
        /// The lines of the report header as <see cref="Format"/> lays them out: the site name first,
        /// then three address columns of three lines each.
        /// </summary>
        IEnumerable<string> FormattedSiteInfo { get; }

        /// <summary>The font sizes of the four rows of the report header.</summary>
        double FontSizeHeaderRow0 { get; set; }

        double FontSizeHeaderRow1 { get; set; }

        double FontSizeHeaderRow2 { get; set; }

        double FontSizeHeaderRow3 { get; set; }
    }
}
