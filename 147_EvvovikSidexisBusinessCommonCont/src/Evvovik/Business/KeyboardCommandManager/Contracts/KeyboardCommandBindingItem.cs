using System;
using System.Windows.Input;

namespace Evvovik.Business.KeyboardCommandManager.Contracts
{
    /// <summary>
    /// One key binding registered with the keyboard command dispatcher: which host registered it,
    /// the key and exact modifier combination, what runs and when it may run.
    /// </summary>
    public sealed class KeyboardCommandBindingItem : IEquatable<KeyboardCommandBindingItem>
    {
        /// <param name="hostControl">The type of the registering host; bindings are grouped by its name.</param>
        /// <param name="key">The key that triggers the binding.</param>
        /// <param name="modifierKeys">The modifier combination that must be pressed exactly.</param>
        /// <param name="execute">Runs with the key event when the binding is chosen.</param>
        /// <param name="canExecute">Gets (isInModalContext, isInputFieldFocussed) and decides whether the binding runs.</param>
        /// <param name="priority">The tier in which the dispatcher considers the binding.</param>
        public KeyboardCommandBindingItem(Type hostControl, Key key, ModifierKeys modifierKeys, Action<KeyEventArgs> execute, Func<bool, bool, bool> canExecute, KeyboardEventPriority priority)
        {
            HostControl = hostControl ?? throw new ArgumentNullException(nameof(hostControl));
            Key = key;
            ModifierKeys = modifierKeys;
            Execute = execute ?? throw new ArgumentNullException(nameof(execute));
            CanExecute = canExecute ?? ((isInModalContext, isInputFieldFocussed) => true);
            Priority = priority;
        }

        public Type HostControl { get; }

        public Key Key { get; }

        public ModifierKeys ModifierKeys { get; }

        public Action<KeyEventArgs> Execute { get; }

        public Func<bool, bool, bool> CanExecute { get; }

        public KeyboardEventPriority Priority { get; }

        /// <summary>
        /// Two bindings are the same when the same host binds the same key combination with the same
        /// priority to the same handler, so registering one twice does not add it twice.
        /// </summary>
        public bool Equals(KeyboardCommandBindingItem other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return HostControl == other.HostControl
                   && Key == other.Key
                   && ModifierKeys == other.ModifierKeys
                   && Priority == other.Priority
                   && Equals(Execute, other.Execute);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as KeyboardCommandBindingItem);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = HostControl.GetHashCode();
                hash = (hash * 397) ^ (int)Key;
                hash = (hash * 397) ^ (int)ModifierKeys;
                hash = (hash * 397) ^ (int)Priority;
                return hash;
            }
        }
    }
}
