/*
 * Defines a WPF content control for one item in the compare view, carrying an X and Y position and
 * a close command. The command can be set directly or built from the CloseAction and
 * CanCloseAction delegate properties, which both read from and replace the same CloseCommand. The
 * static constructor points the default style key at this type, so WPF looks up the style keyed by
 * this type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools;

namespace Evvovik.Presentation.MediaCompare
{
    public class CompareItemContainer : ContentControl
    {
        public static readonly DependencyProperty PositionYProperty = DependencyProperty.Register("PositionY", typeof(double), typeof(CompareItemContainer));

        public double PositionY
        {
            get { return (double)GetValue(PositionYProperty); }
            set { SetValue(PositionYProperty, value); }
        }

        public static readonly DependencyProperty PositionXProperty = DependencyProperty.Register("PositionX", typeof(double), typeof(CompareItemContainer));

        public double PositionX
        {
            get { return (double)GetValue(PositionXProperty); }
            set { SetValue(PositionXProperty, value); }
        }

        public Action<object> CloseAction
        {
            get { return (null == CloseCommand) ? null : CloseCommand.Execute; }
            // Each set replaces CloseCommand with a new OwsUICommand that takes the current
            // CanCloseAction. That value is the old command's CanExecute, so the earlier condition
            // is wrapped, not lost.
            set { CloseCommand = new OwsUICommand(value, CanCloseAction); }
        }

        public static readonly DependencyProperty CloseCommandProperty = DependencyPropertyUtil.Register<IOwsUICommand, CompareItemContainer>(e => e.CloseCommand);
        public IOwsUICommand CloseCommand
        {
            get { return (IOwsUICommand)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        public Func<object, bool> CanCloseAction
        {
            get { return (null == CloseCommand) ? null : CloseCommand.CanExecute; }
            // This mirrors the CloseAction setter: the new command wraps the old command's
            // Execute, so the two delegates can be set in either order.
            set { CloseCommand = new OwsUICommand(CloseAction, value); }
        }

        static CompareItemContainer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CompareItemContainer), new FrameworkPropertyMetadata(typeof(CompareItemContainer)));
        }
    }
}
