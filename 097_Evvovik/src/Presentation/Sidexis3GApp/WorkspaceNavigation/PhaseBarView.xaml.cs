/*
 * Code-behind for a WPF user control that exposes its view model through DataContext, an attached
 * IsChecked flag, and command handlers that scroll a ScrollViewer passed as the command parameter
 * one line left or right.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Presentation.Sidexis3GApp.Contracts.WorkspaceNavigation;

namespace Evvovik.Presentation.Sidexis3GApp.WorkspaceNavigation
{
    public partial class PhaseBarView : UserControl, IPhaseBarView, IView<IPhaseBarViewModel>
    {
        public PhaseBarView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns null when DataContext holds another type; the setter asserts non-null first.
        /// </summary>
        public IPhaseBarViewModel ViewModel { get => DataContext as IPhaseBarViewModel; set { Assertion.NotNull(value, () => value); DataContext = value; } }

        #region IsChecked Property

        /// <summary>
        /// Attached bool, false by default, that any element can carry.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.RegisterAttached(
            "IsChecked",
            typeof(bool),
            typeof(PhaseBarView),
            new PropertyMetadata(default(bool)));

        #endregion

        public static bool GetIsChecked(DependencyObject dependencyObject)
        {
            return (bool)(dependencyObject.GetValue(IsCheckedProperty));
        }

        public static void SetIsChecked(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(IsCheckedProperty, value);
        }

        private void LineRightCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled while offset plus viewport is below extent, e.g. 100 + 300 = 400 < 500; any
            // other parameter disables it.
            if (e.Parameter is ScrollViewer scrollViewer)
                e.CanExecute = (scrollViewer.HorizontalOffset + scrollViewer.ViewportWidth) < (scrollViewer.ExtentWidth);
            else
                e.CanExecute = false;

            // Stops routing, so outer handlers do not decide this command's state.
            e.ContinueRouting = false;
        }

        private void LineRightExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is ScrollViewer scrollViewer)
                scrollViewer.LineRight();
        }

        private void LineLeftCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Left scrolling is possible once the offset is above zero.
            if (e.Parameter is ScrollViewer scrollViewer)
                e.CanExecute = (scrollViewer.HorizontalOffset > 0);
            else
                e.CanExecute = false;

            e.ContinueRouting = false;
        }

        private void LineLeftExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is ScrollViewer scrollViewer)
                scrollViewer.LineLeft();
        }
    }
}
