using System.Windows.Media;

namespace VelnoLin.Fundamentals.UI.Controls.OpenDialog.Model
{
    /// <summary>
    /// Represents an item of file in the list.
    /// </summary>
    public class FileItem
    {
        /// <summary>
        /// Every field is display text stored as already formatted, so date and size are never
        /// parsed back into numbers here.
        /// </summary>
        private string _name;
        private string _type;
        private string _date;
        private string _size;
        private ImageSource _image;
        /// <summary>
        /// The icon is kept apart from the path and is not refreshed when the path changes.
        /// </summary>
        private string _path;

        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        public string Name
        {
            get => _name;
            set => _name = value;
        }

        /// <summary>
        /// Gets or sets the file type.
        /// </summary>
        public string Type
        {
            get => _type;
            set => _type = value;
        }

        /// <summary>
        /// Gets or sets the file date.
        /// </summary>
        public string Date
        {
            get => _date;
            set => _date = value;
        }

        /// <summary>
        /// Gets or sets the file size.
        /// </summary>
        public string Size
        {
            get => _size;
            set => _size = value;
        }

        /// <summary>
        /// Gets or sets the file icon.
        /// </summary>
        public ImageSource Image
        {
            get => _image;
            set => _image = value;
        }
        
        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        public string Path
        {
            get => _path;
            set => _path = value;
        }
    }
}
