using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Evvovik.Galdedor.UIControls.OpenDialog.Framework;
using Evvovik.Galdedor.UIControls.OpenDialog.Model;
using Evvovik.Galdedor.UIControls.OpenDialog.Utilities;

namespace Evvovik.Galdedor.UIControls.OpenDialog
{
  public class OpenDialogViewModelBase : ViewModelBase
  {
    #region Fields and Properties

    /// <summary>Partial of defualt value for button cancel</summary>
    private const string DefaultCancel = "Cancel";

    /// <summary>Partial of defualt value for column date</summary>
    private const string DefaultDate = "Date";

    /// <summary>Partial of defualt value for file filter</summary>
    private const string DefaultFileFilter = "File filter: ";

    /// <summary>Partial of defualt value for file name</summary>
    private const string DefaultFileName = "File name: ";

    /// <summary>Partial of defualt value for column name</summary>
    private const string DefaultName = "Name";

    /// <summary>Partial of defualt value for button open</summary>
    private const string DefaultOpen = "Open";

    /// <summary>Partial of defualt value for button save</summary>
    private const string DefaultSave = "Save";

    /// <summary>Partial of defualt value for column size</summary>
    private const string DefaultSize = "Size [KB]";

    /// <summary>Partial of defualt value for column type</summary>
    private const string DefaultType = "Type";

    /// <summary>The date format used in Germany - DIN 13551</summary>
    public static readonly string Din13551DateFormat = "dd.MM.yyyy HH:mm";

    /// <summary>The date format in the norm ISO 8601 - This is the international recommended format</summary>
    public static readonly string Iso8601DateFormat = "yyyy-MM-dd HH:mm:ss";

    /// <summary>The date format used in the United States</summary>
    public static readonly string UsDateFormat = "M/d/yyyy h:mm tt";

    /// <summary>Indicates the text of the cancel button.</summary>
    private string _cancelText;

    /// <summary>Indicates the text of the date column.</summary>
    private string _dateText;

    /// <summary>
    /// The dialog model instance containing some of the business logic of the open dialog.
    /// </summary>
    private OpenDialogModel _dialogModel;

    /// <summary>The selectable file filter extensions.</summary>
    private ObservableCollection<string> _fileFilterExtensions;

    /// <summary>Indicates the help text for the selectable filter extensions</summary>
    private string _fileFilterText;

    /// <summary>Indicates the column i18n function of the file name.</summary>
    private string _fileNameText;

    /// <summary>The collection that represents the content of the selected folder.</summary>
    private ICollection<FileItem> _folder;

    /// <summary>Indicates whether the open dialog should behave like a directory chooser.</summary>
    private bool _isDirectoryChooser;

    /// <summary>Indicates whether the open dialog should behave like a save dialog.</summary>
    private bool _isSaveDialog;

    /// <summary>The collection that represents the left side tree view</summary>
    private ObservableCollection<OpenFolderRoot> _items;

    /// <summary>Indicates the i18n function of the column name.</summary>
    private string _nameText;

    /// <summary>Indicates the text of the open button.</summary>
    private string _openText;

    /// <summary>Indicates the visiblity of the open controls.</summary>
    private bool _openVisibility;

    /// <summary>Indicates the text of the save button.</summary>
    private string _saveText;

    /// <summary>Indicates the visiblity of the save controls.</summary>
    private bool _saveVisibility;

    /// <summary>The currently selected file filter extension.</summary>
    private string _selectedFileFilterExtension;

    /// <summary>The paths of the opened or otherwise selected files.</summary>
    private List<string> _selectedFilePaths;

    /// <summary>The files selected in the open dialog.</summary>
    private List<FileItem> _selectedFiles;

    /// <summary>The currently selected folder.</summary>
    private OpenFolderItem _selectedFolder;

    /// <summary>Indicates the column i18n function of the column size.</summary>
    private string _sizeText;

    /// <summary>Indicates the column i18n function of the column type.</summary>
    private string _typeText;

    /// <summary>Indicates whether the selection of multiple files is allowed.</summary>
    private bool _allowMultipleSelection;

    /// <summary>Shows the current dialog mode i.e. file chooser or folder chooser.</summary>
    private string _currentModeHint;

    /// <summary>Defines the maximum selection count within a file selection.</summary>
    private int _maximumSelectionCountFiles;

    /// <summary>Defines the maximum selection count within a folder selection.</summary>
    private int _maximumSelectionCountFolders;

