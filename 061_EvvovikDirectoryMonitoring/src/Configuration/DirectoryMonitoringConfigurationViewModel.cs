/*
 * Backs the editor for the list of directory monitors. Stored configurations are wrapped in
 * per-monitor view models, and the selected monitor's extensions are mirrored into two lists:
 * supported extensions it does not monitor yet, and those it monitors. Each edit of a monitor or
 * its extension lists compares all monitors with the stored configuration, reports the result
 * through the modified callback, and then validates the selected monitor, reporting errors through
 * the error callback. The monitored extensions decide whether background import is allowed; when
 * it is not, the monitor is forced to interactive association. Saving hands every monitor to the
 * model, which stores them and re-registers devices.
 */
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Evvovik.DirectoryMonitoring.Tools;

namespace Evvovik.DirectoryMonitoring.Configuration
{
    public class DirectoryMonitoringConfigurationViewModel : ViewModelBase
    {
        #region Backing Fields

        private readonly DirectoryMonitoringConfigurationModel _directoryMonitoringConfigurationModel;
        private readonly MonitoringConfigurationValidator _monitoringConfigurationValidator;
        /// <summary>
        /// Receives the validator's error text; an empty string marks the configuration valid.
        /// </summary>
        private readonly Action<string> _onValidChanged;
        /// <summary>
        /// Receives whether the edited monitors differ from the stored configuration.
        /// </summary>
        private readonly Action<bool> _onModifiedChanged;
        private ObservableCollection<DirectoryMonitorConfigurationViewModel> _monitors;
        private DirectoryMonitorConfigurationViewModel _selectedMonitor;
        /// <summary>
        /// Available extensions of the selected monitor; rebuilt from the supported list on every
        /// selection change.
        /// </summary>
        private ObservableCollection<string> _fileExtensions;
        private string _selectedFileExtension;
        private ObservableCollection<string> _monitoredFileExtensions;
        private string _selectedMonitoredFileExtension;
        private string _globalErrorString;
        private IOwsUICommand _addMonitorCommand;
        private IOwsUICommand _deleteMonitorCommand;
        private IOwsUICommand _selectFolderCommand;
        private IOwsUICommand _selectIconCommand;
        private IOwsUICommand _deleteIconCommand;
        private IOwsUICommand _addFileExtensionCommand;
        private IOwsUICommand _removeFileExtensionCommand;
        private IOwsUICommand _addAllFileExtensionsCommand;
        private IOwsUICommand _removeAllFileExtensionsCommand;
        private bool _isValid;
        #endregion

        #region Constructor

        public DirectoryMonitoringConfigurationViewModel(DirectoryMonitoringConfigurationModel directoryMonitoringConfigurationModel, 
            MonitoringConfigurationValidator monitoringConfigurationValidator, Action<string> onValidChanged, Action<bool> onModifiedChanged)
        {
            _monitoringConfigurationValidator = monitoringConfigurationValidator;
            _onModifiedChanged = onModifiedChanged;
            _onValidChanged = onValidChanged;
            _directoryMonitoringConfigurationModel = directoryMonitoringConfigurationModel;

            // Each stored configuration is wrapped in its own view model sharing the same
            // validator.
            _monitors = new ObservableCollection<DirectoryMonitorConfigurationViewModel>(
                 directoryMonitoringConfigurationModel.GetMonitors().Select(m=> new DirectoryMonitorConfigurationViewModel(m, monitoringConfigurationValidator))
            );

            _fileExtensions = new ObservableCollection<string>();
            _monitoredFileExtensions = new ObservableCollection<string>();

            // Starts valid so AddMonitorCommand can run before any validation has happened.
            IsValid = true;

            if (_monitors.Any())
            {
                // Every property change of a monitor re-runs the modification check and
                // validation; AddMonitorCommand subscribes new monitors and DeleteMonitorCommand
                // unsubscribes removed ones.
                _monitors.ForEach(m => m.PropertyChanged += CheckModificationHandler);

                // Selecting the first monitor fills both extension lists through
                // SelectedMonitorChanged.
                SelectedMonitor = _monitors.First();
            }
        }

