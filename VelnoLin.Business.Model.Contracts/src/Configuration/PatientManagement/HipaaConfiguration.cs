using VelnoLin.Tools.Types;

namespace VelnoLin.Business.Model.Contracts.Configuration.PatientManagement
{
    /// <summary>
    /// Which patient data may be shown where (HIPAA privacy settings), kept once for all stations.
    /// </summary>
    public class HipaaConfiguration : NotifyPropertyChangedBase, IVersionableConfiguration
    {
        /// <summary>
        /// Every detail is shown by default; the three UseOn switches start off.
        /// </summary>
        private bool _showLastName = true;
        private bool _showFirstName = true;
        private bool _showCardId = true;
        private bool _showBirthDate = true;
        private bool _showBirthPlace = true;
        private bool _showPatientImage = true;
        private bool _useOnPatientTables;
        private bool _useOnPatientDetails;
        private bool _useOnPatientDisplay;

        /// <summary>
        /// The class name is the identifier, so renaming the class changes it.
        /// </summary>
        public string TypeIdentifier => nameof(HipaaConfiguration);

        public bool ShowLastName
        {
            get => _showLastName;
            set => CompareSetRaiseProperty(ref _showLastName, value);
        }

        public bool ShowFirstName
        {
            get => _showFirstName;
            set => CompareSetRaiseProperty(ref _showFirstName, value);
        }

        public bool ShowCardId
        {
            get => _showCardId;
            set => CompareSetRaiseProperty(ref _showCardId, value);
        }

        public bool ShowBirthDate
        {
            get => _showBirthDate;
            set => CompareSetRaiseProperty(ref _showBirthDate, value);
        }

        public bool ShowBirthPlace
        {
            get => _showBirthPlace;
            set => CompareSetRaiseProperty(ref _showBirthPlace, value);
        }

        public bool ShowPatientImage
        {
            get => _showPatientImage;
            set
            {
                // ShowImage reads the same field, so its listeners are told too, but only when the
                // set reported a change.
                if (CompareSetRaiseProperty(ref _showPatientImage, value))
                {
                    RaisePropertyChanged(nameof(ShowImage));
                }
            }
        }

        /// <summary>
        /// The older name of <see cref="ShowPatientImage"/>.
        /// </summary>
        public bool ShowImage
        {
            get => ShowPatientImage;
            // Goes through ShowPatientImage, so a set under the old name raises both
            // notifications.
            set => ShowPatientImage = value;
        }

        public bool UseOnPatientTables
        {
            get => _useOnPatientTables;
            set => CompareSetRaiseProperty(ref _useOnPatientTables, value);
        }

        public bool UseOnPatientDetails
        {
            get => _useOnPatientDetails;
            set => CompareSetRaiseProperty(ref _useOnPatientDetails, value);
        }

        public bool UseOnPatientDisplay
        {
            get => _useOnPatientDisplay;
            set => CompareSetRaiseProperty(ref _useOnPatientDisplay, value);
        }
    }
}
