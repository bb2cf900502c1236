using System;
using System.IO;

namespace VelnoLin.Business.SiteManagement.Contracts
{
    /// <summary>
    /// Loads and saves the site data and tells the site's dental chart notation.
    /// </summary>
    public interface ISiteManager
    {
        /// <summary>
        /// The path of the file the site data is kept in.
        /// </summary>
        string ConfigurationFilePath { get; }

        /// <summary>
        /// True if teeth are numbered after FDI.
        /// </summary>
        bool IsDentalChartFDI { get; }

        /// <summary>
        /// True if teeth are numbered after ADA.
        /// </summary>
        bool IsDentalChartADA { get; }

        /// <summary>
        /// The default user of the site, or null.
        /// </summary>
        Guid? DefaultUserGuid { get; }

        /// <summary>
        /// Reads the site data again; each call gives a fresh copy.
        /// </summary>
        ISiteModel LoadConfiguration();

        /// <summary>
        /// Saves the site data, and the logo if one is given (null keeps the stored logo).
        /// </summary>
        void SaveConfiguration(ISiteModel siteModel, Stream logo);

        /// <summary>
        /// True if the stream holds a logo image in a supported format; false for null.
        /// </summary>
        bool CheckLogo(Stream logo);
    }
}
