using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using VelnoLin.Fundamentals.UI.Controls.OpenDialog.Framework;
using VelnoLin.Fundamentals.UI.Controls.OpenDialog.Model;

namespace VelnoLin.Fundamentals.UI.Controls.OpenDialog
{
    /// <summary>
    /// The constructor of the open dialog view model: empty collections, the commands and the
    /// default texts, so a new dialog can be bound and shown before the caller sets anything.
    /// </summary>
    public partial class OpenDialogViewModelBase
    {
        public OpenDialogViewModelBase()
        {
            DateFormat = Din13551DateFormat;
            // The hint properties are still null here, so the mode hints start as null.
            // UpdateFolder returns early because no folder is selected yet.
            IsDirectoryChooser = false;
            // Sets OpenVisibility, SaveVisibility and the caption "Open".
            IsSaveDialog = false;

            Items = new ObservableCollection<OpenFolderRoot>();
            Folder = new List<FileItem>();
            _fileFilterExtensions = new ObservableCollection<string>();
            // The SelectedFiles setter updates the paths only for a non-empty list, so the paths
            // get their own empty list.
            SelectedFilePaths = new List<string>();
            // Must precede any binding of the summaries and the Open command, which read
            // _selectedFiles.Count without a null check.
            SelectedFiles = new List<FileItem>();

            AddNetworkPathCommand = new RelayCommand(DoAddUncPath, CanAddUncPath);
            ToggleNetworkPathVisiblity = new RelayCommand(DoShowAddUncPath, CanShowAddUncPath);
            OpenCommand = new RelayCommand(DoOpen, CanOpen);
            CancelCommand = new RelayCommand(DoCancel);

            OpenText = "Open";
            CancelText = "Cancel";
            SaveText = "Save";
            FileNameText = "File name: ";
            FileFilterText = "File filter: ";
            NameText = "Name";
            DateText = "Date";
            TypeText = "Type";
            SizeText = "Size [KB]";
            _defaultAddNetworkPathText = "add";
            _defaultNetworkPathText = " network path";
            _defaultUsernameText = "user name";
            _defaultPasswordText = "password";
            AddNetworkPathText = _defaultAddNetworkPathText;
            NetworkPathText = _defaultNetworkPathText;
            UsernameText = _defaultUsernameText;
            PasswordText = _defaultPasswordText;
            ShowNetworkPathText = "network path";
            // The network path panel stays hidden until it is toggled.
            NetworkPathVisible = Visibility.Collapsed;
        }
    }
}
