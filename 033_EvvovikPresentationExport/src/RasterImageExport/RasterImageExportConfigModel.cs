/*
 * Keeps one station-specific RasterImageExportConfiguration in memory, loaded from
 * IOwsCategorizedConfiguration when the model is built. The properties read and write that object
 * directly, and nothing reaches the store until SaveConfiguration writes the whole object back.
 * The DefaultOutputProfile getter does not return the stored profile as is: it looks up the
 * profile with the same Key in the global ExportProfilesConfiguration, and uses the DataTransfer
 * profile when no profile is stored or none matches.
 */
using System.Linq;
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.RasterImageExport.Contracts;

namespace Evvovik.Presentation.Export.RasterImageExport
{
    public class RasterImageExportConfigModel : IRasterImageExportConfigModel
    {
        private readonly IOwsCategorizedConfiguration _owsConfiguration;
        private RasterImageExportConfiguration _rasterImageExportConfiguration;

        public RasterImageExportConfigModel(IOwsCategorizedConfiguration owsConfiguration)
        {
            _owsConfiguration = owsConfiguration;
            // Loading here means the property accessors can use the configuration object right
            // after construction.
            LoadConfiguration();
        }

        public string ExportDirectory
        {
            get { return _rasterImageExportConfiguration.ExportDirectory; }
            set { _rasterImageExportConfiguration.ExportDirectory = value; }
        }

        public bool IncludeRawdataFor2D
        {
            get { return _rasterImageExportConfiguration.IncludeRawdataFor2D; }
            set { _rasterImageExportConfiguration.IncludeRawdataFor2D = value; }
        }

        public OutputProfile DefaultOutputProfile
        {
            get
            {
                // The setter stores the profile as given, but the getter returns the matching
                // instance from the global list, so a read after a write may return a different
                // object with the same Key.
                return GetDefaultOutputProfile();
            }
            set
            {
                _rasterImageExportConfiguration.DefaultOutputProfile = value;
            }
        }

        public void LoadConfiguration()
        {
            // Replaces the whole object, so any changes made through the setters and not yet saved
            // are lost.
            _rasterImageExportConfiguration =
                _owsConfiguration.LoadStationSpecificConfigurationFor<RasterImageExportConfiguration>();
        }

        public void SaveConfiguration()
        {
            _owsConfiguration.StoreStationSpecificConfigurationFor(_rasterImageExportConfiguration);
        }

        private OutputProfile GetDefaultOutputProfile()
        {
            // The global profile list is loaded again on every read of DefaultOutputProfile.
            var availableOutputProfiles =
                _owsConfiguration.LoadGlobalConfigurationFor<ExportProfilesConfiguration>().OutputProfiles;

            // SingleOrDefault throws when the stored key matches more than one profile; a key that
            // matches no profile falls back to the DataTransfer profile. First throws
            // when there is no DataTransfer profile.
            return
                (_rasterImageExportConfiguration.DefaultOutputProfile != null
                    ? availableOutputProfiles.SingleOrDefault(
                        p => p.Key == _rasterImageExportConfiguration.DefaultOutputProfile.Key)
                    : null)
                ?? availableOutputProfiles.First(p => p.ProfileType == ProfileType.DataTransfer);
        }
    }
}
