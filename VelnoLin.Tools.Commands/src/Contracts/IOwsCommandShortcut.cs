using System.Windows.Input;

namespace VelnoLin.Tools.Commands.Contracts
{
    /// <summary>A key with its modifier keys that triggers a command.</summary>
    public interface IOwsCommandShortcut
    {
        Key Key { get; }

        ModifierKeys Modifiers { get; }
    }
}
