using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using VelnoLin.Fundamentals.UI.Controls.OpenDialog.Helper;
using VelnoLin.Fundamentals.UI.Controls.OpenDialog.Utilities;

namespace VelnoLin.Fundamentals.UI.Controls.OpenDialog.Model
{
    /// <summary>
    /// The data container to build the folder treeview and the files list.
    /// </summary>
    internal class OpenDialogModel
    {
        /// <summary>
        /// The root is built once in the constructor; GetComputer only replaces its children, so
        /// the same root instance is returned every time.
        /// </summary>
        private readonly object _root;
        private KnownFolder[] _enabledKnownFolder;

        /// <summary>
        /// Constructor for OpenDialogModel.
        /// </summary>
        public OpenDialogModel()
        {
            // Set the known folders to show under the root.
            _enabledKnownFolder = new[] { KnownFolder.Desktop, KnownFolder.Documents, KnownFolder.Downloads, KnownFolder.Pictures };

            // Load the computer.
            _root = new OpenFolderRoot
            {
                Name = "Computer",
                Image = FileInfoHelper.GetComputerImage(false),
            };
        }

        /// <summary>
        /// Gets the file tree root.
        /// </summary>
        public OpenFolderRoot Root => (OpenFolderRoot)_root;

        /// <summary>
        /// Gets the computer folders.
        /// </summary>
        /// <returns>The folder being retrieved.</returns>
        public OpenFolderRoot GetComputer()
        {
            try
            {
                // Drives are added before known folders, which fixes the order the tree shows them
                // in.
                List<OpenFolderItem> openFolders = new List<OpenFolderItem>();
                
                // Get the drives from Computer.
                DriveInfo[] drives = DriveInfo.GetDrives();
                for (int i = 0; i < drives.Length; i++)
                {
                    OpenFolderItem folderItem = BuildFolderItemFromDrive(drives[i]);

                    // Null marks a drive that is not ready or failed to load; it is skipped, not
                    // fatal.
                    if (folderItem != null)
                    {
                        openFolders.Add(folderItem);
                    }
                }

                // Get the folders from Computer.
                for (int i = 0; i < _enabledKnownFolder.Length; i++)
                {
                    OpenFolderItem folderItem = BuildFolderItemForSpecialFolders(_enabledKnownFolder[i]);

                    if (folderItem != null)
                    {
                        openFolders.Add(folderItem);
                    }
                }

                ((OpenFolderItem)_root).Children = openFolders;

                // If anything past the per-item handlers throws, null is returned and the earlier
                // children stay in place.
                return Root;
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                return null;
            }
        }

        /// <summary>
        /// Builds a folder <see cref="OpenFolderItem"/> from the <see cref="KnownFolder"/>.
        /// </summary>
        /// <param name="knownFolder">The <see cref="KnownFolder"/> to build with.</param>
        /// <returns>The <see cref="OpenFolderItem"/> created from the <see cref="KnownFolder"/>.</returns>
        private OpenFolderItem BuildFolderItemForSpecialFolders(OpenDialog.Helper.KnownFolder knownFolder)
        {
            try
            {
                OpenFolderItem openFolder = new OpenFolderItem(KnownFolders.GetPath(knownFolder));
                // The display name is the enum member name, for example "Downloads", not a
                // localized shell name.
                openFolder.Name = knownFolder.ToString();
                openFolder.Image = FileInfoHelper.GetSmallImage(openFolder.Path, false);
                return openFolder;
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                // A known folder whose path cannot be resolved is left out of the tree.
                return null;
            }
        }

        /// <summary>
        /// Builds a folder <see cref="OpenFolderItem"/> from the <see cref="DriveInfo"/>.
        /// </summary>
        /// <param name="drive">The <see cref="DriveInfo"/> to build with.</param>
        /// <returns>The <see cref="OpenFolderItem"/> created from the <see cref="DriveInfo"/>.</returns>
        private OpenFolderItem BuildFolderItemFromDrive(DriveInfo drive)
        {
            try
            {
                // Drives that are not ready, such as an empty optical drive, are skipped before
                // VolumeLabel is read.
                if (!drive.IsReady)
                {
                    return null;
                }

                // Build volume title.
                StringBuilder volumeTitle = new StringBuilder();
                volumeTitle.Append(drive.VolumeLabel);

                volumeTitle.Append(" (");
                // The trailing separator is dropped from the drive name, so "C:\" with label "OS"
                // gives "OS (C:) ".
                volumeTitle.Append(drive.Name, 0, drive.Name.Length - 1);
                volumeTitle.Append(") ");

                // The full drive name with its separator is kept as the path so the icon lookup
                // sees a root folder.
                OpenFolderItem openFolder = new OpenFolderItem(drive.Name);
                openFolder.Name = volumeTitle.ToString();
                openFolder.Image = FileInfoHelper.GetSmallImage(openFolder.Path, false);
                return openFolder;
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                return null;
            }
        }
    }
}
