/*
 * WPF code-behind for the object browser widget view: it sets its view model as the binding
 * context and turns mouse clicks and Delete key presses on list box items into calls on the view
 * model's selected frame. A click first ends any annotation interaction on that frame, then gives
 * the clicked item keyboard focus so that later key events reach it. A Delete press on the focused
 * item then asks the selected frame to remove its selected annotation. Both handlers do nothing
 * unless the view model is an ObjectBrowserWidgetViewModel with a non-null SelectedFrame.
 */
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.MediaDisplay.Widgets.ObjectBrowser.MediaFrames;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Widget
{
    /// <summary>
    /// Interaction logic for ObjectBrowserWidgetView.xaml
    /// </summary>
    internal partial class ObjectBrowserWidgetView : UserControl, IWidgetView
    {
        #region Constructors

        public ObjectBrowserWidgetView(IWidgetViewModel viewModel)
        {
            this.ViewModel = viewModel;
            // DataContext is assigned before InitializeComponent, so the XAML bindings find the
            // view model as soon as they are created.
            this.DataContext = this.ViewModel;
            this.InitializeComponent();
        }

        #endregion

        #region Properties

        public IWidgetViewModel ViewModel
        {
            get => this._viewModel;
            set => this._viewModel = value;
        }

        #endregion

        #region Methods

        private void ClickEventHandler(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            //deactivate the interaction on selected object, if there is some
            var viewModel = this.ViewModel as ObjectBrowserWidgetViewModel;

            var selectedAnnotation = viewModel?.SelectedFrame;
            // Deactivation runs before the focus change below, so a click always leaves the
            // selected frame without active interaction.
            selectedAnnotation?.DeactivateAnnotationInteraction();

            //set keyboardfocus for making keyboard events on container-element (e.g. delete key pressing for delete item x ...)
            Keyboard.Focus((sender as ListBoxItem)!);
        }

        private void KeyEventHandler(object sender, KeyEventArgs keyEventArgs)
        {
            var key = keyEventArgs.Key;
            // Only a Delete key that is currently down continues; any other key, or a released
            // Delete, returns at once.
            if (!keyEventArgs.IsDown || key != Key.Delete)
            {
                return;
            }

            var activeListBoxItem = sender as ListBoxItem;
            if (activeListBoxItem == null)
            {
                return;
            }

            if (this.ViewModel is ObjectBrowserWidgetViewModel viewModel)
            {
                var selectedAnnotation = viewModel.SelectedFrame;
                // The focused ListBoxItem is passed along so the frame can tie the removal to that
                // item.
                selectedAnnotation?.RemoveSelectedAnnotationWithKeyboardFocus(activeListBoxItem);
            }
        }

        #endregion

        #region Fields

        private IWidgetViewModel _viewModel;

        #endregion
    }
}
