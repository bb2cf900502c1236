namespace VelnoLin.Fundamentals.UI.Controls.OpenDialog.Model
{
    /// <summary>
    /// A top entry of the folder tree: the computer with its drives and known folders, or a network
    /// path the user added.
    /// </summary>
    public class OpenFolderRoot : OpenFolderItem
    {
        private bool _isNetworkPath;

        /// <summary>
        /// True for a root added as a UNC network path; such roots are compared by name to refuse
        /// duplicates.
        /// </summary>
        public bool IsNetworkPath
        {
            get => _isNetworkPath;
            set
            {
                _isNetworkPath = value;
                OnPropertyChanged("IsNetworkPath");
            }
        }
    }
}
