/*
 * Backs a media-selection step that shows a patient's identity details and lets the user page
 * through a list of bitmaps one at a time. Initialize has to run before the commands or
 * IsMoveSeriesPossible are used, because both read the image list it stores. Navigation finds the
 * current image's position with IndexOf and steps one place forward or back. The command
 * predicates use the same lookup to stop at each end of the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;

namespace Evvovik.PatientManagement.ViewModel
{
    public class MoveMediaMediaSelectionStepViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isSingleImageSelected;
        private List<BitmapSource> _imageList;
        private BitmapSource _currentImage;
        private string _patientFirstName;
        private string _patientLastName;
        private string _patientCardId;
        private string _patientBirthdate;
        private ImageSource _patientImage;
        public IOwsCommand PreviousImageCommand { get; }

        public IOwsCommand NextImageCommand { get; }

        /// <summary>
        /// Computed from the stored list on every read: a single image gives false, and two or more
        /// give true.
        /// </summary>
        public bool IsMoveSeriesPossible => _imageList.Count > 1;

        public BitmapSource CurrentImage
        {
            get => _currentImage;
            set
            {
                // BitmapSource is compared by reference, so assigning the same instance again
                // raises no event.
                if (_currentImage == value) return;
                _currentImage = value;
                RaisePropertyChanged(nameof(CurrentImage));
            }
        }

        public bool IsSingleImageSelected
        {
            get => _isSingleImageSelected;
            set
            {
                if (_isSingleImageSelected == value) return;
                _isSingleImageSelected = value;
                RaisePropertyChanged(nameof(IsSingleImageSelected));
            }
        }

        public string PatientFirstName
        {
            get => _patientFirstName;
            private set
            {
                if (_patientFirstName == value) return;
                _patientFirstName = value;
                RaisePropertyChanged(nameof(PatientFirstName));
            }
        }

        public string PatientLastName
        {
            get => _patientLastName;
            private set
            {
                if (_patientLastName == value) return;
                _patientLastName = value;
                RaisePropertyChanged(nameof(PatientLastName));
            }
        }

        public string PatientCardId
        {
            get => _patientCardId;
            private set
            {
                if (_patientCardId == value) return;
                _patientCardId = value;
                RaisePropertyChanged(nameof(PatientCardId));
            }
        }

        public string PatientBirthdate
        {
            get => _patientBirthdate;
            private set
            {
                if (_patientBirthdate == value) return;
                _patientBirthdate = value;
                RaisePropertyChanged(nameof(PatientBirthdate));
            }
        }

        public ImageSource PatientImage
        {
            get => _patientImage;
            private set
            {
                if (_patientImage == value) return;
                _patientImage = value;
                RaisePropertyChanged(nameof(PatientImage));
            }
        }

        public MoveMediaMediaSelectionStepViewModel()
        {
            // Each command pairs an execute handler with a predicate that enables it only when a
            // neighbouring image exists.
            PreviousImageCommand = new OwsCommand(OnExecutePreviousImageCommand, CanExecutePreviousImageCommand);
            NextImageCommand = new OwsCommand(OnExecuteNextImageCommand, CanExecuteHandleNextImageCommand);
        }

        public void Initialize(IPatientModel selectedPatientModel,List<BitmapSource> imageList)
        {
            var patientModel = selectedPatientModel;

            // The caller's list is kept by reference, so later changes to it affect navigation and
            // IsMoveSeriesPossible.
            _imageList = imageList;

            PatientFirstName = patientModel.FirstName;
            PatientLastName = patientModel.LastName;
            PatientBirthdate = Internal.Utilities.ConvertToString(patientModel.BirthDate);
            PatientCardId = patientModel.CardId;
            // When TryGetPatientImage yields null, the conditional chain falls through to a
            // gender-based dummy image.
            PatientImage = patientModel.TryGetPatientImage()?.ToBitmapImage() ??
                           Internal.PatientDummyImageHelper.GetDummyImage(patientModel.Gender);

            // Starts on the first image, so the list must hold at least one entry; an empty list
            // makes the indexer throw ArgumentOutOfRangeException.
            CurrentImage = imageList[0];
        }

        private bool CanExecuteHandleNextImageCommand(object arg)
        {
            // With 3 images and the current one at index 2, the check 3 > 3 is false and Next is
            // disabled. If the current image is not in the list, IndexOf gives -1, so the check is
            // 3 > 0 and Next is enabled.
            var currentImageIndex = _imageList.IndexOf(CurrentImage);
            return _imageList.Count > currentImageIndex + 1;
        }

        private void OnExecuteNextImageCommand(object parameter)
        {
            var currentImageIndex = _imageList.IndexOf(CurrentImage);
            // Relies on the predicate above having allowed the step; if the current image is not
            // in the list, this selects index 0.
            CurrentImage = _imageList[currentImageIndex + 1];
        }

        private bool CanExecutePreviousImageCommand(object arg)
        {
            // Disabled at index 0, and also when the current image is not in the list (IndexOf
            // returns -1).
            return _imageList.IndexOf(CurrentImage) > 0;
        }

        private void OnExecutePreviousImageCommand(object parameter)
        {
            var currentImageIndex = _imageList.IndexOf(CurrentImage);
            CurrentImage = _imageList[currentImageIndex - 1];
        }

        /// <summary>
        /// CallerMemberName would supply the caller's name, but every setter passes nameof
        /// explicitly.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
