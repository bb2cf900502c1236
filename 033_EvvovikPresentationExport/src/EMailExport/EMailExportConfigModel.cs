/*
 * Loads the station-specific e-mail export settings and keeps their default output profile in step
 * with the profile list held by ExportProfilesConfigModel. The constructor loads at once.
 * LoadProfileList takes that model's configuration object. Then it either chooses a first default
 * and stores it straight away, or re-binds the stored default to the profile instance with the
 * same key. It ends by raising a change for all properties, so bindings refresh.
 */
using System.Linq;
using System.Linq.Expressions;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.EMailExport.Contracts;

namespace Evvovik.Presentation.Export.EMailExport
{
    public class EMailExportConfigModel : NotifyPropertyChangedBase, IEMailExportConfigModel
    {
        private readonly IOwsCategorizedConfiguration _owsConfiguration;
        private readonly ExportProfilesConfigModel _exportProfilesConfigModel;
        /// <summary>
        /// Refers to the profiles model's configuration object and is reassigned on each
        /// LoadProfileList.
        /// </summary>
        private ExportProfilesConfiguration _exportProfilesConfigOptions;

        private EMailExportConfiguration _emailExportConfiguration;

        public EMailExportConfigModel( IOwsCategorizedConfiguration owsConfiguration, ExportProfilesConfigModel exportProfilesConfigModel )
        {
            _owsConfiguration = owsConfiguration;
            _exportProfilesConfigModel = exportProfilesConfigModel;
            LoadConfiguration();
        }

        public EMailExportConfiguration EMailExportConfigOptions
        {
            get
            {
                return _emailExportConfiguration;
            }
            // Each assignment raises a change for this property, and EMailExportModel watches that
            // change to re-read the anonymize flag and the export format.
            private set
            {
                _emailExportConfiguration = value;
                RaisePropertyChanged( () => EMailExportConfigOptions );
            }
        }

        public ExportProfilesConfiguration ExportProfilesConfigOptions
        {
            get
            {
                return _exportProfilesConfigOptions;
            }
            private set
            {
                _exportProfilesConfigOptions = value;
                RaisePropertyChanged( () => ExportProfilesConfigOptions );
            }
        }

        public IContent Content { get; set; }

        public void SaveConfiguration()
        {
            _owsConfiguration.StoreStationSpecificConfigurationFor( EMailExportConfigOptions );
            // Raised even though the object reference is unchanged, so watchers re-read the
            // default profile that was just saved.
            RaisePropertyChanged( () => EMailExportConfigOptions );
        }

        public void LoadConfiguration()
        {
            EMailExportConfigOptions = _owsConfiguration.LoadStationSpecificConfigurationFor<EMailExportConfiguration>();
            LoadProfileList();
        }

        public void LoadProfileList()
        {
            ExportProfilesConfigOptions = _exportProfilesConfigModel.ExportProfilesConfigOptions;
            // If no default is stored, one is chosen and saved only when the list has entries;
            // with an empty list nothing is written.
            if ( EMailExportConfigOptions.DefaultOutputProfile == null )
            {
                if ( ExportProfilesConfigOptions.OutputProfiles.Any() )
                {
                    // The first profile with ProfileType.Volume is taken; without one the default stays null.
                    EMailExportConfigOptions.DefaultOutputProfile = ExportProfilesConfigOptions.OutputProfiles.FirstOrDefault( p => p.ProfileType == ProfileType.Volume );
                    // Saved even when the list has no volume profile, in which case a null default
                    // is stored.
                    SaveConfiguration();
                }
            }
            else
            {
                // The stored profile is swapped for the instance with the same Key from the
                // current list, picking up its latest values; if that key is missing, the first
                // volume profile is taken instead.
                EMailExportConfigOptions.DefaultOutputProfile = ExportProfilesConfigOptions.OutputProfiles.FirstOrDefault( p => p.Key == EMailExportConfigOptions.DefaultOutputProfile.Key )
                    ?? ExportProfilesConfigOptions.OutputProfiles.FirstOrDefault( p => p.ProfileType == ProfileType.Volume );
            }
            // An empty property name signals that every property of this model changed.
            RaisePropertyChanged( string.Empty );
        }
    }
}
