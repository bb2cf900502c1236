using System;
using System.ComponentModel;
using System.Windows.Input;

namespace VelnoLin.Presentation.Common.Contracts.ContextMenu
{
    /// <summary>
    /// A checkable context menu entry that switches a state: it shows <c>label</c> and the first
    /// icon while unchecked, <c>alternativeLabel</c> and the alternative icon while checked.
    /// </summary>
    public class ContextMenuToggleItem : ContextMenuItem
    {
        private readonly string _label;
        private readonly string _alternativeLabel;

        /// <summary>An entry that runs <paramref name="command"/> (without parameter) to toggle.</summary>
        public ContextMenuToggleItem(string name, string label, string alternativeLabel, ICommand command, string toolTip,
            string iconName, string alternativeIconName, Func<bool> isChecked)
            : this(label, alternativeLabel, ToggleAction(command), () => command.CanExecute(null), toolTip, iconName, isChecked,
                alternativeIconName, name)
        {
        }

        /// <summary>
        /// An entry that runs <paramref name="toggle"/> while <paramref name="isEnabled"/> holds;
        /// <paramref name="isChecked"/> tells the current state.
        /// </summary>
        public ContextMenuToggleItem(string label, string alternativeLabel, Action toggle, Func<bool> isEnabled, string toolTip,
            string iconName, Func<bool> isChecked, string alternativeIconName, string name = null)
            : base(name, label, toggle, isEnabled, toolTip, iconName, isChecked ?? (() => false))
        {
            _label = label;
            _alternativeLabel = alternativeLabel;
            CheckedStateIconResourceKey = alternativeIconName;
            UpdateText();
            PropertyChanged += OnPropertyChanged;
        }

        private static Action ToggleAction(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            return () => command.Execute(null);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsChecked))
            {
                UpdateText();
            }
        }

        private void UpdateText()
        {
            Text = IsChecked && _alternativeLabel != null ? _alternativeLabel : _label;
        }
    }
}
