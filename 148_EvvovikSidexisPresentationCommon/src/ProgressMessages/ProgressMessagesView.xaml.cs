/*
 * User control whose view model lives in DataContext; once loaded, it nudges its popup's
 * horizontal offset whenever the hosting window moves or resizes, so an open popup follows the
 * window.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Sidexis.Presentation.Common.Contracts.ProgressMessages;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Sidexis.Presentation.Common.ProgressMessages
{
    public partial class ProgressMessagesView : UserControl, IProgressMessagesView
    {
        #region Constructors

        public ProgressMessagesView()
        {
            InitializeComponent();
            // Window lookup waits for Loaded because Window.GetWindow finds no window before the
            // control joins a window's visual tree.
            Loaded += ProgressMessagesView_Loaded;
        }

        #endregion

        #region IProgressMessagesView implementation

        public IProgressMessagesViewModel ViewModel
        {
            get { return DataContext as IProgressMessagesViewModel; }
            set
            {
                Assertion.NotNull(value, () => value);
                this.DataContext = value;
            }
        }

        #endregion

        #region private methods

        private void ProgressMessagesView_Loaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            // Without a hosting Window, no handlers are attached and the popup is never
            // repositioned.
            if (window != null)
            {
                window.LocationChanged += (o, arg) => PopupInvokeUpdatePosition();
                window.SizeChanged += (o, arg) => PopupInvokeUpdatePosition();
            }
        }

        private void PopupInvokeUpdatePosition()
        {
            if (Popup.IsOpen)
            {
                // Changing the offset and restoring it makes the popup recompute its placement: an
                // offset of 0 becomes 1, then 0 again, so it ends unchanged.
                var horizontalOffset = Popup.HorizontalOffset;
                Popup.HorizontalOffset = horizontalOffset + 1;
                Popup.HorizontalOffset = horizontalOffset;
            }
        }

        #endregion
    }
}
