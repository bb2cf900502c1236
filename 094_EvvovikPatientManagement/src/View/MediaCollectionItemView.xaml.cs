/*
 * Code-behind for a media item view. A left double-click shows the bound item's media when the
 * item allows it, and hovering sets a forced cursor from that same check. OnMouseEnter sets
 * ForceCursor to true and OnMouseLeave clears it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Fundamentals.UI.Controls;
using Evvovik.PatientManagement.ViewModel;

namespace Evvovik.PatientManagement.View
{
    /// <summary>
    /// Interaction logic for MediaCollectionItemView.xaml
    /// </summary>
    public partial class MediaCollectionItemView
    {
        public MediaCollectionItemView()
        {
            InitializeComponent();
        }

        private void OnDoubleClick(object sender, MouseButtonEventArgs eventArgs)
        {
            // Only the left button counts, so a right or middle double-click does nothing.
            if (eventArgs.ChangedButton != MouseButton.Left)
                return;

            // This is a direct cast, so a DataContext of another type throws. A null DataContext
            // passes through and is caught by the next check.
            MediaCollectionItemViewModel mediaItem = (MediaCollectionItemViewModel)DataContext;
            if (mediaItem != null && mediaItem.CanShowMedia(null))
                mediaItem.OnShowMedia(null);

            return;
        }

        private void OnMouseEnter(object sender, MouseEventArgs eventArgs)
        {
            FrameworkElement element = (FrameworkElement)sender;

            // If the DataContext is null, the comparison with true fails, so the cursor becomes No
            // rather than Hand.
            element.Cursor = ((MediaCollectionItemViewModel)DataContext)?.CanShowMedia(null) == true
                                                            ? System.Windows.Input.Cursors.Hand
                                                            : System.Windows.Input.Cursors.No;
            element.ForceCursor = true;
        }

        private void OnMouseLeave(object sender, MouseEventArgs eventArgs)
        {
            FrameworkElement element = (FrameworkElement)sender;
            // Clearing ForceCursor lets descendants' own cursors show again after the pointer
            // leaves.
            element.ForceCursor = false;
        }
    }
}