    /// <summary>Contains the network path to be added.</summary>
    private string _networkPath;

    /// <summary>I18n content of the network path text box.</summary>
    private string _networkPathText;

    /// <summary>Indicates the visibility of the network path controls.</summary>
    private Visibility _networkPathVisible;

    /// <summary>Shows this hint in case no file is selected</summary>
    private string _noSelectionHint;

    /// <summary>The user defined password to authenticate the sharepoint folder.</summary>
    private string _password;

    /// <summary>The i18n helper string for the password.</summary>
    private string _passwordText;

    /// <summary>
    /// Indicates the text for toggles the dialog to the required mode i.e. from folder to file chooser.
    /// </summary>
    private string _toggleToModeHint;

    /// <summary>The user defined username to authenticate the sharepoint folder.</summary>
    private string _username;

    /// <summary>The i18n helper string for the username.</summary>
    private string _usernameText;

    #endregion

    #region Events and Event-Based Properties

    /// <summary>Indicate that the user handles the dialog window to open.</summary>
    public event EventHandler<OpenDialogEventArgs> CloseOpenDialogEventHandler;

    /// <summary>Indicate that the user handles the dialog window to open.</summary>
    public event EventHandler<OpenDialogEventArgs> ShowOpenDialogEventHandler;

    #endregion

    #region Default Texts

    /// <summary>Indicates the text of the button to add the network folder.</summary>
    private string _addNetworkPathText = "add";

    /// <summary>Default text of the button to add the network folder.</summary>
    private string _defaultAddNetworkPathText = "add";

    /// <summary>Default text of the network path box.</summary>
    private string _defaultNetworkPathText = " network path";

    /// <summary>Default text of the password hint.</summary>
    private string _defaultPasswordText = "password";

    /// <summary>Default text of the username hint.</summary>
    private string _defaultUsernameText = "user name";

    /// <summary>Indicates the text of the control showing the network path box.</summary>
    private string _showNetworkPathText = "network path";

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OpenDialogViewModelBase"/> class.
    /// </summary>
    public OpenDialogViewModelBase()
    {
      this.DateFormat = Din13551DateFormat;
      // At this point the hint properties are still null, so the mode hints start as null.
      // UpdateFolder returns early because no folder is selected yet.
      this.IsDirectoryChooser = false;
      this.OpenVisibility = true;
      this.SaveVisibility = false;
      this.IsSaveDialog = false;

      this.Items = new ObservableCollection<OpenFolderRoot>();
      // Folder is assigned after IsDirectoryChooser, because that setter's UpdateFolder call
      // returns before assigning Folder while no folder is selected.
      this.Folder = new List<FileItem>();
      this._fileFilterExtensions = new ObservableCollection<string>();
      // SelectedFilePaths starts empty; the SelectedFiles setter below sets it again, to the paths
      // of the selection or to an empty list.
      this.SelectedFilePaths = new List<string>();
      // This must precede the OpenCommand creation and any summary binding, both of which read
      // _selectedFiles.Count without a null check.
      this.SelectedFiles = new List<FileItem>();

      this.AddNetworkPathCommand = new RelayCommand(this.DoAddUncPath, this.CanAddUncPath);
      this.ToggleNetworkPathVisiblity = new RelayCommand(this.DoShowAddUncPath, this.CanShowAddUncPath);
      // Open stays enabled only while the selection count is at or below the limit for the current
      // mode. Both limits start at 0, so until a SetMaximumSelectionCount method is called, Open
      // is enabled only with nothing selected. For example, with a limit of 3, four selected items
      // disable it. CurrentSelectionSummary uses the same comparison and must be kept in step.
      this.OpenCommand = new RelayCommand(
        param =>
          { this.Open(); },
        o =>
        this._selectedFiles.Count
        <= (this.IsDirectoryChooser ? this._maximumSelectionCountFolders : this._maximumSelectionCountFiles));
      this.CancelCommand = new RelayCommand(param => { this.Cancel(); });

      this.Caption = DefaultOpen;
      this.OpenText = DefaultOpen;
      this.CancelText = DefaultCancel;
      this.SaveText = DefaultSave;
      this.FileNameText = DefaultFileName;
      this.FileFilterText = DefaultFileFilter;
      this.NameText = DefaultName;
      this.DateText = DefaultDate;
      this.TypeText = DefaultType;
      this.SizeText = DefaultSize;
      this.AddNetworkPathText = this._defaultAddNetworkPathText;
      this.NetworkPathText = this._defaultNetworkPathText;
      // The network share panel starts hidden until it is toggled.
      this.NetworkPathVisible = Visibility.Collapsed;
      this.UsernameText = this._defaultUsernameText;
      this.PasswordText = this._defaultPasswordText;
    }

