/*
 * Exposes the e-mail export settings to the settings page by reading and writing straight through
 * to Model.EMailExportConfigOptions, so every getter reflects the model at once. Each setter flags
 * Model.Content as modified and raises its own change notification. Mapi also re-raises
 * EnableSmtpSettings, because that flag is derived from it. Model must be assigned before any
 * other member is used, since all of them dereference it. Any PropertyChanged from the model
 * refreshes the profile list and the selected default profile.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using VelnoLin.Presentation.Common;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.EMailExport.Contracts;

namespace Evvovik.Presentation.Export.EMailExport
{
    public class EMailExportConfigViewModel : ViewModelBase, IEMailExportConfigViewModel 
    {

        private IEMailExportConfigModel _emailExportConfigModel;

        public IEMailExportConfigModel Model
        {
            get { return _emailExportConfigModel; }
            set
            { 
                // Unhooks the previous model so it no longer drives this view model; the first
                // assignment has nothing to unhook.
                if (_emailExportConfigModel != null)
                    _emailExportConfigModel.PropertyChanged -= OnProfileListPropertyChanged;
                _emailExportConfigModel = value;
                _emailExportConfigModel.PropertyChanged += OnProfileListPropertyChanged;
            }
        }

        /// <summary>
        /// Returns the shared profiles collection itself, so additions and removals made through
        /// the model appear in the page through the collection's own notifications.
        /// </summary>
        public ObservableCollection<OutputProfile> ProfileList {get { return Model.ExportProfilesConfigOptions.OutputProfiles; }}

        public OutputProfile SelectedDefaultProfile
        {
            get { return Model.EMailExportConfigOptions.DefaultOutputProfile; }
            set
            {
                Model.EMailExportConfigOptions.DefaultOutputProfile = value;
                // Flags the page's Content as holding an unsaved change, so the page's save
                // callback has something to write.
                Model.Content.IsModified = true;
                RaisePropertyChanged(() => SelectedDefaultProfile);
            }
        }

        public bool Mapi
        {
            get { return Model.EMailExportConfigOptions.Mapi; }
            set
            {
                Model.EMailExportConfigOptions.Mapi = value;
                Model.Content.IsModified = true;
                RaisePropertyChanged(() => Mapi);
                // EnableSmtpSettings is computed from Mapi, so bindings to it need their own
                // notification.
                RaisePropertyChanged(() => EnableSmtpSettings);
            }
        }

        public string Server
        {
			get { return Model.EMailExportConfigOptions.Server; }
            set 
            {
                Model.EMailExportConfigOptions.Server = value;
                Model.Content.IsModified = true;
                RaisePropertyChanged(() => Server);
            }
        }

		public string Port
		{
			get { return Model.EMailExportConfigOptions.Port; }
			set
			{
				Model.EMailExportConfigOptions.Port = value;
				Model.Content.IsModified = true;
				RaisePropertyChanged(() => Port);
			}
		}

        public string UserName
        {
			get { return Model.EMailExportConfigOptions.UserName; }
            set 
            {
                Model.EMailExportConfigOptions.UserName = value;
                Model.Content.IsModified = true;
                RaisePropertyChanged(() => UserName);
            }
        }

        public string Password
        {
			get { return Model.EMailExportConfigOptions.Password; }
			set
			{
				Model.EMailExportConfigOptions.Password = value;
				Model.Content.IsModified = true;
				RaisePropertyChanged(() => Password);
			}
		}

        public bool EnableSmtpSettings
        {
            // The SMTP fields are enabled only when MAPI is off: Mapi true gives false, and Mapi
            // false gives true.
            get { return !Mapi; }
        }

        /// <summary>
        /// Reacts to every model property change, whatever its name, because e is never inspected.
        /// </summary>
        private void OnProfileListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {            
            RaisePropertyChanged(() => SelectedDefaultProfile);
            RaisePropertyChanged(() => ProfileList);
        }
    }
}
