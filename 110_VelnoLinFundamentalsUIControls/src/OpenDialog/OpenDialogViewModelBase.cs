/*
 * Holds the state and commands of a file open/save dialog and of a folder chooser, exposed as
 * bindable properties that raise change notifications. Choosing a folder, switching between file
 * and folder mode, or changing the filter extension calls UpdateFolder, which lists the folder's
 * subdirectories or matching files into the read-only Folder collection. Setting SelectedFiles
 * derives SelectedFilePaths and refreshes the summary, combined-name and too-many-selected
 * properties, whose limits come from the two SetMaximumSelectionCount methods. Show raises an
 * event so a view can display the dialog and returns Result, which Open sets to true and Cancel to
 * false before the close event is raised.
 */
using VelnoLin.Fundamentals.UI.Controls.OpenDialog.Framework;
using VelnoLin.Fundamentals.UI.Controls.OpenDialog.Model;
using VelnoLin.Fundamentals.UI.Controls.OpenDialog.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace VelnoLin.Fundamentals.UI.Controls.OpenDialog
{
    /// <summary>
    /// Open Dialog View model.
    /// </summary>
    public partial class OpenDialogViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Day.month.year with a 24-hour clock and no seconds; one of three ready-made patterns
        /// that can be assigned to DateFormat.
        /// </summary>
        public static readonly string Din13551DateFormat = "dd.MM.yyyy HH:mm";

        /// <summary>
        /// Year-month-day with a 24-hour clock including seconds.
        /// </summary>
        public static readonly string Iso8601DateFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Month/day/year without leading zeros and a 12-hour clock with an AM/PM marker.
        /// </summary>
        public static readonly string UsDateFormat = "M/d/yyyy h:mm tt";

        private string _addNetworkPathText;

        private bool _allowMultipleSelection;

        private string _cancelText;

        private string _currentModeHint;

        private string _dateText;

        private string _defaultAddNetworkPathText;

        private string _defaultNetworkPathText;

        private string _defaultPasswordText;

        private string _defaultUsernameText;

        private OpenDialogModel _dialogModel;

        /// <summary>
        /// Filter entries offered to the user; each entry may hold several extensions separated by
        /// semicolons, which UpdateFolder splits.
        /// </summary>
        private readonly ObservableCollection<string> _fileFilterExtensions;

        private string _fileFilterText;

        private string _fileNameText;

        private ICollection<FileItem> _folder;

        private bool _isDirectoryChooser;

        private bool _isSaveDialog;

        private ObservableCollection<OpenFolderRoot> _items;

        /// <summary>
        /// Largest selection count allowed in file mode; CanOpen and TooManySelectedErrorHint
        /// compare the selection against it when IsDirectoryChooser is false.
        /// </summary>
        private int _maximumSelectionCountFiles;

        /// <summary>
        /// Largest selection count allowed in folder mode, used in place of the file limit when
        /// IsDirectoryChooser is true.
        /// </summary>
        private int _maximumSelectionCountFolders;

        private string _nameText;

        private string _networkPath;

        private string _networkPathText;

        private Visibility _networkPathVisible;

        /// <summary>
        /// Text shown by SelectedFilesCombined when nothing is selected; it can only be written
        /// through NoSelectionHint.
        /// </summary>
        private string _noSelectionHint;

        private string _openText;

        private bool _openVisibility;

        private string _password;

        private string _passwordText;

        private string _saveText;

        private bool _saveVisibility;

        private string _selectedFileFilterExtension;

        private List<FileItem> _selectedFiles;

        private List<string> _selectedFilePaths;

        private OpenFolderItem _selectedFolder;

        private string _showNetworkPathText;

        private string _sizeText;

        private string _toggleToModeHint;

        private string _typeText;

        private string _username;

        private string _usernameText;

        /// <summary>
        /// Raised by Close after Open or Cancel has set Result, with empty event arguments.
        /// </summary>
        public event EventHandler<OpenDialogEventArgs> CloseOpenDialogEventHandler;

        /// <summary>
        /// Raised by Show with the caption, startup location and owner so a subscriber can display
        /// the dialog.
        /// </summary>
        public event EventHandler<OpenDialogEventArgs> ShowOpenDialogEventHandler;

        public ICommand AddNetworkPathCommand { get; private set; }

        public string AddNetworkPathText
        {
            get { return _addNetworkPathText; }
            set
            {
                _addNetworkPathText = value;
                OnPropertyChanged("AddNetworkPathText");
            }
        }

        public bool AllowMultipleSelection
        {
            get { return _allowMultipleSelection; }
            set
            {
                _allowMultipleSelection = value;
                OnPropertyChanged("AllowMultipleSelection");
            }
        }

        public ICommand CancelCommand { get; private set; }

        public string CancelText
        {
            get { return _cancelText; }
            set
            {
                _cancelText = value;
                OnPropertyChanged("CancelText");
            }
        }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value>The caption.</value>
        public string Caption { get; set; }

        public string CurrentModeHint
        {
            get { return _currentModeHint; }
            private set
            {
                _currentModeHint = value;
                OnPropertyChanged("CurrentModeHint");
            }
        }

        public string CurrentSelectionSummary
        {
            // For example, three selected items with a postfix of "selected" give "3 selected"; it
            // reads _selectedFiles.Count, so SelectedFiles must have been set first.
            get { return string.Format("{0} {1}", _selectedFiles.Count, SelectionSummaryPostfix); }
        }

        public string TooManySelectedErrorHint
        {
            get
            {
                // In folder mode, with 5 selected and a folder maximum of 3,
                // TooManyFilesSelectedHint is formatted with 5 as {0} and 3 as {1}.
                if (IsDirectoryChooser && _selectedFiles.Count > _maximumSelectionCountFolders)
                {
                    return
                        string.Format(
                            TooManyFilesSelectedHint,
                            _selectedFiles.Count, _maximumSelectionCountFolders);
                }

                if (!IsDirectoryChooser && _selectedFiles.Count > _maximumSelectionCountFiles)
                {
                    return
                        string.Format(
                            TooManyFilesSelectedHint,
                            _selectedFiles.Count, _maximumSelectionCountFiles);
                }

                // An empty string means the selection is within the limit for the current mode.
                return string.Empty;
            }
        }

        public bool IsTooManySelectedErrorHintVisible
        {
            // Compares against the file maximum only, whatever the mode.
            get { return _selectedFiles.Count > _maximumSelectionCountFiles; }
        }

        /// <summary>
        /// Gets or sets the date format.
        /// </summary>
        /// <value>The date format.</value>
        public string DateFormat { get; set; }

        public string DateText
        {
            get { return _dateText; }
            set
            {
                _dateText = value;
                OnPropertyChanged("DateText");
            }
        }

        public ObservableCollection<string> FileFilterExtensions
        {
            get { return _fileFilterExtensions; }
        }

        public string FileFilterText
        {
            get { return _fileFilterText; }
            set
            {
                _fileFilterText = value;
                OnPropertyChanged("FileFilterText");
            }
        }

        public string FileModeHint { get; set; }

        public string FileNameText
        {
            get { return _fileNameText; }
            set
            {
                _fileNameText = value;
                OnPropertyChanged("FileNameText");
            }
        }

        public ICollection<FileItem> Folder
        {
            get { return _folder; }

            set
            {
                _folder = value;
                OnPropertyChanged("Folder");
            }
        }

        /// <summary>
        /// Gets or sets the folder mode hint.
        /// </summary>
        /// <value>The folder mode hint.</value>
        public string FolderModeHint { get; set; }

        public bool IsDirectoryChooser
        {
            get { return _isDirectoryChooser; }

            set
            {
                _isDirectoryChooser = value;
                // The hint texts are copied at the moment the mode is set, so
                // ToggleToFileModeHint, ToggleToFolderModeHint, FolderModeHint and FileModeHint
                // must be assigned before this setter runs to show non-null hints.
                ToggleToModeHint = _isDirectoryChooser ? ToggleToFileModeHint : ToggleToFolderModeHint;
                CurrentModeHint = _isDirectoryChooser ? FolderModeHint : FileModeHint;
                // Folder mode allows a single selection; file mode allows several.
                AllowMultipleSelection = !value;
                // Reloads the listing because folder mode lists subdirectories and file mode lists
                // filtered files; no change notification for IsDirectoryChooser itself is raised
                // here, InitForDisplay does that.
                UpdateFolder();
            }
        }

        public bool IsSaveDialog
        {
            get { return _isSaveDialog; }

            set
            {
                _isSaveDialog = value;
                // Switches which of the Open and Save buttons is visible and overwrites Caption,
                // so a custom caption must be set after IsSaveDialog.
                if (_isSaveDialog)
                {
                    OpenVisibility = false;
                    SaveVisibility = true;
                    Caption = "Save";
                }
                else
                {
                    SaveVisibility = false;
                    OpenVisibility = true;
                    Caption = "Open";
                }
            }
        }

        public ObservableCollection<OpenFolderRoot> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged("Items");
            }
        }

        public string NameText
        {
            get { return _nameText; }
            set
            {
                _nameText = value;
                OnPropertyChanged("NameText");
            }
        }

        public string NetworkPath
        {
            get { return _networkPath; }
            set
            {
                _networkPath = value;
                OnPropertyChanged("NetworkPath");
            }
        }


        public string NetworkPathText
        {
            get { return _networkPathText; }

            set
            {
                _networkPathText = value;
                OnPropertyChanged("NetworkPathText");
            }
        }

        public Visibility NetworkPathVisible
        {
            get { return _networkPathVisible; }
            set
            {
                _networkPathVisible = value;
                OnPropertyChanged("NetworkPathVisible");
            }
        }

        public string NoSelectionHint
        {
            set { _noSelectionHint = value; }
        }

        public ICommand OpenCommand { get; private set; }

        public string OpenText
        {
            get { return _openText; }
            set
            {
                _openText = value;
                OnPropertyChanged("OpenText");
            }
        }

        public bool OpenVisibility
        {
            get { return _openVisibility; }
            set
            {
                _openVisibility = value;
                OnPropertyChanged("OpenVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the owner.
        /// </summary>
        /// <value>The owner.</value>
        public Window Owner { get; set; }

        public string Password
        {
            get { return _password; }

            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        public string PasswordText
        {
            get { return _passwordText; }

            set
            {
                _passwordText = value;
                OnPropertyChanged("PasswordText");
            }
        }

        public bool? Result { get; set; }

        public string SaveText
        {
            get { return _saveText; }
            set
            {
                _saveText = value;
                OnPropertyChanged("SaveText");
            }
        }

        public bool SaveVisibility
        {
            get { return _saveVisibility; }
            set
            {
                _saveVisibility = value;
                OnPropertyChanged("SaveVisibility");
            }
        }

        public string SelectedFileFilterExtension
        {
            get { return _selectedFileFilterExtension; }
            set
            {
                // Stores the new filter before UpdateFolder runs, because the listing reads
                // SelectedFileFilterExtension to decide which files to keep.
                _selectedFileFilterExtension = value;
                UpdateFolder();
                OnPropertyChanged("SelectedFileFilterExtension");
            }
        }

        /// <summary>
        /// Gets or sets the selected file paths.
        /// </summary>
        /// <value>The selected file paths.</value>
        public List<string> SelectedFilePaths
        {
            get { return _selectedFilePaths; }
            set
            {
                _selectedFilePaths = value;
                OnPropertyChanged("SelectedFilePaths");
            }
        }

        public bool FilesSelected
        {
            // Returns false instead of throwing when SelectedFiles has never been set.
            get { return SelectedFiles?.Any() ?? false; }
        }

        public List<FileItem> SelectedFiles
        {
            get { return _selectedFiles; }
            // A null or empty list leaves SelectedFilePaths empty. The
            // dependent getters read _selectedFiles.Count, so it must not be null by the time they
            // are evaluated.
            set
            {
                _selectedFiles = value;

                if (_selectedFiles != null && _selectedFiles.Any())
                {
                    SelectedFilePaths = _selectedFiles.Select(x => x.Path).ToList();
                }
                else
                {
                    SelectedFilePaths = new List<string>();
                }

                // Notifies every property derived from the selection so bound views refresh the
                // summary, the combined names and the limit error together.
                OnPropertyChanged("FilesSelected");
                OnPropertyChanged("SelectedFilesCombined");
                OnPropertyChanged("CurrentSelectionSummary");
                OnPropertyChanged("TooManySelectedErrorHint");
                OnPropertyChanged("IsTooManySelectedErrorHintVisible");
            }
        }

        public string SelectedFilesCombined
        {
            get
            {
                // Throws if SelectedFiles was never set; a null value passed to the setter is kept
                // as is, so callers should pass an empty list to clear the selection.
                if (_selectedFiles.Any())
                {
                    // Each name is wrapped in double quotes and the names are joined by single
                    // spaces, so a.txt and b.txt give "a.txt" "b.txt".
                    return string.Join(" ", _selectedFiles.Select(x => "\"" + x.Name + "\""));
                }

                // Falls back to the no-selection hint, or to an empty string when no hint was
                // given.
                if (string.IsNullOrEmpty(_noSelectionHint))
                {
                    return string.Empty;
                }

                return _noSelectionHint;
            }
        }

        public OpenFolderItem SelectedFolder
        {
            get { return _selectedFolder; }

            internal set
            {
                // Any change of folder rebuilds the Folder listing at once; the setter raises no
                // change notification of its own, Folder does.
                _selectedFolder = value;
                UpdateFolder();
            }
        }

        public bool SelectFolder { get; set; }

        public string SelectionSummaryPostfix { get; set; }

        public string ShowNetworkPathText
        {
            get { return _showNetworkPathText; }
            set
            {
                _showNetworkPathText = value;
                OnPropertyChanged("ShowNetworkPathText");
            }
        }

        public string SizeText
        {
            get { return _sizeText; }
            set
            {
                _sizeText = value;
                OnPropertyChanged("SizeText");
            }
        }

        /// <summary>
        /// Gets or sets the startup location.
        /// </summary>
        /// <value>The startup location.</value>
        public WindowStartupLocation StartupLocation { get; set; }

        public ICommand ToggleNetworkPathVisiblity { get; private set; }

        public string ToggleToFileModeHint { get; set; }

        public string ToggleToFolderModeHint { get; set; }

        public string ToggleToModeHint
        {
            get { return _toggleToModeHint; }
            private set
            {
                _toggleToModeHint = value;
                OnPropertyChanged("ToggleToModeHint");
            }
        }

        public string TooManyFilesSelectedHint { get; set; }

        public string TypeText
        {
            get { return _typeText; }
            set
            {
                _typeText = value;
                OnPropertyChanged("TypeText");
            }
        }

        public string Username
        {
            get { return _username; }

            set
            {
                _username = value;
                OnPropertyChanged("Username");
            }
        }

        public string UsernameText
        {
            get { return _usernameText; }

            set
            {
                _usernameText = value;
                OnPropertyChanged("UsernameText");
            }
        }

        internal OpenDialogModel Model
        {
            get { return _dialogModel; }
            set
            {
                _dialogModel = value;
                OnPropertyChanged("Model");
            }
        }

        /// <summary>
        /// Sets the file-mode limit without raising notifications; the limit shows up in the hint
        /// the next time SelectedFiles is set or InitForDisplay runs.
        /// </summary>
        public void SetMaximumSelectionCountFiles(int maxValue)
        {
            _maximumSelectionCountFiles = maxValue;
        }

        public void SetMaximumSelectionCountFolders(int maxValue)
        {
            _maximumSelectionCountFolders = maxValue;
        }

        public bool IsNotNetworkPathDuplicate
        {
            // True when no network root in Items already has the path currently typed into
            // NetworkPath; reads Items, so Items must be non-null.
            get { return !Items.Any(IsEqualNetworkPath); }
        }

        /// <summary>
        /// Adds the file filter extension.
        /// </summary>
        /// <param name="extension">The extension.</param>
        public void AddFileFilterExtension(string extension)
        {
            // Adds to the bound collection first so the selection step below can pick it.
            FileFilterExtensions.Add(extension);
            UpdateFileFilterselection();
        }

        private void UpdateFileFilterselection()
        {
            // Only the first extension ever added becomes the selection; later additions leave an
            // existing choice alone. Assigning through the property also refreshes the listing.
            if (_fileFilterExtensions.Any() && string.IsNullOrEmpty(_selectedFileFilterExtension))
            {
                SelectedFileFilterExtension = _fileFilterExtensions.First();
            }
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <returns></returns>
        public bool? Show()
        {
            // Without a subscriber nothing is shown and the current Result is returned unchanged.
            if (ShowOpenDialogEventHandler != null)
            {
                var args = new OpenDialogEventArgs
                           {
                               Caption = Caption,
                               StartupLocation = StartupLocation,
                               Owner = Owner
                           };

                ShowOpenDialogEventHandler(this, args);
            }

            // If the subscriber displays the dialog modally, Open or Cancel has set Result by the
            // time the handler returns, so this reports the user's choice.
            return Result;
        }

        /// <summary>
        /// Inits the for display.
        /// </summary>
        internal void InitForDisplay()
        {
            // Re-announces values that were set without notification, such as IsDirectoryChooser,
            // so the view reads them when it first binds; the selection-based getters require
            // SelectedFiles to be non-null here.
            OnPropertyChanged("IsDirectoryChooser");
            OnPropertyChanged("CurrentSelectionSummary");
            OnPropertyChanged("TooManySelectedErrorHint");
            OnPropertyChanged("CurrentModeHint");
            OnPropertyChanged("IsTooManySelectedErrorHintVisible");
        }

        private bool CanAddUncPath(object arg)
        {
            // Every check below must pass before a network root can be added: a path that passes
            // UncHelperClass.IsUri, a username, a password, and a path not already present.
            if (string.IsNullOrEmpty(_networkPath))
            {
                return false;
            }

            if (!UncHelperClass.IsUri(_networkPath))
            {
                return false;
            }

            if (string.IsNullOrEmpty(_username))
            {
                return false;
            }

            if (string.IsNullOrEmpty(Password))
            {
                return false;
            }

            // The duplicate check is a case-sensitive comparison of root names against the typed
            // path.
            return IsNotNetworkPathDuplicate;
        }

        private void Cancel()
        {
            // Empties the path list before closing so a caller reading SelectedFilePaths after a
            // cancelled dialog finds no selection; this throws if SelectedFilePaths is still null.
            SelectedFilePaths.Clear();
            Result = false;
            Close();
        }

        private bool CanShowAddUncPath(object arg)
        {
            return true;
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        private void Close()
        {
            // Raising the event is what closes the view; Result must be set before this call
            // because subscribers may read it.
            if (CloseOpenDialogEventHandler != null)
            {
                CloseOpenDialogEventHandler(this, new OpenDialogEventArgs());
            }
        }

        private void DoAddUncPath(object parameter)
        {
            // A non-empty return value is treated as the error text; an empty or null value means
            // the connection succeeded.
            string errorMessage = PinvokeWindowsNetworking.ConnectToRemote(_networkPath, Username, _password);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                MessageBox.Show(errorMessage);
                // On failure the typed path, username and password stay in place so the user can
                // correct them and try again.
                return;
            }

            var uncRoot = new OpenFolderRoot()
                          {
                              Children = new List<OpenFolderItem>()
                          };

            // The root starts collapsed with an empty child list and is flagged as a network path,
            // which IsEqualNetworkPath relies on for the duplicate check.
            uncRoot.Image = FileInfoHelper.GetNetworkNeighborhoodImage(false);
            uncRoot.IsExpanded = false;
            uncRoot.IsNetworkPath = true;
            uncRoot.Name = _networkPath;
            uncRoot.Path = _networkPath;

            //clear control state
            NetworkPath = string.Empty;
            // The root already holds the path, so clearing the inputs and hiding the panel before
            // adding it does not affect the new entry.
            Username = string.Empty;
            Password = string.Empty;
            NetworkPathVisible = Visibility.Collapsed;
            Items.Add(uncRoot);
        }

        private void DoShowAddUncPath(object parameter)
        {
            // Any value other than Visible, including Hidden, switches to Visible.
            NetworkPathVisible = NetworkPathVisible == Visibility.Visible
                                     ? Visibility.Collapsed
                                     : Visibility.Visible;
        }

        private bool IsEqualNetworkPath(OpenFolderRoot openFolderRoot)
        {
            // Null entries and local roots never count as duplicates.
            if (openFolderRoot == null)
            {
                return false;
            }

            if (!openFolderRoot.IsNetworkPath)
            {
                return false;
            }

            return openFolderRoot.Name.Equals(_networkPath);
        }

        /// <summary>
        /// Opens this instance.
        /// </summary>
        private void Open()
        {
            // Result is set before Close so that Show and any close subscriber see the accepted
            // state.
            Result = true;
            Close();
        }

        /// <summary>
        /// Updates the folder collection.
        /// </summary>
        private void UpdateFolder()
        {
            // The listing is built in a fresh list and published once at the end as a read-only
            // collection, so the view never sees a half-filled collection.
            var folder = new List<FileItem>();

            try
            {
                if (_selectedFolder == null)
                {
                    // With no folder chosen, this return leaves the method before Folder is
                    // assigned, so the previous listing stays in place.
                    return;
                }

                string path = _selectedFolder?.Path ?? string.Empty;

                if (!string.IsNullOrEmpty(path))
                {
                    if (IsDirectoryChooser)
                    {
                        // Folder mode lists subdirectories only, ignoring the filter; each entry
                        // gets its name, last write time and small icon.
                        string[] dirs = Directory.GetDirectories(path);
                        int i = 0;

                        while (i < dirs.Length)
                        {
                            var fi = new FileItem();
                            fi.Path = dirs[i];
                            fi.Name = Path.GetFileName(dirs[i]);

                            var di = new DirectoryInfo(dirs[i]);
                            // The date uses DateFormat with the invariant culture, so AM/PM
                            // markers and separators do not depend on the user's locale.
                            fi.Date = di.LastWriteTime.ToString(DateFormat, CultureInfo.InvariantCulture);

                            fi.Image = FileInfoHelper.GetSmallImage(dirs[i], true);

                            folder.Add(fi);

                            i++;
                        }
                    }
                    else
                    {
                        string[] files = Directory.GetFiles(path);
                        int i = 0;

                        while (i < files.Length)
                        {
                            // With no filter every file is kept; otherwise the filter is split on
                            // semicolons and trimmed, and a file is kept when an entry equals its
                            // extension including the dot, or its whole name, ignoring case. For
                            // example ".txt; .log" keeps "a.TXT" and drops "a.csv".
                            if (
                                string.IsNullOrEmpty(SelectedFileFilterExtension)
                                || SelectedFileFilterExtension.Split(';').Select(x => x.Trim()).Any(
                                    x => x.Equals(Path.GetExtension(files[i]), StringComparison.InvariantCultureIgnoreCase))
                                || SelectedFileFilterExtension.Split(';').Select(x => x.Trim()).Any(
                                    x => x.Equals(Path.GetFileName(files[i]), StringComparison.InvariantCultureIgnoreCase)))
                            {
                                // Size is the length in bytes divided by 1024 with integer
                                // division, so 1500 bytes show as "1" and anything under 1024
                                // bytes as "0".
                                var fii = new FileInfo(files[i]);
                                var fi = new FileItem()
                                         {
                                             Path = files[i],
                                             Name = Path.GetFileName(files[i]),
                                             Date = fii.LastWriteTime.ToString(DateFormat, CultureInfo.InvariantCulture),
                                             Size = string.Format("{0}", fii.Length / 1024),
                                             Type = FileInfoHelper.GetFileType(files[i]),
                                             Image = FileInfoHelper.GetSmallImage(files[i], true)
                                         };

                                folder.Add(fi);
                            }

                            i++;
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
            }

            // Reached both after a full listing and after an access error, in which case entries
            // gathered before the error are still published; an empty path publishes an empty
            // listing.
            Folder = new ReadOnlyCollection<FileItem>(folder);
        }

        private void DoOpen(object param)
        {
            Open();
        }

        private bool CanOpen(object parameter)
        {
            // Throws if SelectedFiles was never set.
            int count = _selectedFiles.Count;
            int maximumSelectionCount;
            if (IsDirectoryChooser)
            {
                maximumSelectionCount = _maximumSelectionCountFolders;
            }
            else
            {
                maximumSelectionCount = _maximumSelectionCountFiles;
            }

            // The limit for the current mode is inclusive; with a maximum of 0 only an empty
            // selection passes.
            return count <= maximumSelectionCount;
        }

        private void DoCancel(object param)
        {
            Cancel();
        }
    }
}