    #endregion

    #region Public Properties

    /// <summary>Represents the command that adds the unc path.</summary>
    public ICommand AddNetworkPathCommand { get; private set; }

    /// <summary>Represents the text of the button to add the network folder.</summary>
    public string AddNetworkPathText
    {
      get
      {
        return this._addNetworkPathText;
      }

      set
      {
        this._addNetworkPathText = value;
        this.OnPropertyChanged("AddNetworkPathText");
      }
    }

    /// <summary>Indices whether the user is allowed to select multiple files.</summary>
    public bool AllowMultipleSelection
    {
      get
      {
        return this._allowMultipleSelection;
      }

      set
      {
        this._allowMultipleSelection = value;
        this.OnPropertyChanged("AllowMultipleSelection");
      }
    }

    /// <summary>Represents the command that cancels the open dialog.</summary>
    public ICommand CancelCommand { get; private set; }

    /// <summary>Represents the text of the cancel button.</summary>
    public string CancelText
    {
      get
      {
        return this._cancelText;
      }

      set
      {
        this._cancelText = value;
        this.OnPropertyChanged("CancelText");
      }
    }

    /// <summary>Represents the title caption of the window.</summary>
    public string Caption { get; set; }

    /// <summary>Represents the text of the dialog mode hint.</summary>
    public string CurrentModeHint
    {
      get
      {
        return this._currentModeHint;
      }

      private set
      {
        this._currentModeHint = value;
        this.OnPropertyChanged("CurrentModeHint");
      }
    }

    /// <summary>Represents this hint based on selection fails i.e. still in range.</summary>
    public string CurrentSelectionSummary
    {
      get
      {
        // TooManyFilesSelectedHint is a format string whose {0} receives the limit. It must be set
        // whenever the limit can be exceeded, since string.Format throws on a null format. For
        // example, a limit of 5 with 7 selected formats the hint with 5, and 3 selected gives "3 "
        // plus SelectionSummaryPostfix.
        if (this.IsDirectoryChooser)
          {
            if (this._selectedFiles.Count > this._maximumSelectionCountFolders)
              {
                return string.Format(this.TooManyFilesSelectedHint, this._maximumSelectionCountFolders);
              }

            return string.Format("{0} {1}", this._selectedFiles.Count, this.SelectionSummaryPostfix);
          }
        else
          {
            if (this._selectedFiles.Count > this._maximumSelectionCountFiles)
              {
                return string.Format(this.TooManyFilesSelectedHint, this._maximumSelectionCountFiles);
              }

            return string.Format("{0} {1}", this._selectedFiles.Count, this.SelectionSummaryPostfix);
          }
      }
    }

    /// <summary>The date format used when console apps or other native apps write date strings in the file system.</summary>
    public string DateFormat { get; set; }

    /// <summary>Represents the text of the date column.</summary>
    public string DateText
    {
      get
      {
        return this._dateText;
      }

      set
      {
        this._dateText = value;
        this.OnPropertyChanged("DateText");
      }
    }

    /// <summary>Represents the content of the file filter extension combobox.</summary>
    public ObservableCollection<string> FileFilterExtensions
    {
      get
      {
        return this._fileFilterExtensions;
      }
    }

    /// <summary>Represents the description of the selectable filter extensions.</summary>
    public string FileFilterText
    {
      get
      {
        return this._fileFilterText;
      }

      set
      {
        this._fileFilterText = value;
        this.OnPropertyChanged("FileFilterText");
      }
    }

    /// <summary>Indicates the text of the implicitly selected file hint mode in the dialog window.</summary>
    public string FileModeHint { get; set; }

    /// <summary>Represents the text of the column name.</summary>
    public string FileNameText
    {
      get
      {
        return this._fileNameText;
      }

      set
      {
        this._fileNameText = value;
        this.OnPropertyChanged("FileNameText");
      }
    }

