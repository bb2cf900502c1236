using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Types;
using Evvovik.Export.Resources.Properties;
using Evvovik.Presentation.Export.EMailExport;
using Evvovik.Presentation.Export.RasterImageExport;

namespace Evvovik.Presentation.Export.Configuration
{
    /// <summary>
    /// Holds the output profiles shared by all stations (global configuration) and the choices a
    /// profile can take. The export formats are those of the 2D raster exporters.
    /// </summary>
    public class ExportProfilesConfigModel : NotifyPropertyChangedBase, IExportProfilesConfigModel
    {
        private static readonly string[] RasterExportExtensions = { ".tif", ".bmp" };

        private readonly IOwsCategorizedConfiguration _owsConfiguration;
        private readonly IImporterExporterLocator _importerExporterLocator;
        private ExportProfilesConfiguration _exportProfilesConfigOptions;
        private IList<CodecFileFormat> _exportFormats;

        public ExportProfilesConfigModel(IOwsCategorizedConfiguration owsConfiguration, IImporterExporterLocator importerExporterLocator)
        {
            _owsConfiguration = owsConfiguration;
            _importerExporterLocator = importerExporterLocator;
            LoadConfiguration();
        }

        public IContent Content { get; set; }

        public ExportProfilesConfiguration ExportProfilesConfigOptions
        {
            get
            {
                return _exportProfilesConfigOptions;
            }
            private set
            {
                _exportProfilesConfigOptions = value;
                RaisePropertyChanged(() => ExportProfilesConfigOptions);
            }
        }

        public ReloadProfileListEventHandler ReloadProfileListEventHandler { get; set; }

        public IList<ProfileType> ProfileTypes
        {
            get { return Enum.GetValues(typeof(ProfileType)).Cast<ProfileType>().ToList(); }
        }

        /// <summary>
        /// The formats of the exporters for the raster extensions, each format once; read on first
        /// use, since the exporters are registered by other modules.
        /// </summary>
        public IList<CodecFileFormat> ExportFormats
        {
            get { return _exportFormats ?? (_exportFormats = LocateExportFormats()); }
        }

        // The type lists offer the values the stored profiles already use.
        public IList<string> ReportTypes
        {
            get { return DistinctValues(p => p.ReportType); }
        }

        public IList<string> AudioTypes
        {
            get { return DistinctValues(p => p.AudioType); }
        }

        public IList<string> ScanTypes
        {
            get { return DistinctValues(p => p.ScanType); }
        }

        public IList<string> VolumeTypes
        {
            get { return DistinctValues(p => p.VolumeType); }
        }

        /// <summary>
        /// True if the e-mail or the raster image export of this station uses the profile as its
        /// default.
        /// </summary>
        public bool IsDefaultProfile(OutputProfile profile)
        {
            if (profile == null)
            {
                return false;
            }

            var emailDefault = _owsConfiguration.LoadStationSpecificConfigurationFor<EMailExportConfiguration>()?.DefaultOutputProfile;
            var rasterDefault = _owsConfiguration.LoadStationSpecificConfigurationFor<RasterImageExportConfiguration>()?.DefaultOutputProfile;
            return profile.Equals(emailDefault) || profile.Equals(rasterDefault);
        }

        /// <summary>
        /// Reads the profiles again and tells the subscribers of
        /// <see cref="ReloadProfileListEventHandler"/>. While none are stored, the default profiles
        /// are stored first.
        /// </summary>
        public void LoadConfiguration()
        {
            var configuration = _owsConfiguration.LoadGlobalConfigurationFor<ExportProfilesConfiguration>();
            if (configuration?.OutputProfiles.Any() == false && AddDefaultProfiles(configuration))
            {
                _owsConfiguration.StoreGlobalConfigurationFor(configuration);
            }

            ExportProfilesConfigOptions = configuration;
            ReloadProfileListEventHandler?.Invoke();
        }

        /// <summary>
        /// The profiles the exports start with: one for the raster image files (data transfer, the
        /// raster export's default) and one for the e-mail export (volume, the type its settings take
        /// as default), both in the first export format. None while no exporter offers a format.
        /// </summary>
        private bool AddDefaultProfiles(ExportProfilesConfiguration configuration)
        {
            var format = ExportFormats.FirstOrDefault();
            if (format == null)
            {
                return false;
            }

            configuration.OutputProfiles.Add(new OutputProfile { Key = 1, ProfileType = ProfileType.DataTransfer, ProfileName = Resources.RasterImageExportName, ExportFormatGuid = format.Key });
            configuration.OutputProfiles.Add(new OutputProfile { Key = 2, ProfileType = ProfileType.Volume, ProfileName = Resources.EMailExportName, ExportFormatGuid = format.Key });
            return true;
        }

        private IList<string> DistinctValues(Func<OutputProfile, string> selector)
        {
            return ExportProfilesConfigOptions.OutputProfiles
                .Select(selector)
                .Where(value => !string.IsNullOrEmpty(value))
                .Distinct()
                .ToList();
        }

        private IList<CodecFileFormat> LocateExportFormats()
        {
            var formats = new List<CodecFileFormat>();
            foreach (var extension in RasterExportExtensions)
            {
                var exporter = _importerExporterLocator.GetExporter(extension);
                var supportedFormats = (exporter as IRasterImageFileExporter)?.GetSupportedFileFormats()
                                       ?? (exporter as IMediaFileExporter)?.GetSupportedFileFormats();
                if (supportedFormats == null)
                {
                    continue;
                }

                formats.AddRange(supportedFormats.Where(format => formats.All(known => known.Key != format.Key)));
            }

            return formats;
        }
    }
}
