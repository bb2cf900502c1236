using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.PatientManagement.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common.Resources;

namespace Evvovik.Presentation.PatientManagement
{
    /// <summary>
    /// This class is used to provide the data for the media selection step of the
    ///  move media workflow.
    /// </summary>
    public class MoveMediaMediaSelectionStepViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The command to use to display the previous image (only relevant for image
        /// series)
        /// </summary>
        private readonly IOwsCommand _previousImageCommand;

        /// <summary>
        /// The command to use to display the next image (only relevant for image
        /// series)
        /// </summary>
        private readonly IOwsCommand _nextImageCommand;

        /// <summary>
        /// Indicates if the source of the step is an single image
        /// </summary>
        private bool _isSingleImageSelected;

        /// <summary>
        /// Holds all selected images.
        /// </summary>
        private List<BitmapSource> _imageList;

        /// <summary>
        /// Holds the image which is displayed.
        /// </summary>
        private BitmapSource _currentImage;

        /// <summary>
        /// Holds selected patients firstname.
        /// </summary>
        private string _patientFirstName;

        /// <summary>
        /// Holds selected patients lastname.
        /// </summary>
        private string _patientLastName;

        /// <summary>
        /// Holds selected patients cardId.
        /// </summary>
        private string _patientCardId;

        /// <summary>
        /// Holds selected patients birthdate.
        /// </summary>
        private string _patientBirthdate;

        /// <summary>
        /// Holds selected patients image.
        /// </summary>
        private ImageSource _patientImage;

        /// <summary>
        /// In the costructor, all commands are initialized.
        /// </summary>
        public MoveMediaMediaSelectionStepViewModel()
        {
            _previousImageCommand = new OwsCommand(HandlePreviousImageCommand, CanHandlePreviousImageCommand);
            _nextImageCommand = new OwsCommand(HandleNextImageCommand, CanHandleNextImageCommand);
        }

        /// <summary>
        /// Gets the command which determines the action after the user activates
        /// the previous image button.
        /// </summary>
        public IOwsCommand PreviousImageCommand
        {
            get { return _previousImageCommand; }
        }

        /// <summary>
        /// Gets the command which determines the action after the user activates
        /// the next image button.
        /// </summary>
        public IOwsCommand NextImageCommand
        {
            get { return _nextImageCommand; }
        }

        /// <summary>
        /// Gets a value indicating whether the move series option is possible.
        /// </summary>
        public bool IsMoveSeriesPossible
        {
            // True only for a series; requires Initialize to have run, otherwise the list is null.
            get { return _imageList.Count > 1; }
        }

        /// <summary>
        /// Gets or sets the bitmap source of the current displayed image.
        /// </summary>
        public BitmapSource CurrentImage
        {
            get
            {
                return _currentImage;
            }
            set
            {
                CompareSetRaiseProperty(ref _currentImage, value, () => CurrentImage);
            }
        }

        public bool IsSingleImageSelected
        {
            get
            {
                return _isSingleImageSelected;
            }
            set
            {
                if (_isSingleImageSelected == value)
                    return;

                _isSingleImageSelected = value;
                RaisePropertyChanged("IsSingleImageSelected");
            }
        }

        /// <summary>
        /// Gets the first name of the selected patient.
        /// </summary>
        public string PatientFirstName
        {
            get
            {
                return _patientFirstName;
            }
            private set
            {
                CompareSetRaiseProperty(ref _patientFirstName, value, () => PatientFirstName);
            }
        }

        /// <summary>
        /// Gets the last name of the selected patient.
        /// </summary>
        public string PatientLastName
        {
            get
            {
                return _patientLastName;
            }
            private set
            {
                CompareSetRaiseProperty(ref _patientLastName, value, () => PatientLastName);
            }
        }

        /// <summary>
        /// Gets the card id of the selected patient.
        /// </summary>
        public string PatientCardId
        {
            get
            {
                return _patientCardId;
            }
            private set
            {
                CompareSetRaiseProperty(ref _patientCardId, value, () => PatientCardId);
            }
        }

        /// <summary>
        /// Gets the birthdate of the selected patient.
        /// </summary>
        public string PatientBirthdate
        {
            get
            {
                return _patientBirthdate;
            }
            private set
            {
                CompareSetRaiseProperty(ref _patientBirthdate, value, () => PatientBirthdate);
            }
        }

        /// <summary>
        /// Gets the image of the selected patient.
        /// </summary>
        public ImageSource PatientImage
        {
            get
            {
                return _patientImage;
            }
            private set
            {
                CompareSetRaiseProperty(ref _patientImage, value, () => PatientImage);
            }
        }

        /// <summary>
        /// This function initiaizes the viewmodel with the passed data.
        /// </summary>
        /// <param name="selectedPatientModel">Holds the data for the target patient.</param>
        /// <param name="imageList">List of all selected image elements.</param>
        public void Initialize(IPatientModel selectedPatientModel, List<BitmapSource> imageList)
        {
            // patient
            IPatientModel patientModel = selectedPatientModel;
            PatientFirstName = patientModel.FirstName;
            PatientLastName = patientModel.LastName;
            PatientBirthdate = GetPatientBirthdateString(patientModel.BirthDate);
            PatientCardId = patientModel.CardId;
            // Patients without their own picture get a placeholder image chosen by sex.
            PatientImage = patientModel.PatientImage != null
                ? patientModel.PatientImage.ToBitmapImage()
                : PatientDummyImageHelper.GetDummyImage(patientModel.Sex);
            // media
            _imageList = imageList;
            // The list must hold at least one image; an empty list throws here.
            CurrentImage = imageList[0];
        }

        /// <summary>
        /// Gets the birthDate of the patient as a short date string.
        /// </summary>
        /// <param name="birthDate">Passed DateTime object.</param>
        /// <returns>String formatted date.</returns>
        private string GetPatientBirthdateString(DateTime? birthDate)
        {
            if (!birthDate.HasValue)
            {
                return String.Empty;
            }

            // MinValue and MaxValue are treated as unset birth dates and shown as empty; other
            // dates use the current culture's short date format.
            return birthDate.Value.Equals(DateTime.MinValue) || birthDate.Value.Equals(DateTime.MaxValue) ? String.Empty : birthDate.Value.ToShortDateString();
        }

        /// <summary>
        /// This function checks whehter there is a next image in the image list to display.
        /// Returns false if the current image is the last in the list.
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanHandleNextImageCommand(object arg)
        {
            // IndexOf compares references, so CurrentImage must be an instance from the list; if
            // it is not, the index is -1 and the next check is true whenever the list is not
            // empty.
            int indexOfCurrentImage = _imageList.IndexOf(CurrentImage);
            // With three images and the current one at index 1, this is 3 > 2, so next is allowed;
            // at index 2 it is 3 > 3, false.
            return _imageList.Count > indexOfCurrentImage + 1;
        }

        /// <summary>
        /// This function replaces the current displayed image with the next image in the image list.
        /// </summary>
        /// <param name="obj"></param>
        private void HandleNextImageCommand(object obj)
        {
            int indexOfCurrentImage = _imageList.IndexOf(CurrentImage);
            // Relies on the can-execute check; called at the last image it throws.
            CurrentImage = _imageList[indexOfCurrentImage + 1];
        }

        /// <summary>
        /// This function checks wether there is an element to display before the current displayed image
        /// in the image list.
        /// Returns false if the current image is the first in the list.
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanHandlePreviousImageCommand(object arg)
        {
            // Index 0 or -1 (not found) both disable the previous command.
            return _imageList.IndexOf(CurrentImage) > 0;
        }

        /// <summary>
        /// This function replaces the current displayed image with the previous
        /// image from the image list.
        /// </summary>
        /// <param name="obj"></param>
        private void HandlePreviousImageCommand(object obj)
        {
            int indexOfCurrentImage = _imageList.IndexOf(CurrentImage);
            // Relies on the can-execute check to avoid index -1.
            CurrentImage = _imageList[indexOfCurrentImage - 1];
        }
    }

}
