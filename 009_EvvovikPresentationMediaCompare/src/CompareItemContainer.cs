/*
 * CompareItemContainer is a ContentControl that wraps one compared item and exposes two position
 * properties and a close command. The close command can be built from two delegates, CloseAction
 * and CanCloseAction, and setting either one rebuilds the command while keeping the other.
 */
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools;

namespace Evvovik.Presentation.MediaCompare
{
    public class CompareItemContainer : ContentControl
    {
        /// <summary>
        /// Registered without metadata, so the value is 0.0 until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty PositionYProperty =
            DependencyProperty.Register("PositionY", typeof (double), typeof (CompareItemContainer));

        public static readonly DependencyProperty PositionXProperty =
            DependencyProperty.Register("PositionX", typeof (double), typeof (CompareItemContainer));

        static CompareItemContainer()
        {
            // Makes the control look up an implicit style keyed by its own type in the theme
            // resources, instead of inheriting the ContentControl style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (CompareItemContainer),
                new FrameworkPropertyMetadata(typeof (CompareItemContainer)));
        }

        public double PositionY
        {
            get { return (double) GetValue(PositionYProperty); }
            set { SetValue(PositionYProperty, value); }
        }

        public double PositionX
        {
            get { return (double) GetValue(PositionXProperty); }
            set { SetValue(PositionXProperty, value); }
        }

        [PublicAPI]
        public System.Action<object> CloseAction
        {
            // Hands back the current command's Execute method, so reading this and then setting
            // CanCloseAction keeps the same execute logic.
            get { return CloseCommand == null ? null : CloseCommand.Execute; }
            // Each set replaces the whole command, pairing the new action with the current
            // CanCloseAction.
            set { CloseCommand = new OwsUICommand(value, CanCloseAction); }
        }

        public IOwsUICommand CloseCommand
        {
            get { return (IOwsUICommand) GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        public static readonly DependencyProperty CloseCommandProperty =
            DependencyPropertyUtil.Register<IOwsUICommand, CompareItemContainer>(e => e.CloseCommand);

        [PublicAPI]
        public System.Func<object, bool> CanCloseAction
        {
            get { return CloseCommand == null ? null : CloseCommand.CanExecute; }
            // Pairs the new predicate with the current CloseAction, so the two setters can be
            // called in either order.
            set { CloseCommand = new OwsUICommand(CloseAction, value); }
        }
    }
}
