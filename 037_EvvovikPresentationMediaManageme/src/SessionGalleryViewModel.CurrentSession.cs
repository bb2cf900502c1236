using System.ComponentModel;
using System.Windows.Input;

namespace Evvovik.Presentation.MediaManagement
{
    internal sealed partial class SessionGalleryViewModel
    {
        /// <summary>
        /// Edits of the current session's entry (its name, its changed state) decide whether the
        /// session can be saved, so WPF is made to query the commands' CanExecute again.
        /// </summary>
        private void HandleCurrentSessionPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
