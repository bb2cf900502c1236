using System;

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
        /// The user chosen by default (for example as attending doctor); null or empty for none.
        /// </summary>
        Guid? DefaultUserGuid { get; set; }
    }
}
