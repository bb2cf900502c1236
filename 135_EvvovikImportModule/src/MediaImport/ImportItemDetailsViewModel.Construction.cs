using System.Linq;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.ImportModule.StateMachine;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.ImportModule.MediaImport
{
    public partial class ImportItemDetailsViewModel
    {
        /// <summary>
        /// Wraps one gathered item for the import list. The media shown are the item's own media info
        /// and its children without containers, scans and viewsets; the date can be edited only when
        /// the file carried none. The issues are computed at once, so the item starts with its
        /// initial issue set.
        /// </summary>
        internal ImportItemDetailsViewModel(
            IMediaImportItem mediaImportItem,
            ImportViewModel importViewModel,
            IImageRepository imageRepository,
            IUIDispatcherContext dispatcherContext,
            IMediaFactory mediaFactory,
            IPatientRegistrationManager patientRegistrationManager,
            ICadCamEditorCapability cadCamEditorCapability,
            IUserInputController userInputController)
        {
            _mediaImportItemOriginal = mediaImportItem;
            _importViewModel = importViewModel;
            _imageRepository = imageRepository;
            _dispatcherContext = dispatcherContext;
            _mediaFactory = mediaFactory;
            _patientRegistrationManager = patientRegistrationManager;
            _cadCamEditorCapability = cadCamEditorCapability;
            _userInputController = userInputController;

            _allInfos = GetSelfAndAllChildren(mediaImportItem.MediaInfo).Where(ShouldBeDisplayed).ToList();
            _previewImagesFromMediaInfos = new ImageSource[_allInfos.Count];
            _isDateEditable = mediaImportItem.MediaInfo.IsValidMedia && !mediaImportItem.MediaInfo.CreationDate.HasValue;

            _acknowledgeDuplicateStateCommand = new OwsUICommand(AcknowledgeDuplicateState, () => CurrentImportItemIssues.HasFlag(ImportItemIssues.IsDuplicate));
            _adjustSTLVisualizationCommand = new OwsUICommand(AdjustSTLVisualization, CanAdjustSTLVisualization);
            _reassignItemCommand = new OwsUICommand(ReassignItem, () => CurrentImportItemIssues.HasFlag(ImportItemIssues.HasDifferentOriginalPatient));
            _showNextImage = new OwsUICommand(ShowNextImageExecute, CanShowNextImage);
            _showPreviousImage = new OwsUICommand(ShowPreviousImageExecute, CanShowPreviousImage);

            UpdateDisplayImage();
            UpdateImportItemIssueState();
        }

        /// <summary>
        /// The duplicate check writes the original item; the list shows this one.
        /// </summary>
        internal void RaisePropertyChangedOfDuplicationType()
        {
            RaisePropertyChanged(nameof(MediaDuplicationType));
            RaisePropertyChanged(nameof(Status));
        }
    }
}
