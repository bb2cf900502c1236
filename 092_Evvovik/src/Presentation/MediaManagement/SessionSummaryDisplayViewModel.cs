/*
 * A view model for one media session's summary: it shows the session's title, timestamps, preview
 * image, lock state and workspace icon counts, and lets the user rename the session. Through
 * IDataErrorInfo, the SessionName entry is checked for being blank or a duplicate, and the result
 * sets a flag that the rename commands read. There are two modes. With the parameterless
 * constructor, renaming raises RenameSessionEvent for a subscriber to handle. With the
 * three-argument constructor, renaming calls the session manager directly. Setting
 * MediaSessionSummary reloads the displayed name, records it as the baseline for reverting, and
 * raises change notifications for the derived properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools.Types;
using Evvovik.MediaManagement.Resources.Properties;

namespace Evvovik.Presentation.MediaManagement
{
    public sealed class SessionSummaryDisplayViewModel : NotifyPropertyChangedBase, IDataErrorInfo
    {
        #region Backing Fields

        private IMediaSessionManager _mediaSessionManager;
        /// <summary>
        /// Set only by Validate, so it holds the result of the most recent indexer query.
        /// </summary>
        private bool _validationError;
        private string _sessionName;
        /// <summary>
        /// The last committed name, which RevertChanges restores; UpdateData and
        /// ExecuteRenameSessionCommand set it.
        /// </summary>
        private string _fixedSessionName;
        private MediaSessionSummary _mediaSessionSummary;
        private IMediaSessionIconRegistrar _mediaSessionIconRegistrar;
        private BitmapImage _previewImage;
        private bool _hasChanges;

        #endregion

        #region Construction

        public SessionSummaryDisplayViewModel()
        {
            // The commands must exist before anything assigns SessionName, because its setter
            // calls RenameSessionCommand.RaiseCanExecuteChanged.
            RenameSessionCommand = new OwsUICommand(ExecuteRenameSessionCommand, CanExecuteRenameSessionCommand);
            // Reset does nothing in this mode and is enabled exactly when rename is not.
            ResetSessionNameCommand = new OwsUICommand(() => { }, () => !CanExecuteRenameSessionCommand());
        }

        public SessionSummaryDisplayViewModel(MediaSessionSummary mediaSessionSummary, IMediaSessionIconRegistrar mediaSessionIconRegistrar, IMediaSessionManager mediaSessionManager)
        {
            _mediaSessionIconRegistrar = mediaSessionIconRegistrar;
            _mediaSessionSummary = mediaSessionSummary;
            _mediaSessionManager = mediaSessionManager;

            // In this mode the manager renames the session directly, and Reset restores the
            // baseline name whenever the current name fails validation.
            RenameSessionCommand = new OwsUICommand(ExecuteRenameSessionInGalleryCommand, CanExecuteRenameSessionInGalleryCommand);
            ResetSessionNameCommand = new OwsUICommand(RevertChanges, () => !CanExecuteRenameSessionInGalleryCommand());

            UpdateData();
        }
        #endregion

        #region Commands

        /// <summary>
        /// Both events start with an empty handler, so invoking them without subscribers does
        /// nothing instead of throwing.
        /// </summary>
        public event EventHandler<RenameSessionEventArgs> RenameSessionEvent = (sender, args) => { };

        public event Action ReleaseRenameFocusEvent = () => { };

        #endregion

        #region Properties

        public MediaSessionSummary MediaSessionSummary
        {
            get { return _mediaSessionSummary; }
            set
            {
                // When a still-saveable summary is replaced by null, its pending name is first
                // sent through the rename event so the edit is not lost.
                if (_mediaSessionSummary != null && CanExecuteRenameSessionCommand())
                {
                    if (value == null)
                    {
                        ExecuteRenameSessionCommand();
                    }
                }

                _mediaSessionSummary = value;

                // UpdateData returns early on null, so clearing the summary leaves the last name
                // and baseline in place.
                UpdateData();
            }
        }
        /// <summary>
        /// Gets the workspace icons together with the number of workspaces per icon.
        /// </summary>
        /// <value>
        /// The workspaces.
        /// </value>
        /// <remarks>
        /// The key is a Uri where the source of the icon image is stored. The int value is the number of workspaces
        /// corresponding to the key Uri.
        /// </remarks>
        public ObservableCollection<KeyValuePair<Uri, int>> WorkSpaces
        {
            get
            {
                if (MediaSessionSummary == null || MediaSessionIconRegistrar == null)
                {
                    return new ObservableCollection<KeyValuePair<Uri, int>>();
                }

                // Workspaces are grouped by type, and each group becomes one icon Uri with a
                // count. For example, types "A", "A", "B" give two pairs: A's icon with 2 and B's
                // icon with 1. Each read builds a new collection.
                return new ObservableCollection<KeyValuePair<Uri, int>>(MediaSessionSummary.Workspaces.GroupBy(w => w.WorkspaceType)
                                                                             .Select(CreateIconCountPair));
            }
        }

        public IMediaSessionIconRegistrar MediaSessionIconRegistrar
        {
            get { return _mediaSessionIconRegistrar; }
            set
            {
                // A new registrar changes the icon Uris, so the notification is raised for
                // WorkSpaces rather than for this property.
                CompareSetRaiseProperty(ref _mediaSessionIconRegistrar, value, nameof(WorkSpaces));
            }
        }

        public IMediaSessionManager MediaSessionManager
        {
            get { return _mediaSessionManager; }
            set
            {
                CompareSetRaiseProperty(ref _mediaSessionManager, value, nameof(MediaSessionManager));
            }
        }

        public string SessionName
        {
            get
            {
                // Until a name is assigned, this falls back to the summary's title, or null when
                // there is no summary.
                return _sessionName ?? MediaSessionSummary?.Title;
            }
            set
            {
                CompareSetRaiseProperty(ref _sessionName, value, nameof(SessionName));
                RenameSessionCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// With no summary, the value is the time of each read, so it changes between reads.
        /// </summary>
        public DateTime LastChanged => MediaSessionSummary?.LastModified ?? DateTime.Now;

        public DateTime CreationTime => MediaSessionSummary?.CreationTimeStamp ?? DateTime.Now;

        public BitmapImage PreviewImage
        {
            get { return _previewImage; }
            set
            {
                CompareSetRaiseProperty(ref _previewImage, value, nameof(PreviewImage));
            }
        }

        /// <summary>
        /// Without a summary this is always read-only. Otherwise MediaSessionManager must be set,
        /// because it decides whether another station holds a lock.
        /// </summary>
        public bool IsReadonly => MediaSessionSummary == null
                                      ? true
                                      : MediaSessionManager.IsSessionExclusivelyOrWriteLockedOnAnotherStation(MediaSessionSummary.PatientGuid, MediaSessionSummary.Title);

        public string SessionOpenedHint
        {
            get
            {
                if (MediaSessionSummary != null && MediaSessionManager.CurrentMediaSession != null && IsReadonly)
                {
                    return Resources.Tooltip_SessionIsOpened;
                }

                return string.Empty;
            }
        }

        public OwsUICommand RenameSessionCommand { get; }

        public OwsUICommand ResetSessionNameCommand { get; }

        public bool IsAllowedToRenameSession => MediaSessionSummary == null ? false : !MediaSessionSummary.IsAnonymousSession;

        #region Dialog		

        public string Error => string.Empty;

        public bool HasChanges
        {
            get { return _hasChanges; }
            set
            {
                // Any change of HasChanges also notifies HasSessionOrNameChanges, which depends on
                // it.
                CompareSetRaiseProperty(ref _hasChanges, value, null, null, nameof(HasChanges), () => RaisePropertyChanged(nameof(HasSessionOrNameChanges)), null);
            }
        }

        /// <summary>
        /// With no summary, any non-blank name counts as a change; otherwise the name is compared
        /// with the stored title using case-sensitive equality.
        /// </summary>
        public bool HasSessionOrNameChanges => _hasChanges || (MediaSessionSummary != null ? MediaSessionSummary.Title != SessionName : !string.IsNullOrWhiteSpace(SessionName));

        public bool IsValid => !_validationError;

        /// <summary>
        /// Saving needs a summary, a passing name check and no lock from another station.
        /// </summary>
        private bool CanSaveSession => MediaSessionSummary == null ? false : !_validationError ? !IsReadonly : false;

        public string this[string columnName]
        {
            get
            {
                // Only SessionName of a non-anonymous session is checked; for anything else the
                // flag is cleared below.
                if (string.Equals("SessionName", columnName) && MediaSessionSummary != null && !MediaSessionSummary.IsAnonymousSession)
                {
                    if (string.IsNullOrWhiteSpace(SessionName))
                    {
                        Validate(true);
                        return Resources.Error_SessionNameShouldNotBeEmpty;
                    }

                    // Looks for another of the patient's sessions, excluding this one by Guid,
                    // whose title matches ignoring case. For example, "Knee" clashes with an
                    // existing "KNEE".
                    if (_mediaSessionManager.GetSessionsForPatient(MediaSessionSummary.PatientGuid).Where(session => !session.Guid.Equals(_mediaSessionSummary.Guid)).Any(session => session.Title.ToLower().Equals(SessionName.ToLower())))
                    {
                        Validate(true);
                        return Resources.Error_SessionNameAlreadyExists;
                    }
                }

                Validate(false);
                return string.Empty;
            }
        }

        public void RevertChanges()
        {
            SessionName = _fixedSessionName;
        }
        #endregion
        #endregion

        #region Methods

        /// <summary>
        /// Rename availability depends on the flag, so the command's CanExecute is re-evaluated
        /// after every check.
        /// </summary>
        private void Validate(bool error)
        {
            _validationError = error;
            RenameSessionCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged("SessionOpenedHint");
            RaisePropertyChanged("IsReadonly");
        }

        private void UpdateData()
        {
            if (_mediaSessionSummary == null)
            {
                return;
            }

            // Assigning through the property raises its notification and re-evaluates the rename
            // command; the same name then becomes the revert baseline.
            SessionName = _mediaSessionSummary.Title;
            _fixedSessionName = SessionName;

            RaisePropertyChanged(nameof(LastChanged));
            RaisePropertyChanged(nameof(WorkSpaces));
            RaisePropertyChanged(nameof(CreationTime));
            RenameSessionCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(SessionOpenedHint));
            RaisePropertyChanged(nameof(IsReadonly));

            // Tells the view to drop focus from the rename field after new data arrives.
            ReleaseRenameFocusEvent();
        }

        private void ExecuteRenameSessionCommand()
        {
            // Copying to a local guards against a subscriber leaving between the null check and
            // the call.
            var renameSessionEvent = RenameSessionEvent;
            if (renameSessionEvent != null)
            {
                // Needs a non-null summary; CanSaveSession and the MediaSessionSummary setter both
                // call this only while one is present.
                renameSessionEvent(this, new RenameSessionEventArgs { Guid = MediaSessionSummary.Guid, Title = SessionName });
            }

            // The sent name becomes the new baseline for RevertChanges.
            _fixedSessionName = SessionName;

            RenameSessionCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(SessionOpenedHint));
            RaisePropertyChanged(nameof(IsReadonly));
        }

        private bool CanExecuteRenameSessionCommand()
        {
            return CanSaveSession;
        }

        private void ExecuteRenameSessionInGalleryCommand()
        {
            // Unlike ExecuteRenameSessionCommand, this leaves _fixedSessionName unchanged, so a
            // revert still returns to the name loaded by UpdateData.
            _mediaSessionManager.RenameSession(_mediaSessionSummary.Guid, SessionName);
        }

        private bool CanExecuteRenameSessionInGalleryCommand()
        {
            return IsValid;
        }

        private KeyValuePair<Uri, int> CreateIconCountPair(IGrouping<string, MediaWorkspaceSummary> mediaWorkspaceGroup)
        {
            // Each group's Key is the workspace type; the registrar maps it to an icon Uri, or to
            // its default icon.
            return new KeyValuePair<Uri, int>(MediaSessionIconRegistrar.GetIconForWorkspaceTypeOrDefault(mediaWorkspaceGroup.Key), mediaWorkspaceGroup.Count());
        }
        #endregion
    }
}
