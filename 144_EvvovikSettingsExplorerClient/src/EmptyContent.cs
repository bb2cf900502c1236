/*
 * Supplies a settings content with nothing to edit: it always reports unmodified, valid and no
 * restart needed, ignores writes, and does nothing on save, reset or close.
 */
using System.Windows.Controls;

namespace Evvovik.SettingsExplorer.Client
{
    internal class EmptyContent : VelnoLin.Shell.Contracts.Settings.IContent, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each read builds a new, empty control.
        /// </summary>
        public object View => new Control();

        public bool IsModified { get => false; set { } }

        public bool IsValid => true;

        public string ValidationError { get => string.Empty; set { } }

        public bool IsRestartRequired { get => false; set { } }

        public void Save()
        { }

        public void Reset()
        { }

        public void Close()
        { }
    }
}
