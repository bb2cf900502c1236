using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.Contracts;

namespace Evvovik.Presentation.Export
{
    /// <summary>
    /// View model of the export profiles settings page: the profile types to choose from and the stored
    /// profiles of the chosen type. The profiles are read from the profiles model, so a reload of the model
    /// shows the stored ones again.
    /// </summary>
    public class ExportProfilesConfigViewModel : NotifyPropertyChangedBase, IExportProfilesConfigViewModel
    {
        private readonly IExportProfilesConfigModel _exportProfilesConfigModel;
        private ProfileType _selectedProfileType;

        public ExportProfilesConfigViewModel(IExportProfilesConfigModel exportProfilesConfigModel)
        {
            _exportProfilesConfigModel = exportProfilesConfigModel;
            _exportProfilesConfigModel.PropertyChanged += OnModelPropertyChanged;
        }

        public IList<ProfileType> ProfileTypes
        {
            get { return _exportProfilesConfigModel.ProfileTypes; }
        }

        public ProfileType SelectedProfileType
        {
            get { return _selectedProfileType; }
            set
            {
                _selectedProfileType = value;
                RaisePropertyChanged(() => SelectedProfileType);
                RaisePropertyChanged(() => Profiles);
            }
        }

        public IList<OutputProfile> Profiles
        {
            get { return _exportProfilesConfigModel.ExportProfilesConfigOptions.OutputProfiles.Where(p => p.ProfileType == SelectedProfileType).ToList(); }
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(() => Profiles);
        }
    }
}
