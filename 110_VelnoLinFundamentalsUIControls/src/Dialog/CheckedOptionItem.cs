using System.ComponentModel;

namespace VelnoLin.Fundamentals.UI.Controls.Dialog
{
    /// <summary>
    /// A check box shown in a checked options dialog. While a mandatory item is not checked, the
    /// dialog's non-cancel options stay disabled; the control listens for IsChecked changes.
    /// </summary>
    public class CheckedOptionItem : INotifyPropertyChanged
    {
        private readonly string description;
        private readonly bool isMandatory;
        private bool? isChecked;

        public CheckedOptionItem(string description, bool isMandatory = false, bool? isChecked = false)
        {
            this.description = description;
            this.isMandatory = isMandatory;
            this.isChecked = isChecked;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Description => description;

        public bool IsMandatory => isMandatory;

        /// <summary>
        /// Null is the indeterminate state of a three-state check box and counts as unchecked.
        /// </summary>
        public bool? IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                {
                    return;
                }

                isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            }
        }
    }
}
