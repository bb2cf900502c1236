using System;

namespace VelnoLin.Shell.Widgets.Contracts.CommandWidgets
{
    /// <summary>
    /// A widget that runs a command on its context.
    /// </summary>
    public interface ICommandWidgetModel<TContext> : IWidgetModel<TContext>
    {
        /// <summary>
        /// Called by the widget when whether it can execute may have changed; set by its view model.
        /// </summary>
        Action CanExecuteChangedCallback { get; set; }

        /// <summary>
        /// Whether the command can run on the current context.
        /// </summary>
        bool CanExecute();

        /// <summary>
        /// Runs the command on the current context when it can run.
        /// </summary>
        void Execute();
    }

    /// <summary>
    /// A command widget with an on/off state.
    /// </summary>
    public interface IToggleCommandWidgetModel<TContext> : ICommandWidgetModel<TContext>
    {
        bool IsChecked { get; }
    }
}
