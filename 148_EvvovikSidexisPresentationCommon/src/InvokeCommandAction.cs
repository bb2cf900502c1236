using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Sidexis.Presentation.Common
{
    /// <summary>
    /// Action to invoke a command - integration for when the <see cref="ICommand"/> does not support it.
    /// </summary>
    public class InvokeCommandAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// DependencyProperty for the <see cref="Command"/> registered with the System.Windows.DependencyProperty system.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command",
            typeof(ICommand),
            typeof(InvokeCommandAction),
            new PropertyMetadata(null));

        /// <summary>
        /// DependencyProperty for the <see cref="CommandParameter"/> registered with the System.Windows.DependencyProperty system.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            "CommandParameter",
            typeof(object),
            typeof(InvokeCommandAction),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the command to invoke when the trigger is actived.
        /// </summary>
        /// <value>
        /// The command.
        /// </value>
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the command parameter.
        /// </summary>
        /// <value>
        /// The command parameter.
        /// </value>
        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Invokes the command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        protected override void Invoke(object parameter)
        {
            Command.InvokeOnInstanceIfNotNull(_ =>
            {
                // A RoutedCommand must be executed against a target element so routing can find
                // its CommandBinding. The plain CanExecute/Execute overloads would route from the
                // focused element instead.
                if (Command is RoutedCommand routedCommand)
                {
                    // The routed path passes the trigger's event argument as its parameter and
                    // ignores CommandParameter. Non-routed commands do the opposite.
                    ExecuteRoutedCommand(routedCommand, parameter);
                    return;
                }

                ExecuteCommand();
            });
        }

        private void ExecuteCommand()
        {
            // Execute runs only when CanExecute agrees for the same parameter, so a disabled
            // command is silently skipped.
            if (Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }

        private void ExecuteRoutedCommand(RoutedCommand routedCommand, object parameter)
        {
            routedCommand.InvokeOnInstanceIfNotNull(_ =>
            {
                // The cast throws when the associated object is not an IInputElement, e.g. a plain
                // DependencyObject without input support.
                var target = (IInputElement)AssociatedObject;
                if (routedCommand.CanExecute(parameter, target))
                {
                    routedCommand.Execute(parameter, target);
                }
            });
        }
    }
}
