using System;
using System.Collections.Generic;
using VelnoLin.Presentation.Common;
using Evvovik.DirectoryMonitoring.Configuration;

namespace Evvovik.DirectoryMonitoring.Tools
{
    /// <summary>
    /// One monitor in the settings page: an editable copy of a <see cref="DirectoryMonitorConfiguration"/>
    /// that raises a change for every edited property. The page validates it through
    /// <see cref="MonitoringConfigurationValidator"/>.
    /// </summary>
    public class DirectoryMonitorConfigurationViewModel : ViewModelBase
    {
        private string _name;
        private string _directory;
        private string _icon;
        private bool _includeSubfolders;
        private bool _deleteSourceFiles;
        private bool _interactiveAssociation;

        public DirectoryMonitorConfigurationViewModel(DirectoryMonitorConfiguration configuration, MonitoringConfigurationValidator monitoringConfigurationValidator)
        {
            Guid = configuration.Guid;
            _name = configuration.Name;
            _directory = configuration.Directory;
            _icon = configuration.Icon;
            _includeSubfolders = configuration.IncludeSubfolders;
            _deleteSourceFiles = configuration.DeleteSourceFiles;
            _interactiveAssociation = configuration.InteractiveAssociation;
            // A copy, so edits do not reach the stored configuration before it is saved.
            FileExtensions = new List<string>(configuration.FileExtensions ?? new List<string>());
        }

        public Guid Guid { get; }

        public string Name
        {
            get => _name;
            set => CompareSetRaiseProperty(ref _name, value);
        }

        public string Directory
        {
            get => _directory;
            set => CompareSetRaiseProperty(ref _directory, value);
        }

        public string Icon
        {
            get => _icon;
            set => CompareSetRaiseProperty(ref _icon, value);
        }

        public bool IncludeSubfolders
        {
            get => _includeSubfolders;
            set => CompareSetRaiseProperty(ref _includeSubfolders, value);
        }

        public bool DeleteSourceFiles
        {
            get => _deleteSourceFiles;
            set => CompareSetRaiseProperty(ref _deleteSourceFiles, value);
        }

        public bool InteractiveAssociation
        {
            get => _interactiveAssociation;
            set => CompareSetRaiseProperty(ref _interactiveAssociation, value);
        }

        /// <summary>
        /// The monitored file extensions; the settings page rebuilds this list in place.
        /// </summary>
        public List<string> FileExtensions { get; }
    }
}
