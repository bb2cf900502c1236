using System.Windows.Input;
using VelnoLin.Tools.Commands.Contracts;

namespace VelnoLin.Tools.Commands
{
    /// <summary>A key with its modifier keys that triggers a command.</summary>
    public class OwsCommandShortcut : IOwsCommandShortcut
    {
        public OwsCommandShortcut(Key key)
            : this(ModifierKeys.None, key)
        {
        }

        public OwsCommandShortcut(ModifierKeys modifiers, Key key)
        {
            Modifiers = modifiers;
            Key = key;
        }

        public Key Key { get; }

        public ModifierKeys Modifiers { get; }

        public override string ToString()
        {
            // ModifierKeys is a flags enum whose ToString joins names with ", ". Control|Shift
            // with S gives "Control+Shift+S".
            return Modifiers == ModifierKeys.None ? Key.ToString() : Modifiers.ToString().Replace(", ", "+") + "+" + Key;
        }
    }
}
