using System.Windows.Input;

namespace VelnoLin.Presentation.Common.Commands
{
    /// <summary>
    /// Reaches a command exposed as <see cref="ICommand"/> as the command class that made it.
    /// </summary>
    public static class CommandCastExtensions
    {
        /// <summary>
        /// The command as <typeparamref name="TCommand"/>; throws <see cref="System.InvalidCastException"/> when it is another kind.
        /// </summary>
        public static TCommand Cast<TCommand>(this ICommand command) where TCommand : class, ICommand
        {
            return (TCommand)command;
        }
    }
}