    /// <summary>Represents the content of the currently selected directory.</summary>
    public ICollection<FileItem> Folder
    {
      get
      {
        return this._folder;
      }

      set
      {
        this._folder = value;
        this.OnPropertyChanged("Folder");
      }
    }

    /// <summary>Indicates the text of the implicitly selected folder hint mode in the dialog window.</summary>
    public string FolderModeHint { get; set; }

    /// <summary>Indicates whether the dialog should run in the directory chooser mode.</summary>
    public bool IsDirectoryChooser
    {
      get
      {
        return this._isDirectoryChooser;
      }

      set
      {
        // The mode hints are copied from plain auto-properties when this setter runs.
        // ToggleToFileModeHint, ToggleToFolderModeHint, FileModeHint and FolderModeHint must
        // therefore be assigned before IsDirectoryChooser, or the displayed hints stay null.
        this._isDirectoryChooser = value;
        this.ToggleToModeHint = this._isDirectoryChooser ? this.ToggleToFileModeHint : this.ToggleToFolderModeHint;
        this.CurrentModeHint = this._isDirectoryChooser ? this.FolderModeHint : this.FileModeHint;
        // Folder mode always turns multiple selection off, and file mode turns it on, overriding
        // any earlier AllowMultipleSelection value.
        this.AllowMultipleSelection = !value;
        // Changing the mode reloads the listing so it shows directories or filtered files. The
        // current selection is not reset here.
        this.UpdateFolder();
      }
    }

    /// <summary>Indicates whether the dialog should executed as a save dialog.</summary>
    public bool IsSaveDialog
    {
      get
      {
        return this._isSaveDialog;
      }

      set
      {
        // This setter always overwrites Caption, so a custom Caption has to be set after
        // IsSaveDialog.
        this._isSaveDialog = value;
        if (this._isSaveDialog)
          {
            this.OpenVisibility = false;
            this.SaveVisibility = true;
            this.Caption = DefaultSave;
          }
        else
          {
            this.SaveVisibility = false;
            this.OpenVisibility = true;
            this.Caption = DefaultOpen;
          }
      }
    }

    /// <summary>Represents the network tree on the left.</summary>
    public ObservableCollection<OpenFolderRoot> Items
    {
      get
      {
        return this._items;
      }

      set
      {
        this._items = value;
        this.OnPropertyChanged("Items");
      }
    }

    /// <summary>Represents the text of the column name.</summary>
    public string NameText
    {
      get
      {
        return this._nameText;
      }

      set
      {
        this._nameText = value;
        this.OnPropertyChanged("NameText");
      }
    }

    /// <summary>Contains the currently entered network path string.</summary>
    public string NetworkPath
    {
      get
      {
        return this._networkPath;
      }

      set
      {
        this._networkPath = value;
        this.OnPropertyChanged("NetworkPath");
      }
    }

    /// <summary>Represents the text of the network path box.</summary>
    public string NetworkPathText
    {
      get
      {
        return this._networkPathText;
      }

      set
      {
        this._networkPathText = value;
        this.OnPropertyChanged("NetworkPathText");
      }
    }

    /// <summary>Represents the visibility of the text box containing the network path.</summary>
    public Visibility NetworkPathVisible
    {
      get
      {
        return this._networkPathVisible;
      }

      set
      {
        this._networkPathVisible = value;
        this.OnPropertyChanged("NetworkPathVisible");
      }
    }

    /// <summary>Sets the no selection hint representing the user currently selects no item.</summary>
    public string NoSelectionHint
    {
      // The value is read only by SelectedFilesCombined, and setting it raises no notification, so
      // it appears on the next refresh of that property.
      set
      {
        this._noSelectionHint = value;
      }
    }

    /// <summary>Represents the command that closes the dialog and accepts the operation.</summary>
    public ICommand OpenCommand { get; private set; }

    /// <summary>Represents the text of the open button.</summary>
    public string OpenText
    {
      get
      {
        return this._openText;
      }

      set
      {
        this._openText = value;
        this.OnPropertyChanged("OpenText");
      }
    }

    /// <summary>Indicates the visiblity of the controls in the open dialog.</summary>
    public bool OpenVisibility
    {
      get
      {
        return this._openVisibility;
      }

      set
      {
        this._openVisibility = value;
        this.OnPropertyChanged("OpenVisibility");
      }
    }

    /// <summary>Represents the owner window of the dialog.</summary>
    public Window Owner { get; set; }

