/*
 * Hosts a supplied dialog element under a heading inside a user control, and leaves closing to the
 * owner through a stored delegate. The constructor stores the heading and close action, then picks
 * the shown content. If the dialog does not scroll its own content, it is wrapped in a
 * ScrollViewer whose vertical scroll bar appears only when needed. The close button's click
 * handler calls the stored delegate.
 */
namespace Evvovik.Presentation.Sidexis3GApp.MenuBar
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public partial class AboutDialogHost : UserControl
    {
        private readonly Action _closeParent;

        private string _heading;

        private UIElement _dialog;

        public AboutDialogHost(string heading, UIElement dialog, bool canContentScroll, Action closeParent)
        {
            this.Heading = heading;
            this._closeParent = closeParent;

            // Make sure the dialog can be scrolled when the resolution is set to a larger one.
            if (canContentScroll)
            {
                this.Dialog = dialog;
            }
            else
            {
                // The wrapper lets a dialog that cannot scroll by itself still be scrolled when it
                // is taller than the space it is given.
                var scrollViewer = new ScrollViewer { Content = dialog };

                scrollViewer.FontFamily = new FontFamily("Segoe UI");
                scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                this.Dialog = scrollViewer;
            }

            // Setting the control as its own DataContext makes data bindings in its markup read
            // Heading and Dialog from this instance.
            this.DataContext = this;
            this.InitializeComponent();
        }

        public string Heading
        {
            get
            {
                return this._heading;
            }

            private set
            {
                this._heading = value;
            }
        }

        public UIElement Dialog
        {
            get
            {
                return this._dialog;
            }

            private set
            {
                this._dialog = value;
            }
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The control never closes itself; it invokes the owner's delegate, which the
            // constructor stores without a null check.
            this._closeParent();
        }
    }
}
