using System;
using System.IO;
using System.Linq;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Business.SiteManagement
{
    /// <summary>
    /// Keeps the site data in the categorized configuration, once for all stations (<see cref="SiteConfiguration"/>),
    /// and the site's logo beside it under <see cref="LogoKey"/>. After the site data was saved the
    /// <see cref="SiteConfigurationChangedEvent"/> is published.
    /// </summary>
    public class SiteManager : ISiteManager
    {
        /// <summary>
        /// The key the logo's bytes are kept under (an empty entry: the logo was removed).
        /// </summary>
        public const string LogoKey = "SiteLogo";

        // The headers of the image formats the logo may have (those the site settings offer to choose).
        private static readonly byte[][] LogoHeaders =
        {
            new byte[] { 0xFF, 0xD8, 0xFF },                               // JPEG
            new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, // PNG
            new byte[] { 0x47, 0x49, 0x46, 0x38, 0x37, 0x61 },             // GIF87a
            new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61 },             // GIF89a
            new byte[] { 0x42, 0x4D },                                     // BMP
            new byte[] { 0x49, 0x49, 0x2A, 0x00 },                         // TIFF, little endian
            new byte[] { 0x4D, 0x4D, 0x00, 0x2A }                          // TIFF, big endian
        };

        private readonly Func<IOwsCategorizedConfiguration> _configuration;
        private readonly IOwsEventAggregator _eventAggregator;

        public SiteManager(IOwsCategorizedConfiguration configuration, IOwsEventAggregator eventAggregator)
            : this(() => configuration, eventAggregator, DefaultConfigurationFilePath)
        {
        }

        /// <summary>
        /// The configuration is taken when first used.
        /// </summary>
        internal SiteManager(Func<IOwsCategorizedConfiguration> configuration, IOwsEventAggregator eventAggregator, string configurationFilePath)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _eventAggregator = eventAggregator;
            ConfigurationFilePath = configurationFilePath;
        }

        /// <summary>
        /// The file the station's categorized configuration keeps the site data in (its global entry of the
        /// site configuration).
        /// </summary>
        internal static string DefaultConfigurationFilePath =>
            Path.Combine(OwsCategorizedConfiguration.DefaultRootFolder, "Global", new SiteConfiguration().TypeIdentifier + ".xml");

        public string ConfigurationFilePath { get; }

        public bool IsDentalChartFDI => LoadStoredConfiguration().IsFdi;

        public bool IsDentalChartADA => !IsDentalChartFDI;

        /// <summary>
        /// The stored default user; null when none is set (also for an empty Guid).
        /// </summary>
        public Guid? DefaultUserGuid
        {
            get
            {
                var defaultUserGuid = LoadStoredConfiguration().DefaultUserGuid;
                return defaultUserGuid == Guid.Empty ? null : defaultUserGuid;
            }
        }

        private IOwsCategorizedConfiguration Configuration => _configuration() ?? throw new InvalidOperationException("No categorized configuration is available.");

        public ISiteModel LoadConfiguration()
        {
            // The configuration hands every caller the same loaded object, so the model takes a copy of it.
            return new SiteModel(LoadStoredConfiguration(), LoadLogo());
        }

        /// <summary>
        /// Stores the site data. A readable logo stream is stored whole (from its start if it can seek; the
        /// stream stays open); a null or closed one keeps the stored logo, unless the model's logo was set to
        /// null, which removes the stored logo and its file name.
        /// </summary>
        public void SaveConfiguration(ISiteModel siteModel, Stream logo)
        {
            if (siteModel == null) throw new ArgumentNullException(nameof(siteModel));

            Store(ToConfiguration(siteModel), logo, siteModel is SiteModel model && model.IsLogoDropped);
        }

        /// <summary>
        /// Stores the site data and the logo (see <see cref="SaveConfiguration"/>); isLogoRemoved: the model's
        /// logo was set to null.
        /// </summary>
        internal void Store(SiteConfiguration configuration, Stream logo, bool isLogoRemoved)
        {
            var logoData = ReadLogo(logo);

            if (logoData != null)
            {
                Configuration.StoreGlobalConfigurationFor(new MemoryStream(logoData, false), LogoKey);
            }
            else if (isLogoRemoved)
            {
                configuration.LogoFilename = null;
                Configuration.StoreGlobalConfigurationFor(new MemoryStream(new byte[0], false), LogoKey);
            }

            Configuration.StoreGlobalConfigurationFor(configuration);

            _eventAggregator?.GetEvent<SiteConfigurationChangedEvent>().Publish(new ConfigurationChangedArgs());
        }

        /// <summary>
        /// True if the stream starts like a JPEG, PNG, GIF, BMP or TIFF image. The stream must be readable and
        /// seekable; its position is kept.
        /// </summary>
        public bool CheckLogo(Stream logo)
        {
            if (logo == null || !logo.CanRead || !logo.CanSeek)
            {
                return false;
            }

            var position = logo.Position;
            try
            {
                logo.Position = 0;
                var header = new byte[LogoHeaders.Max(h => h.Length)];
                var length = 0;
                int read;
                while (length < header.Length && (read = logo.Read(header, length, header.Length - length)) > 0)
                {
                    length += read;
                }

                return LogoHeaders.Any(h => h.Length <= length && h.SequenceEqual(header.Take(h.Length)));
            }
            finally
            {
                logo.Position = position;
            }
        }

        internal SiteConfiguration LoadStoredConfiguration()
        {
            return Configuration.LoadGlobalConfigurationFor<SiteConfiguration>() ?? new SiteConfiguration();
        }

        /// <summary>
        /// The stored logo's bytes; null when none is stored (an empty entry: removed).
        /// </summary>
        internal byte[] LoadLogo()
        {
            using (var stream = Configuration.TryLoadGlobalConfigurationFor(LogoKey))
            {
                var data = stream != null ? ReadAll(stream) : null;
                return data != null && data.Length > 0 ? data : null;
            }
        }

        private static byte[] ReadLogo(Stream logo)
        {
            if (logo == null || !logo.CanRead)
            {
                return null;
            }

            if (!logo.CanSeek)
            {
                return ReadAll(logo);
            }

            var position = logo.Position;
            logo.Position = 0;
            try
            {
                return ReadAll(logo);
            }
            finally
            {
                logo.Position = position;
            }
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        private static SiteConfiguration ToConfiguration(ISiteModel siteModel)
        {
            return new SiteConfiguration
            {
                Name = siteModel.Name,
                AdditionalInfo = siteModel.AdditionalInfo,
                Street = siteModel.Street,
                Zip = siteModel.Zip,
                City = siteModel.City,
                Country = siteModel.Country,
                Phone = siteModel.Phone,
                Fax = siteModel.Fax,
                EMail = siteModel.EMail,
                WebAddress = siteModel.WebAddress,
                Format = siteModel.Format,
                LogoFilename = siteModel.LogoFilename,
                IsFdi = siteModel.IsFdi,
                DefaultUserGuid = siteModel.DefaultUserGuid,
                SerialNumber = siteModel.SerialNumber,
                FontSizeHeaderRow0 = siteModel.FontSizeHeaderRow0,
                FontSizeHeaderRow1 = siteModel.FontSizeHeaderRow1,
                FontSizeHeaderRow2 = siteModel.FontSizeHeaderRow2,
                FontSizeHeaderRow3 = siteModel.FontSizeHeaderRow3
            };
        }
    }
}