    /// <summary>Represents the user defined password to authenticate the sharepoint folder.</summary>
    public string Password
    {
      get
      {
        return this._password;
      }

      set
      {
        this._password = value;
        this.OnPropertyChanged("Password");
      }
    }

    /// <summary>Represents the text content of the hint textbox of the password.</summary>
    public string PasswordText
    {
      get
      {
        return this._passwordText;
      }

      set
      {
        this._passwordText = value;
        this.OnPropertyChanged("PasswordText");
      }
    }

    /// <summary>Represents the result of the dialog execution.</summary>
    public bool? Result { get; set; }

    /// <summary>Represents the text of the save button.</summary>
    public string SaveText
    {
      get
      {
        return this._saveText;
      }

      set
      {
        this._saveText = value;
        this.OnPropertyChanged("SaveText");
      }
    }

    /// <summary>Indicates the visiblity of the controls in the save dialog.</summary>
    public bool SaveVisibility
    {
      get
      {
        return this._saveVisibility;
      }

      set
      {
        this._saveVisibility = value;
        this.OnPropertyChanged("SaveVisibility");
      }
    }

    /// <summary>Contains the selected file extension filter.</summary>
    public string SelectedFileFilterExtension
    {
      get
      {
        return this._selectedFileFilterExtension;
      }

      set
      {
        // The field is stored before UpdateFolder runs, because UpdateFolder reads the filter
        // through the getter.
        this._selectedFileFilterExtension = value;
        this.UpdateFolder();
        this.OnPropertyChanged("SelectedFileFilterExtension");
      }
    }

    /// <summary>Represents the paths of the selected files.</summary>
    public List<string> SelectedFilePaths
    {
      get
      {
        return this._selectedFilePaths;
      }

      set
      {
        this._selectedFilePaths = value;
        this.OnPropertyChanged("SelectedFilePaths");
      }
    }

    /// <summary>Indicates whether any files within the dialog are selected.</summary>
    public bool FilesSelected
    {
      get
      {
        // This getter tolerates null, but SelectedFilesCombined, CurrentSelectionSummary and the
        // Open check call Count or Any on the field directly, so SelectedFiles is expected never
        // to be null.
        return this.SelectedFiles != null && this.SelectedFiles.Any();
      }
    }

    /// <summary>Represents the currently files that the user selected within the dialog.</summary>
    public List<FileItem> SelectedFiles
    {
      get
      {
        return this._selectedFiles;
      }

      set
      {
        this._selectedFiles = value;
        // Assigning an empty or null list leaves SelectedFilePaths empty. A non-empty selection
        // replaces them.
        if (this._selectedFiles != null && this._selectedFiles.Any())
          {
            this.SelectedFilePaths = this._selectedFiles.Select(x => x.Path).ToList();
          }
        else
          {
            this.SelectedFilePaths = new List<string>();
          }

        // The derived properties are notified because they have no setters of their own.
        // SelectedFiles itself raises no notification.
        this.OnPropertyChanged("FilesSelected");
        this.OnPropertyChanged("SelectedFilesCombined");
        this.OnPropertyChanged("CurrentSelectionSummary");
      }
    }

    /// <summary>Represents the selected files as a concatenated string. </summary>
    public string SelectedFilesCombined
    {
      get
      {
        if (this._selectedFiles.Any())
          {
            // Each name is quoted so names containing spaces stay distinguishable. For example,
            // a.txt and "b c.txt" give "\"a.txt\" \"b c.txt\"".
            return string.Join(" ", this._selectedFiles.Select(x => "\"" + x.Name + "\""));
          }

        if (!string.IsNullOrEmpty(this._noSelectionHint))
          {
            return this._noSelectionHint;
          }

        return string.Empty;
      }
    }

    /// <summary>Represents the currently selected folder, all displayed items are the children of this folder.</summary>
    public OpenFolderItem SelectedFolder
    {
      get
      {
        return this._selectedFolder;
      }

      internal set
      {
        this._selectedFolder = value;
        this.UpdateFolder();
      }
    }

    /// <summary>Indicates whether the dialog focus is on folder selection.</summary>
    public bool SelectFolder { get; set; }

    /// <summary>Represents the description that is related to the current display mode i.e. files or
    /// folder selected.</summary>
    public string SelectionSummaryPostfix { get; set; }

