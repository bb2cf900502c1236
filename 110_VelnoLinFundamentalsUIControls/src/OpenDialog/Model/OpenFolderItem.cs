using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using VelnoLin.Fundamentals.UI.Controls.OpenDialog.Framework;
using VelnoLin.Fundamentals.UI.Controls.OpenDialog.Utilities;

namespace VelnoLin.Fundamentals.UI.Controls.OpenDialog.Model
{
    /// <summary>
    /// A folder in the open dialog's folder tree. Unless children are assigned, they are read from
    /// the file system the first time they are asked for, so the tree only walks the folders the
    /// user opens.
    /// </summary>
    public class OpenFolderItem : ViewModelBase
    {
        private string _name;
        private string _path;
        private ImageSource _image;
        private bool _isExpanded;
        private bool _isSelected;
        private IList<OpenFolderItem> _children;

        public OpenFolderItem()
        {
        }

        public OpenFolderItem(string path)
        {
            _path = path;
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Path
        {
            get => _path;
            set
            {
                _path = value;
                OnPropertyChanged("Path");
            }
        }

        public ImageSource Image
        {
            get => _image;
            set
            {
                _image = value;
                OnPropertyChanged("Image");
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// The subfolders. Read on first access from <see cref="Path"/>; a folder without a path, or
        /// one that cannot be read, has none.
        /// </summary>
        public IList<OpenFolderItem> Children
        {
            get
            {
                if (_children == null)
                {
                    _children = LoadChildren();
                }

                return _children;
            }

            set
            {
                _children = value;
                OnPropertyChanged("Children");
            }
        }

        /// <summary>
        /// The name, so a tree without an item template shows the folder's name.
        /// </summary>
        public override string ToString()
        {
            return Name ?? Path ?? string.Empty;
        }

        private IList<OpenFolderItem> LoadChildren()
        {
            var children = new List<OpenFolderItem>();

            if (string.IsNullOrEmpty(_path))
            {
                return children;
            }

            try
            {
                foreach (string directory in Directory.GetDirectories(_path))
                {
                    var directoryInfo = new DirectoryInfo(directory);

                    // Hidden and system folders are left out of the tree.
                    if ((directoryInfo.Attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0)
                    {
                        continue;
                    }

                    children.Add(new OpenFolderItem(directory)
                    {
                        Name = directoryInfo.Name,
                        Image = FileInfoHelper.GetSmallImage(directory, true),
                    });
                }
            }
            catch (Exception exception) when (exception is UnauthorizedAccessException || exception is IOException)
            {
                // A folder that cannot be listed shows no subfolders.
            }

            return children;
        }
    }
}
