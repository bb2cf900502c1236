using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using VelnoLin.Business.SiteManagement.Contracts;

namespace VelnoLin.Business.SiteManagement
{
    /// <summary>
    /// A copy of the site data that the site manager loaded; changes are kept by
    /// <see cref="ISiteManager.SaveConfiguration"/>.
    /// </summary>
    internal sealed class SiteModel : ISiteModel
    {
        private byte[] _logoData;
        // Kept as object, so the model is usable where the WPF imaging types are not (only Logo needs them).
        private object _logo;

        public SiteModel(SiteConfiguration configuration, byte[] logoData)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));

            Name = configuration.Name;
            AdditionalInfo = configuration.AdditionalInfo;
            Street = configuration.Street;
            Zip = configuration.Zip;
            City = configuration.City;
            Country = configuration.Country;
            Phone = configuration.Phone;
            Fax = configuration.Fax;
            EMail = configuration.EMail;
            WebAddress = configuration.WebAddress;
            Format = configuration.Format;
            LogoFilename = configuration.LogoFilename;
            IsFdi = configuration.IsFdi;
            DefaultUserGuid = configuration.DefaultUserGuid;
            SerialNumber = configuration.SerialNumber;
            FontSizeHeaderRow0 = configuration.FontSizeHeaderRow0;
            FontSizeHeaderRow1 = configuration.FontSizeHeaderRow1;
            FontSizeHeaderRow2 = configuration.FontSizeHeaderRow2;
            FontSizeHeaderRow3 = configuration.FontSizeHeaderRow3;
            _logoData = logoData != null && logoData.Length > 0 ? logoData : null;
        }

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

        public bool IsFdi { get; set; }

        public bool IsAda
        {
            get => !IsFdi;
            set => IsFdi = !value;
        }

        public Guid? DefaultUserGuid { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>
        /// The stored logo, decoded on first read; null when there is none or it cannot be decoded. Setting null
        /// drops the logo, and saving the model then removes the stored one.
        /// </summary>
        public BitmapSource Logo
        {
            get
            {
                if (_logo == null && _logoData != null)
                {
                    try
                    {
                        using (var stream = new MemoryStream(_logoData, false))
                        {
                            _logo = stream.LoadBitmapImageWithoutClosingStream();
                        }
                    }
                    catch (Exception exception) when (exception is NotSupportedException || exception is IOException || exception is InvalidOperationException || exception is ArgumentException)
                    {
                        return null;
                    }
                }

                return (BitmapSource)_logo;
            }
            set
            {
                _logo = value;
                if (value == null)
                {
                    _logoData = null;
                    IsLogoDropped = true;
                }
            }
        }

        /// <summary>
        /// The stored logo's bytes (for copying the logo file), or null.
        /// </summary>
        public MemoryStream LogoStream => _logoData != null ? new MemoryStream(_logoData, false) : null;

        /// <summary>
        /// True after the logo was set to null.
        /// </summary>
        internal bool IsLogoDropped { get; private set; }

        public IEnumerable<string> FormattedSiteInfo => new SiteFormatter(this).ParseFormat().ToList();

        public double FontSizeHeaderRow0 { get; set; }

        public double FontSizeHeaderRow1 { get; set; }

        public double FontSizeHeaderRow2 { get; set; }

        public double FontSizeHeaderRow3 { get; set; }
    }
}