    /// <summary>Represents the text of the dialog mode hint.</summary>
    public string ShowNetworkPathText
    {
      get
      {
        return this._showNetworkPathText;
      }

      set
      {
        this._showNetworkPathText = value;
        this.OnPropertyChanged("ShowNetworkPathText");
      }
    }

    /// <summary>Represents the text of the column size.</summary>
    public string SizeText
    {
      get
      {
        return this._sizeText;
      }

      set
      {
        this._sizeText = value;
        this.OnPropertyChanged("SizeText");
      }
    }

    /// <summary>Indicates the location where the window has to be opened.</summary>
    public WindowStartupLocation StartupLocation { get; set; }

    /// <summary>Represents the command to toggle the visibility of the network path controls.</summary>
    public ICommand ToggleNetworkPathVisiblity { get; private set; }

    /// <summary>Represents the toggle hint to the file mode i.e. folder or file chooser.</summary>
    public string ToggleToFileModeHint { get; set; }

    /// <summary>Represents the toggle hint to the folder mode i.e. folder or file chooser.</summary>
    public string ToggleToFolderModeHint { get; set; }

    /// <summary>Represents the text of the dialog mode hint.</summary>
    public string ToggleToModeHint
    {
      get
      {
        return this._toggleToModeHint;
      }

      private set
      {
        this._toggleToModeHint = value;
        this.OnPropertyChanged("ToggleToModeHint");
      }
    }

    /// <summary>Shows the hint about failing maximum selection count.</summary>
    public string TooManyFilesSelectedHint { get; set; }

    /// <summary>Represents the text of the column type.</summary>
    public string TypeText
    {
      get
      {
        return this._typeText;
      }

      set
      {
        this._typeText = value;
        this.OnPropertyChanged("TypeText");
      }
    }

    /// <summary>Represents the user defined username to authenticate the sharepoint folder.</summary>
    public string Username
    {
      get
      {
        return this._username;
      }

      set
      {
        this._username = value;
        this.OnPropertyChanged("Username");
      }
    }

    /// <summary>Represents the text content of the username hint.</summary>
    public string UsernameText
    {
      get
      {
        return this._usernameText;
      }

      set
      {
        this._usernameText = value;
        this.OnPropertyChanged("UsernameText");
      }
    }

    #endregion

    /// <summary>Represents the dialog modell from which the dialog was called.</summary>
    internal OpenDialogModel Model
    {
      get
      {
        return this._dialogModel;
      }

      set
      {
        this._dialogModel = value;
        this.OnPropertyChanged("Model");
      }
    }

    #region Public Methods Constrained

    /// <summary>
    /// Set the maximum selection count in the files mode (file chooser).
    /// </summary>
    /// <param name="maxValue">
    /// The maximum allowed selections.
    /// </param>
    public void SetMaximumSelectionCountFiles(int maxValue)
    {
      // The value is not validated. A negative limit keeps Open disabled, since a count is never
      // below zero.
      this._maximumSelectionCountFiles = maxValue;
    }

    /// <summary>
    /// Set the maximum selection count in the folders mode (unc path chooser).
    /// </summary>
    /// <param name="maxValue">
    /// THe maximum allwed seleciotns count
    /// </param>
    public void SetMaximumSelectionCountFolders(int maxValue)
    {
      this._maximumSelectionCountFolders = maxValue;
    }

    /// <summary>
    /// Gets the value of the Network path is not the value of our network or the default network.
    /// </summary>
    public bool IsNotNetworkPathDuplicate
    {
      get
      {
        // Only roots flagged as network paths count. Names are compared with the entered text
        // ordinally and case-sensitively, so "\\srv\a" and "\\SRV\a" are treated as different
        // shares.
        return !this.Items.Any(this.IsEqualNetworkPath);
      }
    }
    #endregion

    #region Public Methods

    /// <summary>Adds a filter extension to the filter extensions list.</summary>
    /// <param name="extension">Contains the extension to add.</param>
    public void AddFileFilterExtension(string extension)
    {
      this.FileFilterExtensions.Add(extension);
      // The first added extension becomes the active filter automatically.
      this.UpdateFileFilterselection();
    }

    /// <summary>Shows the dialog and returns its result.</summary>
    /// <returns>Returns the dialog result.</returns>
    public bool? Show()
    {
      // The returned value is whatever Result holds once the handler returns. With no subscriber,
      // Show returns the current Result, which is null on a new instance.
      if (this.ShowOpenDialogEventHandler != null)
        {
          this.ShowOpenDialogEventHandler(
            this,
            new OpenDialogEventArgs { Caption = this.Caption, StartupLocation = this.StartupLocation, Owner = this.Owner });
        }

      return this.Result;
    }