        ~DirectoryMonitoringConfigurationViewModel()
        {
            _monitors.ForEach(monitor => monitor.PropertyChanged -= CheckModificationHandler);
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Collection of all Directory monitoring configurations
        /// </summary>
        public ObservableCollection<DirectoryMonitorConfigurationViewModel> Monitors => _monitors;

        /// <summary>
        /// Current selected directory monitoring configuration
        /// </summary>
        public DirectoryMonitorConfigurationViewModel SelectedMonitor
        {
            get => _selectedMonitor;
            set
            {
                // Assigning the monitor already selected does not rebuild the extension lists.
                if (value != _selectedMonitor)
                {
                    _selectedMonitor = value;
                    RaisePropertyChanged("SelectedMonitor");

                    // Update dependend properties
                    SelectedMonitorChanged();
                }
            }
        }

        /// <summary>
        /// List of all unused file extensions
        /// </summary>
        public ObservableCollection<string> FileExtensions => _fileExtensions;

        /// <summary>
        /// Current selected file extension from list: FileExtensions
        /// </summary>
        public string SelectedFileExtension
        {
            get => _selectedFileExtension;
            set => CompareSetRaiseProperty(ref _selectedFileExtension, value, () => SelectedFileExtension);
        }


        /// <summary>
        /// List of all monitored file extensions
        /// </summary>
        public ObservableCollection<string> MonitoredFileExtensions => _monitoredFileExtensions;

        /// <summary>
        /// Current selected file extension from list: MonitoredFileExtensions
        /// </summary>
        public string SelectedMonitoredFileExtension
        {
            get => _selectedMonitoredFileExtension;
            set => CompareSetRaiseProperty(ref _selectedMonitoredFileExtension, value, () => SelectedMonitoredFileExtension);
        }

        /// <summary>
        /// Set/Get interactive association flag
        /// </summary>
        public bool InteractiveAssociation
        {
            // Reads false when nothing is selected; the setter expects a selection.
            get => SelectedMonitor != null && SelectedMonitor.InteractiveAssociation;

            set
            {
                SelectedMonitor.InteractiveAssociation = value;
                RaisePropertyChanged("InteractiveAssociation");
            }
        }

        /// <summary>
        /// Set/Get automatic association flag
        /// </summary>
        public bool AutomaticAssociation
        {
            // Opposite view of the same flag as InteractiveAssociation, so setting either one also
            // changes what the other returns.
            get => SelectedMonitor != null && !SelectedMonitor.InteractiveAssociation;

            set
            {
                SelectedMonitor.InteractiveAssociation = value == false;
                RaisePropertyChanged("AutomaticAssociation");
            }
        }

        /// <summary>
        /// Return true if there is no validation error.
        /// Otherwise false 
        /// </summary>
        /// <value>
        /// The is valid.
        /// </value>
        public bool IsValid
        {
            get => _isValid;
            // Changed only by the constructor and Validate.
            private set => _isValid = value;
        }

        /// <summary>
        /// Set/Get enable/disable edit control elements
        /// </summary>
        public bool IsEditEnabled { get; private set; }

        /// <summary>
        /// Set/Get the allowance of background import, e.g. *.dcm files allowed to background import
        /// </summary>
        public bool BackgroundImportAllowed { get; private set; }

        /// <summary>
        /// Returns IconImage of the selected directory monitoring configuration
        /// </summary>
        public ImageSource IconImage
        {
            get
            {
                if (SelectedMonitor == null)
                {
                    return null;
                }

                // A null or empty icon, e.g. after DeleteIconCommand, is replaced by the default
                // and written back into the monitor, so reading this property can change the
                // monitor.
                if (string.IsNullOrEmpty(SelectedMonitor.Icon))
                {
                    SelectedMonitor.Icon = _directoryMonitoringConfigurationModel.GetDefaultMonitorIconResourceString();
                }

                return IconLoader.GetImageSourceFromResourceString(SelectedMonitor.Icon);
            }
        }

        /// <summary>
        /// Get or set the global error string, e.g. duplicate name of directory monitoring configuration
        /// </summary>
        public string GlobalErrorString
        {
            get => _globalErrorString;
            set => CompareSetRaiseProperty(ref _globalErrorString, value, () => GlobalErrorString);
        }

        #endregion

        #region Commands
        public IOwsUICommand AddMonitorCommand =>
            _addMonitorCommand ?? (_addMonitorCommand = new OwsUICommand(() =>
            {
                // The name is generated from the current, unsaved monitors, so monitors added
                // earlier in the same session count for the numbering.
                var monitor = new DirectoryMonitorConfigurationViewModel(_directoryMonitoringConfigurationModel.CreateMonitorConfiguration(Monitors.ToDirectoryMonitoringConfiguration()), _monitoringConfigurationValidator);
                _monitors.Add(monitor);

                monitor.PropertyChanged += CheckModificationHandler;

                // Selecting the new monitor rebuilds the extension lists and runs the modification
                // check.
                SelectedMonitor = monitor;
            },
                 () => IsValid));          

        public IOwsUICommand DeleteMonitorCommand =>
            _deleteMonitorCommand ?? (_deleteMonitorCommand = new OwsUICommand(() =>
            {
                // Single expects exactly one monitor with the selected Guid.
                var monitorToRemove = _monitors.Single(m => m.Guid == SelectedMonitor.Guid);
                monitorToRemove.PropertyChanged -= CheckModificationHandler;
                _monitors.Remove(monitorToRemove);

                // When the last monitor is removed, the selection is cleared and Validate resets
                // the state to valid.
                if (!_monitors.Any())
                {
                    SelectedMonitor = null;
                    Validate();
                }
            },
                 () => SelectedMonitor != null));

        public IOwsUICommand SelectFolderCommand =>
            _selectFolderCommand ?? (_selectFolderCommand = new OwsUICommand(() =>
            {
                SelectedMonitor.Directory = DirectorySelector.SelectDirectory(SelectedMonitor.Directory);
                // Raised for the whole SelectedMonitor so bindings to its fields, including the
                // new directory, refresh.
                RaisePropertyChanged("SelectedMonitor");
            },
                 () => SelectedMonitor != null));

        public IOwsUICommand SelectIconCommand =>
            _selectIconCommand ?? (_selectIconCommand = new OwsUICommand(() =>
            {
                SelectedMonitor.Icon = IconSelector.SelectIcon(SelectedMonitor.Icon);
                RaisePropertyChanged("IconImage");
            },
                 () => SelectedMonitor != null));

        public IOwsUICommand DeleteIconCommand =>
            _deleteIconCommand ?? (_deleteIconCommand = new OwsUICommand(() =>
            {
                // Null makes the IconImage getter fall back to the default icon.
                SelectedMonitor.Icon = null;
                RaisePropertyChanged("IconImage");
            },
                 () => SelectedMonitor != null));


        public IOwsUICommand AddFileExtensionCommand =>
            _addFileExtensionCommand ?? (_addFileExtensionCommand = new OwsUICommand(() =>
            {
                // Moves the extension between the two lists, then copies the whole monitored list
                // into the monitor so both hold the same order.
                _monitoredFileExtensions.Add(SelectedFileExtension);
                _fileExtensions.Remove(SelectedFileExtension);

                SelectedMonitor.FileExtensions.Clear();
                SelectedMonitor.FileExtensions.AddRange(_monitoredFileExtensions);

                MonitoredFileExtensionsChanged();
            },
                 () => SelectedMonitor != null && _fileExtensions.Any() && SelectedFileExtension != null));

        public IOwsUICommand RemoveFileExtensionCommand =>
            _removeFileExtensionCommand ?? (_removeFileExtensionCommand = new OwsUICommand(() =>
            {
                _fileExtensions.Add(SelectedMonitoredFileExtension);
                _monitoredFileExtensions.Remove(SelectedMonitoredFileExtension);

                SelectedMonitor.FileExtensions.Clear();
                SelectedMonitor.FileExtensions.AddRange(_monitoredFileExtensions);

                MonitoredFileExtensionsChanged();
            },
                 () => SelectedMonitor != null && _monitoredFileExtensions.Any() && SelectedMonitoredFileExtension != null));


        public IOwsUICommand AddAllFileExtensionsCommand =>
            _addAllFileExtensionsCommand ?? (_addAllFileExtensionsCommand = new OwsUICommand(() =>
            {
                // Replaces the monitored list with all supported extensions, so a monitored
                // extension missing from the supported list is dropped.
                _monitoredFileExtensions.Clear();
                _monitoredFileExtensions.AddRange(_directoryMonitoringConfigurationModel.GetSupportedFileExtensions());
                _fileExtensions.Clear();

                SelectedMonitor.FileExtensions.Clear();
                SelectedMonitor.FileExtensions.AddRange(_monitoredFileExtensions);

                MonitoredFileExtensionsChanged();
            },
                 () => SelectedMonitor != null && _fileExtensions.Any()));

        public IOwsUICommand RemoveAllFileExtensionsCommand =>
            _removeAllFileExtensionsCommand ?? (_removeAllFileExtensionsCommand = new OwsUICommand(() =>
            {
                // Resets both lists so that every supported extension is available again and none
                // is monitored.
                _fileExtensions.Clear();
                _fileExtensions.AddRange(_directoryMonitoringConfigurationModel.GetSupportedFileExtensions());

                _monitoredFileExtensions.Clear();

                SelectedMonitor.FileExtensions.Clear();
                SelectedMonitor.FileExtensions.AddRange(_monitoredFileExtensions);

                MonitoredFileExtensionsChanged();
            },
                 () => SelectedMonitor != null && _monitoredFileExtensions.Any()));

        #endregion

        #region Public Functions

        /// <summary>
        /// Save edited directory monitoring configuration
        /// </summary>
        public void SaveConfiguration()
        {
            // Converts all monitor view models, not just the selected one, and passes them to the
            // model.
            _directoryMonitoringConfigurationModel.SaveMonitors(Monitors.ToDirectoryMonitoringConfiguration());
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Any property change of any monitor leads to the same full check.
        /// </summary>
        private void CheckModificationHandler(object sender, PropertyChangedEventArgs e)
        {
            CheckModification();
        }

        /// <summary>
        /// Update dependend properties on selected monitor (directory monitoring configuration) changed
        /// </summary>
        private void SelectedMonitorChanged()
        {
            // Without a selection both lists are emptied and editing is disabled.
            if (SelectedMonitor == null)
            {
                _fileExtensions.Clear();
                _monitoredFileExtensions.Clear();

                IsEditEnabled = false;
            }
            else
            {
                _monitoredFileExtensions.Clear();
                _monitoredFileExtensions.AddRange(SelectedMonitor.FileExtensions);

                _fileExtensions.Clear();
                // Available means supported minus what the monitor already has; e.g. supported
                // {*.dcm, *.tif} with monitored {*.dcm} leaves {*.tif}.
                _fileExtensions.AddRange(_directoryMonitoringConfigurationModel.GetSupportedFileExtensions().Except(SelectedMonitor.FileExtensions));

                // Editing is enabled only if the configuration was valid when the selection
                // changed.
                IsEditEnabled = IsValid;
            }

            MonitoredFileExtensionsChanged();

            RaisePropertyChanged("IsEditEnabled");
            RaisePropertyChanged("IconImage");
        }

        private void MonitoredFileExtensionsChanged()
        {
            CheckBackgroundImportAllowed();
            CheckModification();
        }

        /// <summary>
        /// Check the allowance of background import and update dependend properties
        /// e.g. *.dcm files allowed to background import
        /// </summary>
        private void CheckBackgroundImportAllowed()
        {
            BackgroundImportAllowed = _directoryMonitoringConfigurationModel.BackgroundImportAllowed(MonitoredFileExtensions);

            // When background import is allowed, the existing association choice is kept
            // unchanged.
            if (!BackgroundImportAllowed && SelectedMonitor != null)
            {
                // Allow only interactive association when background import is not allowed
                SelectedMonitor.InteractiveAssociation = true;
            }

            // Both association properties are raised because either may have been forced by the
            // step above.
            RaisePropertyChanged("InteractiveAssociation");
            RaisePropertyChanged("AutomaticAssociation");
            RaisePropertyChanged("BackgroundImportAllowed");
        }


        /// <summary>
        /// Check modification on directory monitoring configuration
        /// </summary>
        private void CheckModification()
        {
            // Each check loads the stored configuration again and compares it with the current
            // monitors.
            var isModified = Monitors.ToDirectoryMonitoringConfiguration().CheckModification(_directoryMonitoringConfigurationModel.GetMonitors());

            _onModifiedChanged(isModified);

            // Without a selection validation is skipped; DeleteMonitorCommand validates the empty
            // list itself.
            if (SelectedMonitor != null)
            {
                Validate();
            }
        }

        /// <summary>
        /// Validate the directory monitoring configuration
        /// </summary>
        private void Validate()
        {
            // With no monitors or no selection the state is reported valid with an empty error
            // text.
            if (!Monitors.Any() || SelectedMonitor == null)
            {
                IsValid = true;
                _onValidChanged(string.Empty);
                RaisePropertyChanged("IsValid");
            }
            else
            {
               // Only the selected monitor is validated, against the whole current list; an empty
               // result means no error.
               GlobalErrorString = _monitoringConfigurationValidator.ValidateMonitor(SelectedMonitor.ToDirectoryMonitorConfiguration(), Monitors.ToDirectoryMonitoringConfiguration());

                var isValid = GlobalErrorString == String.Empty;

                // The callback and IsValid notification fire only when validity flips, so a new
                // error text while already invalid updates GlobalErrorString but is not passed to
                // the callback.
                if (isValid != IsValid)
                {
                    IsValid = isValid;
                    _onValidChanged(GlobalErrorString);
                    RaisePropertyChanged("IsValid");
                }
            }
        }

        #endregion
    }
}
