using System.ComponentModel;

namespace VelnoLin.Fundamentals.UI.Controls.OpenDialog.Framework
{
    /// <summary>
    /// Base for the open dialog's view models (and the other view models that use it): raises
    /// PropertyChanged for a named property.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged; an empty or null name tells listeners that all properties changed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