    /// <summary>Initializes internal data for display purpose, e.g. raise property changed of the flag is
    /// directory chooser.</summary>
    internal void InitForDisplay()
    {
      // These notifications only re-read the stored values. A hint assigned after
      // IsDirectoryChooser is not recomputed here.
      this.OnPropertyChanged("IsDirectoryChooser");
      this.OnPropertyChanged("CurrentSelectionSummary");
      this.OnPropertyChanged("CurrentModeHint");
    }

    #endregion

    #region Methods

    /// <summary>Selects the first filter extension in case no extension is selected yet.</summary>
    private void UpdateFileFilterselection()
    {
      // A filter is picked only when none is selected yet, so extensions added later never replace
      // an existing choice. Going through the property setter also reloads the listing.
      if (this._fileFilterExtensions.Any() && string.IsNullOrEmpty(this._selectedFileFilterExtension))
        {
          this.SelectedFileFilterExtension = this._fileFilterExtensions.First();
        }
    }

    /// <summary>
    /// Indicates whether the add unc path can be executed or not.
    /// </summary>
    /// <param name="arg">
    /// Passed by the framework.
    /// </param>
    /// <returns>
    /// True if the command can be executed else false.
    /// </returns>
    private bool CanAddUncPath(object arg)
    {
      // The path, user name and password must all be non-empty. The path must pass
      // UncHelperClass.IsUri and must not already be a network root.
      if (string.IsNullOrEmpty(this._networkPath) || string.IsNullOrEmpty(this._username)
          || string.IsNullOrEmpty(this.Password))
        {
          return false;
        }

      return UncHelperClass.IsUri(this._networkPath) && this.IsNotNetworkPathDuplicate;
    }

    /// <summary>Closes the dialog and cancels the operation.</summary>
    private void Cancel()
    {
      // The list is cleared in place, so a reference to SelectedFilePaths held by a caller also
      // ends up empty after Cancel.
      this.SelectedFilePaths.Clear();
      this.Result = false;
      this.Close();
    }

    /// <summary>
    /// Indicates whether the add unc path visiblity toggle can be executed or not.
    /// </summary>
    /// <param name="arg">
    /// Passed by the framework.
    /// </param>
    /// <returns>
    /// True if the command can be executed else false.
    /// </returns>
    private bool CanShowAddUncPath(object arg)
    {
      return true;
    }

    /// <summary>Closes the dialog.</summary>
    private void Close()
    {
      // Without a subscriber nothing closes, but Open and Cancel have already set Result.
      if (this.CloseOpenDialogEventHandler == null)
        {
          return;
        }

      this.CloseOpenDialogEventHandler(this, new OpenDialogEventArgs());
    }

    /// <summary>
    /// Adds an additional unc path network path as a new folder is root to the filesystem tree.
    /// </summary>
    /// <param name="obj">
    /// Parameter is passed by the framework.
    /// </param>
    private void DoAddUncPath(object obj)
    {
      // An empty or null result means the connection succeeded, and any other string is the error
      // to show.
      var error = PinvokeWindowsNetworking.ConnectToRemote(this._networkPath, this._username, this._password);
      if (string.IsNullOrEmpty(error))
        {
          // The root is built from _networkPath before the fields are cleared below, so this must
          // stay ahead of the reset.
          var openFolderRoot = new OpenFolderRoot
                                 {
                                    Children = new List<OpenFolderItem>(), 
                                    Image =
                                    FileInfoHelper.GetNetworkNeighborhoodImage(false), 
                                    IsExpanded = false, 
                                    IsNetworkPath = true, 
                                    Name = this._networkPath, 
                                    Path = this._networkPath
                                  };
          // The inputs are cleared and the panel is collapsed only on success. On failure they are
          // kept so the entry can be corrected.
          this.NetworkPath = string.Empty;
          this.Username = string.Empty;
          this.Password = string.Empty;
          this.NetworkPathVisible = Visibility.Collapsed;
          // The new root starts collapsed with an empty child list.
          this.Items.Add(openFolderRoot);
        }
      else
        {
          MessageBox.Show(error);
        }
    }

