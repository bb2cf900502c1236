using System;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Shell.Layout;
using VelnoLin.Shell.UserInput;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Shell
{
    /// <summary>
    /// The application's main window: the bootstrapper creates it before the modules start and makes it the main
    /// window; the layout manager's views are placed into its regions (see <see cref="ShellLayoutPresenter"/>), the modal
    /// views of the user input controller's locks over all of them.
    /// </summary>
    public partial class ShellWindow : Window
    {
        public ShellWindow(ILayoutManager layoutManager, IOwsRegionAdapterMappings regionAdapterMappings, IUserInputController userInputController)
        {
            InitializeComponent();
            LayoutPresenter = new ShellLayoutPresenter(layoutManager, regionAdapterMappings, this);

            if (userInputController is UserInputController controller)
            {
                controller.ModalViewShown += (view, shell, keepShell) => Dispatcher.BeginInvoke(new Action(() => PlaceModalView((UIElement)view, true)));
                controller.ModalViewClosed += view => Dispatcher.BeginInvoke(new Action(() => PlaceModalView((UIElement)view, false)));
            }
        }

        public ShellLayoutPresenter LayoutPresenter { get; }

        /// <summary>
        /// Shows or removes the modal view of an input lock over the window; while one is shown, the rest of the window
        /// is disabled (no mouse or keyboard input reaches it).
        /// </summary>
        private void PlaceModalView(UIElement view, bool shown)
        {
            if (shown)
            {
                ModalLayer.Children.Add(view);
            }
            else
            {
                ModalLayer.Children.Remove(view);
            }

            var isModal = ModalLayer.Children.Count > 0;
            ModalLayer.Visibility = isModal ? Visibility.Visible : Visibility.Collapsed;
            foreach (UIElement element in ((Grid)Content).Children)
            {
                if (element != ModalLayer)
                {
                    element.IsEnabled = !isModal;
                }
            }
        }
    }
}
