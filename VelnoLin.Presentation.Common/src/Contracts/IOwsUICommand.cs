using System.Windows.Input;

namespace VelnoLin.Presentation.Common.Contracts
{
    /// <summary>A command for views that its owner can ask to re-evaluate CanExecute.</summary>
    public interface IOwsUICommand : ICommand
    {
        /// <summary>Raises <see cref="ICommand.CanExecuteChanged"/>.</summary>
        void RaiseCanExecuteChanged();
    }

    /// <summary>A command with a typed parameter.</summary>
    public interface IOwsUICommand<in T> : IOwsUICommand
    {
        bool CanExecute(T parameter);

        void Execute(T parameter);
    }
}