    /// <summary>
    /// Shows or hides the unc path text box and related controls.
    /// </summary>
    /// <param name="obj">
    /// Parameter is passed by the framework.
    /// </param>
    private void DoShowAddUncPath(object obj)
    {
      // Any value other than Visible, including Hidden, toggles to Visible.
      this.NetworkPathVisible = this.NetworkPathVisible == Visibility.Visible
                                  ? Visibility.Collapsed
                                  : Visibility.Visible;
    }

    /// <summary>
    /// Gets the value whether the passed openFolderRoot is equal with our network
    /// or the default network, checking for its Name and IsNetworkPath properties.
    /// </summary>
    /// <param name="openFolderRoot">
    /// Represents the open folder root object, which must be compared.
    /// </param>
    /// <returns>
    /// True if the root is a network path and its name equals the entered network path.
    /// </returns>
    private bool IsEqualNetworkPath(OpenFolderRoot openFolderRoot)
    {
      // Null entries in Items are treated as non-matching rather than throwing.
      if (openFolderRoot == null)
        {
          return false;
        }

      return openFolderRoot.IsNetworkPath && openFolderRoot.Name.Equals(this._networkPath);
    }

    /// <summary>Accepts the operation, closes the dialog window and returns yes.</summary>
    private void Open()
    {
      // Result is set before Close so that a close handler already sees the accepted state.
      this.Result = true;
      this.Close();
    }

    /// <summary>Represents the currently content of the middle tree.</summary>
    private void UpdateFolder()
    {
      List<FileItem> items = new List<FileItem>();
      try
        {
          // This return sits inside the try, so it skips the assignment to Folder at the end and
          // the previous listing stays bound.
          if (this._selectedFolder == null)
            {
              return;
            }

          // An empty path, for example from a root with no path, leaves Folder as an empty list,
          // while a null SelectedFolder returns before the final assignment and leaves Folder
          // unchanged.
          var currentFolder = this._selectedFolder.Path ?? string.Empty;

          if (!string.IsNullOrEmpty(currentFolder))
            {
              if (this.IsDirectoryChooser)
                {
                  // Folder mode lists subdirectories only, without the extension filter, size or
                  // type.
                  foreach (var directory in Directory.GetDirectories(currentFolder))
                    {
                      var directoryInfo = new DirectoryInfo(directory);
                      var item = new FileItem
                                   {
                                    Path = directory, 
                                    Name = Path.GetFileName(directory), 
                                    Date =
                                    directoryInfo.LastWriteTime.ToString(this.DateFormat, CultureInfo.InvariantCulture), 
                                    Image = FileInfoHelper.GetSmallImage(directory, true)
                                  };
                      items.Add(item);
                    }
                }
              else
                {
                  foreach (var file in Directory.GetFiles(currentFolder))
                    {
                      if (!string.IsNullOrEmpty(this.SelectedFileFilterExtension))
                        {
                          // Each entry of the ';'-separated filter is trimmed and compared,
                          // ignoring case, with the extension including its dot or with the whole
                          // file name. For example, "*.txt; .log" matches "a.LOG" and a file
                          // literally named "*.txt", but not "a.txt".
                          if (!this.SelectedFileFilterExtension.Split(';').Select(instance => instance.Trim()).Any(
                                x =>
                                x.Equals(Path.GetExtension(file), StringComparison.InvariantCultureIgnoreCase)
                                || x.Equals(Path.GetFileName(file), StringComparison.InvariantCultureIgnoreCase)))
                            {
                              continue;
                            }
                        }

                      var fileInfo = new FileInfo(file);
                      var item = new FileItem
                                   {
                                     Path = file, 
                                     Name = Path.GetFileName(file), 
                                     Date = fileInfo.LastWriteTime.ToString(this.DateFormat, CultureInfo.InvariantCulture), 
                                     Size = string.Format("{0}", fileInfo.Length / 1024), 
                                     Type = FileInfoHelper.GetFileType(file), 
                                     Image = FileInfoHelper.GetSmallImage(file, true)
                                   };

                      items.Add(item);
                    }
                }
            }
        }
      catch (UnauthorizedAccessException)
        {
          // Prevent the application from crashing
          // because of not having all required file+folders
          // permisons.
        }

      // A new read-only wrapper is assigned each time, so the Folder notification always carries a
      // fresh instance.
      this.Folder = new System.Collections.ObjectModel.ReadOnlyCollection<FileItem>(items);
    }

    #endregion
  }
}
