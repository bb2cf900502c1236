/*
 * Tracks one media item (its list of media infos, a preview cache and the patient it belongs to)
 * in a WPF import dialog, and decides whether and why it will be imported.
 * UpdateImportItemIssueState is the central step: it builds the issue flags from the item's
 * current facts, sets DoImport, rebuilds the summary text and raises Status. Every user action
 * routes through it, so the flags, Status, DoImport and the summary move together. These actions
 * are reassigning the patient, acknowledging a duplicate, the STL editor callbacks and the manual
 * override. Image browsing is separate: a zero-based index selects a media info, and its preview
 * and type icon are resolved lazily and cached per index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Patient;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.ImportModule.StateMachine;
using Evvovik.ImportModule.UI;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Import;
using ImportResources = Evvovik.ImportModule.Resources.Properties.Resources;
using PatientInfo = VelnoLin.Business.PatientManagement.Contracts.PatientImportInfo;
namespace Evvovik.ImportModule.MediaImport
{
    public partial class ImportItemDetailsViewModel : NotifyPropertyChangedBase, IMediaImportItem, IDisposable
    {
        private readonly IImageRepository _imageRepository;

        /// <summary>
        /// Media infos the user can browse; _displayImageIndex indexes into this list.
        /// </summary>
        private readonly IList<MediaInfo> _allInfos;

        /// <summary>
        /// Preview cache parallel to _allInfos: SetPreviewImage reads and writes it at
        /// _displayImageIndex, so it must be at least as long as _allInfos.
        /// </summary>
        private readonly ImageSource[] _previewImagesFromMediaInfos;

        private readonly IUIDispatcherContext _dispatcherContext;

        private readonly IMediaFactory _mediaFactory;

        private readonly IPatientRegistrationManager _patientRegistrationManager;

        private readonly ICadCamEditorCapability _cadCamEditorCapability;

        private readonly IUserInputController _userInputController;

        /// <summary>
        /// Captured once, by the first UpdateImportItemIssueState call, and never overwritten
        /// afterwards; _issuesInitialized guards this.
        /// </summary>
        private ImportItemIssues _initialImportItemIssues;

        private ImportItemIssues _currentImportItemIssues;

        private ImportViewModel _importViewModel;

        private ImageSource _displayImageSource;

        private ImageSource _mediaType;

        private MediaInfo _currentMediaInfo;

        /// <summary>
        /// Zero-based, unlike the DisplayImageIndex getter, which adds one.
        /// </summary>
        private int _displayImageIndex;

        private bool _isPreviewAvailable;

        private bool _doImport;

        private bool _issuesInitialized;

        /// <summary>
        /// Only when this is true can UpdateImportItemIssueState set DoImport, and then only if no
        /// masked issue remains.
        /// </summary>
        private bool _manualImportStateOverride;

        /// <summary>
        /// Set by the AssignedPatient setter; once true, IsNotLoggedInPatient always returns false.
        /// </summary>
        private bool _isReassignedMedium;

        /// <summary>
        /// Once true, MediaDuplicationType reads as None and the IsDuplicate flag is no longer
        /// raised.
        /// </summary>
        private bool _mediaDuplicationTypeOverride;

        /// <summary>
        /// Set only by a successful STL editor run; while false, STL items keep the
        /// IsSTLImportAdjustmentNecessary flag.
        /// </summary>
        private bool _stlDataEdited;

        private string _issueSummary;

        private bool _isFallBackPreviewImage;

        private readonly IOwsUICommand _acknowledgeDuplicateStateCommand;

        private readonly IOwsUICommand _adjustSTLVisualizationCommand;

        private readonly IOwsUICommand _reassignItemCommand;

        private readonly IOwsUICommand _showNextImage;

        private readonly IOwsUICommand _showPreviousImage;

        private bool _applyDuplicateOverrideForAllImages;

        private bool _applyNewPatientAssignmentForAllImages;

        private readonly bool _isDateEditable;

        /// <summary>
        /// Wrapped item. Patient, duplication type and media info are read from and written to it,
        /// and Dispose disposes its media info.
        /// </summary>
        private readonly IMediaImportItem _mediaImportItemOriginal;

        public IOwsUICommand AcknowledgeDuplicateStateCommand => _acknowledgeDuplicateStateCommand;

        public IOwsUICommand AdjustSTLVisualizationCommand => _adjustSTLVisualizationCommand;

        public IOwsUICommand ReassignItemCommand => _reassignItemCommand;

        public IOwsUICommand ShowNextImage => _showNextImage;

        public IOwsUICommand ShowPreviousImage => _showPreviousImage;

        public bool ApplyDuplicateOverrideForAllImages
        {
            get
            {
                return _applyDuplicateOverrideForAllImages;
            }
            set
            {
                _applyDuplicateOverrideForAllImages = value;
            }
        }

        public bool ApplyNewPatientAssignmentForAllImages
        {
            get
            {
                return _applyNewPatientAssignmentForAllImages;
            }
            set
            {
                _applyNewPatientAssignmentForAllImages = value;
            }
        }

        public IPatientModel AssignedPatient
        {
            get
            {
                return MediaImportItemOriginal.AssignedPatient;
            }
            set
            {
                // Writing the patient marks the medium as reassigned, which turns off the
                // different-patient check before the issues are recomputed.
                MediaImportItemOriginal.AssignedPatient = value;
                _isReassignedMedium = true;
                RaisePropertyChanged("Status");
                RaisePropertyChanged("AssignedPatient");
                RaisePropertyChanged("PatientIsNew");
                UpdateImportItemIssueState();
            }
        }

        /// <summary>
        /// Depends only on the wrapped media info, so an invalid file can never be imported; the
        /// DoImport setter relies on this.
        /// </summary>
        public bool CanImport => MediaImportItemOriginal.MediaInfo.IsValidMedia;

        public ImportItemIssues CurrentImportItemIssues
        {
            get
            {
                return _currentImportItemIssues;
            }
            private set
            {
                CompareSetRaiseProperty(ref _currentImportItemIssues, value, () => CurrentImportItemIssues);
            }
        }

        public bool IsPreviewAvailable
        {
            get
            {
                return _isPreviewAvailable;
            }
            set
            {
                _isPreviewAvailable = value;
                RaisePropertyChanged("IsPreviewAvailable");
            }
        }

        public ImageSource DisplayImage
        {
            get
            {
                return _displayImageSource;
            }
            private set
            {
                CompareSetRaiseProperty(ref _displayImageSource, value, () => DisplayImage);
            }
        }

        public bool IsFallBackPreviewImage
        {
            get
            {
                return _isFallBackPreviewImage;
            }
            private set
            {
                CompareSetRaiseProperty(ref _isFallBackPreviewImage, value, () => IsFallBackPreviewImage);
            }
        }

        /// <summary>
        /// The getter returns the index one-based for display, but the setter stores the value as
        /// given, so callers pass zero-based values (see ShowNextImageExecute).
        /// </summary>
        public int DisplayImageIndex
        {
            get
            {
                return _displayImageIndex + 1;
            }
            set
            {
                CompareSetRaiseProperty(ref _displayImageIndex, value, () => DisplayImageIndex);
            }
        }

        public bool DoImport
        {
            get
            {
                return _doImport;
            }
            set
            {
                // Forces false when the media is invalid, whatever the caller asked for; Status is
                // raised even if the stored value did not change.
                CompareSetRaiseProperty(ref _doImport, CanImport ? value : false, () => DoImport);
                RaisePropertyChanged("Status");
            }
        }

        public bool HasCurrentIssues
        {
            get
            {
                // Only flags inside the 0x3FF mask count as current issues;
                // UpdateImportItemIssueState uses the same mask to decide whether DoImport may be
                // set.
                return ((int)_currentImportItemIssues & 0x3FF) != 0;
            }
        }

        public bool HasInitialIssues
        {
            get
            {
                return ((int)_initialImportItemIssues & 0x3FF) != 0;
            }
        }

        public int MediaCount => _allInfos.Count;

        public bool HasMultipleImages => MediaCount > 1;

        public ImportItemIssues InitialImportItemIssues => _initialImportItemIssues;

        public bool IsDateEditable => _isDateEditable;

        /// <summary>
        /// True when a patient is logged in and their last name, first name or birth date differs
        /// from the item's original patient. Birth dates differ if only one is set, or if both are
        /// set and unequal. Example: identical names with the logged-in birth date set and the
        /// original one empty gives true. With no logged-in patient, or after a reassignment, this
        /// is false. A missing original patient is compared as a default value.
        /// </summary>
        internal bool IsNotLoggedInPatient
        {
            get
            {
                if (_isReassignedMedium)
                {
                    return false;
                }
                IPatientModel registeredPatient = _patientRegistrationManager.RegisteredPatient;
                PatientInfo? patientInfo = (registeredPatient == null) ? null : ((PatientInfo?)registeredPatient.GetPatientImportInfo());
                PatientImportInfo value = OriginalPatient.GetValueOrDefault();
                if (!patientInfo.HasValue)
                {
                    return false;
                }
                PatientInfo loggedInPatient = patientInfo.Value;
                if ((string)loggedInPatient.LastName != value.LastName)
                {
                    return true;
                }
                if ((string)loggedInPatient.FirstName != value.FirstName)
                {
                    return true;
                }
                DateTime? loggedInBirthDate = loggedInPatient.BirthDate;
                DateTime? newBirthDate = value.BirthDate;
                if (loggedInBirthDate.HasValue == newBirthDate.HasValue)
                {
                    if (loggedInBirthDate.HasValue)
                    {
                        DateTime loggedInDate = loggedInBirthDate.GetValueOrDefault();
                        DateTime newDate = newBirthDate.GetValueOrDefault();
                        return loggedInDate != newDate;
                    }
                    return false;
                }
                return true;
            }
        }

        public string Location
        {
            get
            {
                // STL cases have no meaningful path, so a fixed label is shown instead; Filename
                // does the same.
                if (IsSTLData)
                {
                    return "CAD/CAM Case (STL)";
                }
                return MediaImportItemOriginal.MediaInfo.Filepath;
            }
        }

        public string Filename
        {
            get
            {
                if (IsSTLData)
                {
                    return "CAD/CAM Case (STL)";
                }
                return Path.GetFileName(MediaImportItemOriginal.MediaInfo.Filepath);
            }
        }

        public DateTime MediaDate
        {
            get
            {
                // Falls back to the current time when no media info is selected yet; the setter
                // ignores writes in that case.
                return _currentMediaInfo?.CreationDate ?? DateTime.Now;
            }
            set
            {
                if (_currentMediaInfo == null)
                {
                    return;
                }
                _currentMediaInfo.CreationDate = value;
                RaisePropertyChanged("MediaDate");
            }
        }

        public bool IsSelfContained => throw new NotSupportedException();

        public MediaDuplicationType MediaDuplicationType
        {
            // While the duplicate has been acknowledged, this reports None even though the wrapped
            // item keeps its real value.
            get
            {
                if (!_mediaDuplicationTypeOverride)
                {
                    return MediaImportItemOriginal.MediaDuplicationType;
                }
                return MediaDuplicationType.None;
            }
            set
            {
                // The setter writes straight to the wrapped item and does not clear an earlier
                // acknowledgement.
                MediaImportItemOriginal.MediaDuplicationType = value;
                UpdateImportItemIssueState();
                RaisePropertyChanged("MediaDuplicationType");
                RaisePropertyChanged("Status");
            }
        }

        public IMediaImportItem MediaImportItemOriginal => _mediaImportItemOriginal;

        public MediaInfo MediaInfo => MediaImportItemOriginal?.MediaInfo;

        public ImageSource MediaType
        {
            get
            {
                return _mediaType;
            }
            private set
            {
                CompareSetRaiseProperty(ref _mediaType, value, () => MediaType);
            }
        }

        public DateTime MinimumDate => new DateTime(1880, 1, 1);

        public PatientImportInfo? RealOriginalPatient
        {
            get
            {
                return MediaImportItemOriginal.MediaInfo.PatientInfo;
            }
        }

        public bool HasNoRealOriginalPatient
        {
            get
            {
                PatientImportInfo? patientInfo = MediaImportItemOriginal.MediaInfo.PatientInfo;
                return !patientInfo.HasValue;
            }
        }

        public PatientImportInfo? OriginalPatient
        {
            get
            {
                PatientImportInfo? patientInfo = MediaImportItemOriginal.MediaInfo.PatientInfo;
                // A patient info that is present but fails IsValid is treated as no original
                // patient, unlike RealOriginalPatient, which returns it unchecked.
                if (patientInfo.HasValue && patientInfo.Value.IsValid())
                {
                    return patientInfo.GetValueOrDefault();
                }
                return null;
            }
        }

        public bool PatientIsNew
        {
            get
            {
                // Only items that carried a valid original patient can count as new, and only
                // while no patient is assigned.
                if (OriginalPatient.HasValue)
                {
                    return AssignedPatient == null;
                }
                return false;
            }
        }

        public bool ManualImportStateOverride
        {
            get
            {
                return _manualImportStateOverride;
            }
            set
            {
                _manualImportStateOverride = value;
                UpdateImportItemIssueState();
            }
        }

        public bool IsThirdPartyVolume
        {
            get
            {
                // Looks at the item's media info and all of its descendants, so a third-party
                // volume nested anywhere in the tree counts.
                IEnumerable<MediaInfo> selfAndAllChildren = ImportContractsChecker.GetSelfAndAllChildren(MediaImportItemOriginal.MediaInfo);
                return selfAndAllChildren.Any((MediaInfo it) => it.DescriptorLogicalName == "XRay3D.Volume.3rdParty");
            }
        }

        public bool IsSTLData => MediaImportItemOriginal.MediaInfo.LoadCadCamCase != null;

        public string IssueSummary
        {
            get
            {
                return _issueSummary;
            }
            set
            {
                CompareSetRaiseProperty(ref _issueSummary, value, "IssueSummary");
            }
        }

        public ImportState Status
        {
            get
            {
                // Unlike HasCurrentIssues, these checks compare the raw flags without the mask.
                // For example, DoImport with only a flag outside the mask set still gives
                // ImportWithInfo.
                if (DoImport)
                {
                    if (InitialImportItemIssues != 0 || CurrentImportItemIssues != 0)
                    {
                        return ImportState.ImportWithInfo;
                    }
                    return ImportState.Import;
                }
                if (InitialImportItemIssues == 0 && CurrentImportItemIssues == 0)
                {
                    return ImportState.NoImport;
                }
                // Reached only when not importing and some initial or current flag is set. For
                // example, current InvalidFileFormat gives NotImportable. Current 0 with earlier
                // initial issues gives NoImportWithInfo, as does a current value of exactly
                // ShowDuplicateHint. Any other combination gives NoImportWithWarning.
                if (CurrentImportItemIssues.HasFlag(ImportItemIssues.InvalidFileFormat))
                {
                    return ImportState.NotImportable;
                }
                if (CurrentImportItemIssues == 0 || CurrentImportItemIssues == ImportItemIssues.ShowDuplicateHint)
                {
                    return ImportState.NoImportWithInfo;
                }
                return ImportState.NoImportWithWarning;
            }
        }

        public void UpdateImportItemIssueState()
        {
            // Each check ORs in one flag, so the result is the union of every issue that currently
            // applies.
            ImportItemIssues currentIssues = ImportItemIssues.NoIssue;
            currentIssues |= (CanImport ? ImportItemIssues.NoIssue : ImportItemIssues.InvalidFileFormat);
            currentIssues |= (IsNotLoggedInPatient ? ImportItemIssues.HasDifferentOriginalPatient : ImportItemIssues.NoIssue);
            currentIssues |= ((!_mediaDuplicationTypeOverride && MediaDuplicationType != MediaDuplicationType.None) ? ImportItemIssues.IsDuplicate : ImportItemIssues.NoIssue);
            currentIssues |= (IsThirdPartyVolume ? ImportItemIssues.ShowDuplicateHint : ImportItemIssues.NoIssue);
            currentIssues |= ((IsSTLData && !_stlDataEdited) ? ImportItemIssues.IsSTLImportAdjustmentNecessary : ImportItemIssues.NoIssue);
            // The first run stores the result as the initial issues. Later runs change only the
            // current issues, so the initial issues keep what the item looked like on arrival.
            if (!_issuesInitialized)
            {
                _initialImportItemIssues = currentIssues;
                _issuesInitialized = true;
                RaisePropertyChanged("InitialImportItemIssues");
            }
            CurrentImportItemIssues = currentIssues;
            int blockingIssues = (int)currentIssues & 0x3FF;
            // DoImport goes through its setter, so it stays false for invalid media even with the
            // manual override set.
            DoImport = (_manualImportStateOverride && blockingIssues == 0);
            UpdateIssueSummary();
            RaisePropertyChanged("Status");
            // Dereferences _importViewModel, so that field must be assigned before the first call
            // or this throws a NullReferenceException.
            _importViewModel.Refresh();
        }

        public void Dispose()
        {
            // Disposing the view model disposes the wrapped item's media info, so the wrapped item
            // must not be used afterwards.
            MediaImportItemOriginal.MediaInfo.Dispose();
        }

        private void UpdateIssueSummary()
        {
            StringBuilder summary = new StringBuilder();
            StringBuilder details = new StringBuilder();
            // Details are shown only when the item arrived with problems (or with the duplicate
            // hint) and still has masked issues. For example, after a duplicate is acknowledged
            // and nothing else remains, only the headline is shown.
            bool hasCurrentIssues = (HasInitialIssues || InitialImportItemIssues.HasFlag(ImportItemIssues.ShowDuplicateHint)) && HasCurrentIssues;
            // Headline: import possible if DoImport is set, otherwise a can't-import hint when
            // masked issues remain, otherwise a don't-import hint.
            summary.AppendLine(DoImport ? ImportResources.ImportPossible : (HasCurrentIssues ? ImportResources.CantImportHint : ImportResources.DontImportHint));
            summary.AppendLine();
            if (HasInitialIssues || InitialImportItemIssues.HasFlag(ImportItemIssues.ShowDuplicateHint))
            {
                details.AppendLine(ImportResources.MediumStatusProblemTitle);
            }
            if (InitialImportItemIssues.HasFlag(ImportItemIssues.ShowDuplicateHint))
            {
                details.AppendLine("- " + ImportResources.DuplicateHint);
            }
            if (HasCurrentIssues)
            {
                if (CurrentImportItemIssues.HasFlag(ImportItemIssues.InvalidFileFormat))
                {
                    details.AppendLine("- " + ImportResources.InvalidFileFormat);
                }
                if (CurrentImportItemIssues.HasFlag(ImportItemIssues.HasDifferentOriginalPatient))
                {
                    details.AppendLine("- " + ImportResources.HasDifferentOriginalPatient);
                }
                if (CurrentImportItemIssues.HasFlag(ImportItemIssues.IsDuplicate))
                {
                    details.AppendLine("- " + ImportResources.IsDuplicate);
                }
                if (InitialImportItemIssues.HasFlag(ImportItemIssues.IsSTLImportAdjustmentNecessary))
                {
                    details.AppendLine("- " + ImportResources.STLAdjustmentNeccessary);
                }
            }
            // Assigned in two steps, so a property change for IssueSummary can be raised twice per
            // update.
            IssueSummary = summary.ToString();
            if (hasCurrentIssues)
            {
                IssueSummary += details.ToString();
            }
        }

        private void AcknowledgeDuplicateState()
        {
            // The import view model chooses the target items from the original patient and the
            // apply-to-all flag. Each chosen item then gets the override and recomputes its own
            // issues, Status and summary.
            _importViewModel.ApplyActionOnMatchingItems(OriginalPatient, ApplyDuplicateOverrideForAllImages, delegate (ImportItemDetailsViewModel mediaImportItem)
            {
                mediaImportItem._mediaDuplicationTypeOverride = true;
                mediaImportItem.UpdateImportItemIssueState();
            });
        }

        private void AdjustSTLVisualization()
        {
            if (!IsSTLData)
            {
                throw new InvalidOperationException("Cannot open STL Editor for this item");
            }
            // Import mode is switched on and user input is locked before the work goes to a thread
            // pool thread, so the UI thread stays free while the case loads.
            _cadCamEditorCapability.IsEditorInImportMode = true;
            IDisposable lockHandle = _userInputController.LockWithProgress();
            ThreadPool.QueueUserWorkItem(delegate
            {
                DoAdjustStlVisualization(lockHandle);
            });
        }

        private void DoAdjustStlVisualization(IDisposable lockHandle)
        {
            try
            {
                // Loading runs on the worker thread. The editor itself is started through the
                // dispatcher because it runs on the UI thread.
                ICadCamCaseModel cadCamCase = MediaImportItemOriginal.MediaInfo.LoadCadCamCase(_mediaFactory);
                _dispatcherContext.BeginInvoke(delegate
                {
                    _cadCamEditorCapability.Execute(cadCamCase, new ProcessingToken<ICadCamEditorResult>
                    {
                        OnSuccess = OnCadCamEditorChangesSucceeded,
                        OnCancellation = delegate
                        {
                            _stlDataEdited = false;
                            UpdateImportItemIssueState();
                        },
                        OnError = delegate (Exception exception)
                        {
                            _stlDataEdited = false;
                            UpdateImportItemIssueState();
                        }
                    });
                });
            }
            catch (Exception)
            {
                _dispatcherContext.BeginInvoke(delegate
                {
                    _cadCamEditorCapability.IsEditorInImportMode = false;
                    _stlDataEdited = false;
                    UpdateImportItemIssueState();
                });
            }
            finally
            {
                // Releases the input lock once the editor call has been queued, not when the
                // editor closes.
                lockHandle.Dispose();
            }
        }

        private void OnCadCamEditorChangesSucceeded(ICadCamEditorResult cadCamEditorResult)
        {
            // Marks the STL data as edited before the recompute, so the adjustment flag drops. The
            // result is handed to the media info's update callback only if one is set.
            _stlDataEdited = true;
            MediaImportItemOriginal.MediaInfo.UpdateCadCamCase?.Invoke(cadCamEditorResult);
            UpdateImportItemIssueState();
        }

        private void ReassignItem()
        {
            // Assigning the patient already recomputes each item's issues, and the explicit call
            // repeats that. Afterwards the import view model re-evaluates duplication for all
            // items.
            _importViewModel.ApplyActionOnMatchingItems(OriginalPatient, ApplyNewPatientAssignmentForAllImages, delegate (ImportItemDetailsViewModel mediaImportItem)
            {
                mediaImportItem.AssignedPatient = _patientRegistrationManager.RegisteredPatient;
                mediaImportItem.UpdateImportItemIssueState();
            });
            _importViewModel.UpdateDuplicationState();
        }

        private void UpdateDisplayImage()
        {
            // An empty list leaves the display unchanged; an index outside the list throws instead
            // of clamping.
            if (!_allInfos.Any())
            {
                return;
            }
            if (_displayImageIndex >= _allInfos.Count)
            {
                throw new OwsInvalidArgumentException("UpdateDisplayImage: previewImage Index out of bounds!");
            }
            if (_displayImageIndex < 0)
            {
                throw new OwsInvalidArgumentException("UpdateDisplayImage: previewImage Index out of bounds!");
            }
            _currentMediaInfo = _allInfos[_displayImageIndex];
            SetPreviewImage();
            ImageSource imageSource = null;
            // The type icon comes from the image repository first, then from the icon bytes
            // carried in the descriptor info. Invalid media gets no icon (null).
            if (_currentMediaInfo.IsValidMedia)
            {
                imageSource = _imageRepository.TryGetBigDescriptorIcon(_currentMediaInfo.DescriptorLogicalName);
                if (imageSource == null)
                {
                    imageSource = TryGetDescriptorIconFromGenx(_currentMediaInfo);
                }
            }
            MediaType = imageSource;
            RaisePropertyChanged("MediaDate");
        }

        private void SetPreviewImage()
        {
            // A cached preview is reused as is, with the fallback marker cleared.
            ImageSource displayImage = _previewImagesFromMediaInfos[_displayImageIndex];
            bool isFallBackPreviewImage = false;
            if (displayImage != null)
            {
                IsPreviewAvailable = true;
                IsFallBackPreviewImage = isFallBackPreviewImage;
                DisplayImage = displayImage;
                return;
            }
            // Invalid media gets a frozen cancel icon as its preview and is marked as a fallback.
            // Freezing lets WPF share the bitmap across threads.
            if (!_currentMediaInfo.IsValidMedia)
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconCancel.png");
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                displayImage = bitmapImage;
                IsPreviewAvailable = true;
                isFallBackPreviewImage = true;
            }
            else
            {
                // Valid media is decoded from its preview stream and frozen; if there is no
                // stream, IsPreviewAvailable is false and null is displayed.
                Stream stream = _currentMediaInfo?.MediaPreviewImage?.MediaPreviewImage;
                if (stream != null)
                {
                    displayImage = stream.ToBitmapImage();
                    displayImage.Freeze();
                    IsPreviewAvailable = true;
                }
                else
                {
                    IsPreviewAvailable = false;
                }
            }
            // A null result is cached too, so a later visit finds no preview in the cache and
            // tries the stream again.
            _previewImagesFromMediaInfos[_displayImageIndex] = displayImage;
            IsFallBackPreviewImage = isFallBackPreviewImage;
            DisplayImage = displayImage;
        }

        private static IEnumerable<MediaInfo> GetSelfAndAllChildren(MediaInfo start)
        {
            // Returns the node followed by its children's subtrees, depth first. For example, root
            // A with child B, which has child C, yields A, B, C.
            return start.AsArray().Concat(start.Children.SelectMany(GetSelfAndAllChildren));
        }

        private static bool ShouldBeDisplayed(MediaInfo mediaInfo)
        {
            // Excludes containers, descriptors named "FF.Scan" and names starting with "Viewset".
            // A missing name is treated as empty, so a non-container with no name is displayed.
            if (mediaInfo.IsContainer)
            {
                return false;
            }
            string descriptorLogicalName = mediaInfo.DescriptorLogicalName ?? "";
            if (descriptorLogicalName == "FF.Scan")
            {
                return false;
            }
            return !descriptorLogicalName.StartsWith("Viewset");
        }

        private static BitmapImage TryGetDescriptorIconFromGenx(MediaInfo mediaInfo)
        {
            MediaDescriptorImportInfo? mediaDescriptorImportInfo = mediaInfo.MediaDescriptorImportInfo;
            if (!mediaDescriptorImportInfo.HasValue)
            {
                return null;
            }
            // Any failure while reading the icon bytes, including a null byte array, yields null
            // instead of an exception.
            try
            {
                MediaDescriptorImportInfo value = mediaDescriptorImportInfo.Value;
                return new MemoryStream(value.Icon).ToBitmapImage();
            }
            catch
            {
                return null;
            }
        }

        private void ShowPreviousImageExecute()
        {
            // Clamped at zero, then the image is reloaded for the new index.
            DisplayImageIndex = Math.Max(0, _displayImageIndex - 1);
            UpdateDisplayImage();
        }

        private bool CanShowPreviousImage()
        {
            // With one image or none, neither browsing command is enabled.
            if (HasMultipleImages)
            {
                return _displayImageIndex > 0;
            }
            return false;
        }

        private void ShowNextImageExecute()
        {
            // Clamped at the last index. With three images at index 2, the index stays at 2 and
            // the same image is reloaded.
            DisplayImageIndex = Math.Min(MediaCount - 1, _displayImageIndex + 1);
            UpdateDisplayImage();
        }

        private bool CanShowNextImage()
        {
            if (HasMultipleImages)
            {
                return _displayImageIndex < MediaCount - 1;
            }
            return false;
        }

        private bool CanAdjustSTLVisualization()
        {
            return IsSTLData;
        }
    }
}
