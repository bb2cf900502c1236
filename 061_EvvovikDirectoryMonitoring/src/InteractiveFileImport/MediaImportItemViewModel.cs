namespace Evvovik.DirectoryMonitoring.InteractiveFileImport
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Tools.Extensions;

    using Evvovik.Business.Import.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.Import;
    using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;
    using Evvovik.Import.Resources.Properties;

    /// <summary>
    /// Defines the <see cref="MediaImportItemViewModel" />.
    /// </summary>
    public class MediaImportItemViewModel : ViewModelBase, IMediaImportItem
    {
        /// <summary>
        /// Defines the _patientManager.
        /// </summary>
        private readonly IPatientManager _patientManager;

        /// <summary>
        /// Defines the _imageRepository.
        /// </summary>
        private readonly IImageRepository _imageRepository;

        /// <summary>
        /// Defines the _doImport.
        /// </summary>
        private bool _doImport;

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaImportItemViewModel"/> class.
        /// </summary>
        /// <param name="item">The item<see cref="IMediaImportItem"/>.</param>
        /// <param name="importViewModel">The importViewModel<see cref="IImportViewModel"/>.</param>
        /// <param name="patientManager">The patientManager<see cref="IPatientManager"/>.</param>
        /// <param name="imageRepository">The imageRepository<see cref="IImageRepository"/>.</param>
        public MediaImportItemViewModel(
            IMediaImportItem item,
            IImportViewModel importViewModel,
            IPatientManager patientManager,
            IImageRepository imageRepository)
        {
            // The original must be set before DoImport and CanImport are used, because both read
            // it.
            _patientManager = patientManager;
            _imageRepository = imageRepository;
            this.MediaImportItemOriginal = item;
            // Valid media start ticked, and invalid media start and stay unticked.
            DoImport = CanImport;
            // The date can be edited only when the file carries no creation date. This is fixed at
            // construction.
            IsDateEditable = !MediaImportItemOriginal.MediaInfo.CreationDate.HasValue;

            if (!CanImport)
            {
                ErrorImage = GetImageSource("/VelnoLin.Resources;component/Icons/IconCancel.png");
                PreviewImageVisibility = Visibility.Collapsed;
                ErrorImageVisibility = Visibility.Visible;
            }
            else
            {
                // Files without a preview image fall back to a packaged default image.
                var previewImage = item.MediaInfo.MediaPreviewImage != null
                                       ? GetImageSource(item.MediaInfo.MediaPreviewImage.MediaPreviewImage)
                                       : GetImageSource("/Evvovik.Sidexis.Common.Resources;component/Resources/Big/DefaultImage.png");

                PreviewImage = previewImage;
                MediaType = TryGetDescriptorIcon();
                PreviewImageVisibility = Visibility.Visible;
                ErrorImageVisibility = Visibility.Collapsed;
            }

            ToggleImportCommand = new OwsUICommand(
                parameter =>
                {
                    DoImport = !DoImport;
                },
                parameter => CanImport && NotAnEffectiveDuplicate(importViewModel));
        }

        /// <summary>
        /// Gets the ToggleImportCommand.
        /// </summary>
        public IOwsUICommand ToggleImportCommand { get; private set; }

        /// <summary>
        /// Gets the PreviewImage.
        /// </summary>
        public ImageSource PreviewImage { get; private set; }

        /// <summary>
        /// Gets the ErrorImage.
        /// </summary>
        public ImageSource ErrorImage { get; private set; }

        /// <summary>
        /// Gets the PreviewImageVisibility.
        /// </summary>
        public Visibility PreviewImageVisibility { get; private set; }

        /// <summary>
        /// Gets the ErrorImageVisibility.
        /// </summary>
        public Visibility ErrorImageVisibility { get; private set; }

        /// <summary>
        /// The NotAnEffectiveDuplicate.
        /// </summary>
        /// <param name="importViewModel">The importViewModel<see cref="IImportViewModel"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        private bool NotAnEffectiveDuplicate(IImportViewModel importViewModel) =>
            MediaDuplicationType == MediaDuplicationType.None || importViewModel.ImportDuplicates;

        /// <summary>
        /// Gets the MediaImportItemOriginal.
        /// </summary>
        public IMediaImportItem MediaImportItemOriginal { get; private set; }

        /// <summary>
        /// Gets a value indicating whether CanImport.
        /// </summary>
        public bool CanImport => MediaImportItemOriginal.MediaInfo.IsValidMedia;

        /// <summary>
        /// Gets a value indicating whether IsDateEditable.
        /// </summary>
        public bool IsDateEditable { get; private set; }

        /// <summary>
        /// Gets the MinimumDate.
        /// </summary>
        public DateTime MinimumDate => new DateTime(1880, 1, 1);

        /// <summary>
        /// Gets the EffectivePatient.
        /// </summary>
        public PatientImportInfo? EffectivePatient => this.MediaImportItemOriginal.GetEffectivePatient();

        /// <summary>
        /// Gets the RealOriginalPatient.
        /// </summary>
        public PatientImportInfo? RealOriginalPatient => this.MediaImportItemOriginal.MediaInfo.PatientInfo;

        /// <summary>
        /// Gets a value indicating whether IsSelfContained.
        /// </summary>
        public bool IsSelfContained => MediaImportItemOriginal.IsSelfContained;

        /// <summary>
        /// Gets the MediaInfo.
        /// </summary>
        public MediaInfo MediaInfo => MediaImportItemOriginal.MediaInfo;

        /// <summary>
        /// Gets the MediaGuid.
        /// </summary>
        public Guid? MediaGuid => MediaImportItemOriginal.MediaInfo.TopLevelGuid;

        /// <summary>
        /// Gets the ContainedGuids.
        /// </summary>
        public IReadOnlyCollection<Guid> ContainedGuids => MediaImportItemOriginal.MediaInfo.ContainedGuids;

        /// <summary>
        /// Gets the ImportHash.
        /// </summary>
        public string ImportHash => MediaImportItemOriginal.MediaInfo.ImportHash;

        /// <summary>
        /// Gets or sets the AssignedPatient.
        /// </summary>
        public IPatientModel AssignedPatient
        {
            // Patient and duplication state live on the original item, so StartImport passes on
            // the values edited here.
            get => MediaImportItemOriginal.AssignedPatient;

            set
            {
                MediaImportItemOriginal.AssignedPatient = value;
                // The patient affects the effective patient, the new-patient flag, the error text
                // and the mismatch marker, so all of them are raised.
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(EffectivePatient));
                RaisePropertyChanged(nameof(PatientIsNew));
                RaisePropertyChanged(nameof(DisplayError));
                RaisePropertyChanged(nameof(IsNotOriginalPatient));
            }
        }

        /// <summary>
        /// Gets or sets the MediaDuplicationType.
        /// </summary>
        public MediaDuplicationType MediaDuplicationType
        {
            get => MediaImportItemOriginal.MediaDuplicationType;

            set
            {
                MediaImportItemOriginal.MediaDuplicationType = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(DisplayError));
            }
        }

        /// <summary>
        /// Gets the Location.
        /// </summary>
        public string Location => MediaImportItemOriginal.MediaInfo.Filepath;

        /// <summary>
        /// The TryGetDescriptorIcon.
        /// </summary>
        /// <returns>The <see cref="ImageSource"/>.</returns>
        private ImageSource TryGetDescriptorIcon()
        {
            if (!MediaImportItemOriginal.MediaInfo.IsValidMedia)
            {
                return null;
            }

            // The repository icon is preferred. The embedded descriptor icon is used only when the
            // repository has none.
            return TryGetDescriptorImageFromRepository() ?? TryGetDescriptorIconFromGenx();
        }

        /// <summary>
        /// The TryGetDescriptorImageFromRepository.
        /// </summary>
        /// <returns>The <see cref="BitmapImage"/>.</returns>
        private BitmapImage TryGetDescriptorImageFromRepository()
        {
            var logicalName = MediaImportItemOriginal.MediaInfo.DescriptorLogicalName;

            return _imageRepository.TryGetBigDescriptorIcon(logicalName) as BitmapImage;
        }

        /// <summary>
        /// The TryGetDescriptorIconFromGenx.
        /// </summary>
        /// <returns>The <see cref="BitmapImage"/>.</returns>
        private BitmapImage TryGetDescriptorIconFromGenx()
        {
            var mdii = MediaImportItemOriginal.MediaInfo.MediaDescriptorImportInfo;

            if (!mdii.HasValue)
            {
                return null;
            }

            // The icon bytes are decoded directly from the descriptor info.
            return new MemoryStream(mdii.Value.Icon).ToBitmapImage();
        }

        /// <summary>
        /// Gets the MediaType.
        /// </summary>
        public ImageSource MediaType { get; private set; }

        /// <summary>
        /// Gets or sets the MediaDate.
        /// </summary>
        public DateTime MediaDate
        {
            // When no creation date exists, the current time is shown but is not stored until the
            // user sets a date.
            get => MediaImportItemOriginal.MediaInfo.CreationDate ?? DateTime.Now;

            set => MediaImportItemOriginal.MediaInfo.CreationDate = value;
        }

        /// <summary>
        /// Gets a value indicating whether IsNotOriginalPatient.
        /// </summary>
        public Visibility IsNotOriginalPatient
        {
            get
            {
                // Missing patients compare as default values, so two missing patients count as
                // equal and the marker stays hidden.
                var effectivePatient = EffectivePatient.GetValueOrDefault();
                var originalPatient = RealOriginalPatient.GetValueOrDefault();

                if (effectivePatient.LastName == originalPatient.LastName
                    && effectivePatient.FirstName == originalPatient.FirstName && effectivePatient.BirthDate == originalPatient.BirthDate)
                {
                    return Visibility.Hidden;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether DoImport.
        /// </summary>
        public bool DoImport
        {
            get => _doImport;
            set
            {
                // Invalid media can never be ticked. Any attempt is coerced to false.
                if (!CanImport)
                {
                    value = false;
                }

                CompareSetRaiseProperty(ref _doImport, value, () => DoImport);
            }
        }

        /// <summary>
        /// Gets a value indicating whether PatientIsNew.
        /// </summary>
        public bool PatientIsNew =>
            this.AssignedPatient == null && this.RealOriginalPatient != null && _patientManager.IsPatientDataValid(this.RealOriginalPatient.Value);

        /// <summary>
        /// Gets the DisplayError.
        /// </summary>
        public string DisplayError
        {
            get
            {
                if (!CanImport)
                {
                    return Resources.MediaCannotBeImported;
                }

                // The duplicate message appears only once a patient is assigned. Without one, a
                // duplicate shows no error text.
                if (AssignedPatient != null && MediaDuplicationType != MediaDuplicationType.None)
                {
                    return string.Format(
                        Resources.IsDuplicatedImportImageForPatient,
                        AssignedPatient.FirstName,
                        AssignedPatient.LastName);
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the PatientSortName.
        /// </summary>
        public string PatientSortName => AssignedPatient != null ? $"{AssignedPatient.FirstName} {AssignedPatient.LastName}" : string.Empty;

        /// <summary>
        /// The GetImageSource.
        /// </summary>
        /// <param name="errorImageUri">The errorImageUri<see cref="string"/>.</param>
        /// <returns>The <see cref="ImageSource"/>.</returns>
        private static ImageSource GetImageSource(string errorImageUri)
        {
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // The path must start with "/" because it is appended directly after the pack
            // authority.
            bitmapImage.UriSource = new Uri($"pack://application:,,,{errorImageUri}");
            bitmapImage.EndInit();
            // Freezing lets the image be used from threads other than the one that created it.
            bitmapImage.Freeze();

            return bitmapImage;
        }

        /// <summary>
        /// The GetImageSource.
        /// </summary>
        /// <param name="fileStream">The fileStream<see cref="Stream"/>.</param>
        /// <returns>The <see cref="ImageSource"/>.</returns>
        private static ImageSource GetImageSource(Stream fileStream)
        {
            // The stream is rewound because it may have been read before. This requires a seekable
            // stream.
            fileStream.Position = 0;

            var bitmapImage = fileStream.ToBitmapImage();

            bitmapImage.Freeze();

            return bitmapImage;
        }
    }
}
