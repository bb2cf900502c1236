/*
 * Code-behind that passes dropped data to WorkstationControl and keeps a subscription to the
 * current MediaGalleryViewModel's ResetSelectionRequired event, clearing the Odontogram selection
 * each time it fires. The subscription follows DataContext changes, so only the active view model
 * can trigger the reset.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// Interaction logic for MediaSceneView.xaml
    /// </summary>
    public partial class MediaSceneView
    {
        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public MediaSceneView()
        {
            InitializeComponent();
        }

        #endregion

        #region Drag/Drop

        /// <summary>
        /// Handle the drag/drop event to import external media via drag/drop
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void HandleOnDrop(object sender, DragEventArgs eventArgs)
        {
            WorkstationControl.HandleDrop(eventArgs);
        }

        private void MediaGalleryTimeLineView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detach from the previous view model so that a replaced one can no longer clear this
            // view's selection.
            if (e.OldValue is MediaGalleryViewModel mediaGalleryViewModel)
            {
                mediaGalleryViewModel.ResetSelectionRequired -= ViewModelOnOnResetSelectionRequired;
            }

            if (DataContext is MediaGalleryViewModel viewModel)
            {
                // Removing before adding leaves a single handler even if the same view model is
                // attached twice, so ClearSelection runs once per event.
                viewModel.ResetSelectionRequired -= ViewModelOnOnResetSelectionRequired;
                viewModel.ResetSelectionRequired += ViewModelOnOnResetSelectionRequired;
            }
        }

        private void ViewModelOnOnResetSelectionRequired(object sender, EventArgs eventArgs)
        {
            Odontogram.ClearSelection();
        }

        #endregion
    }
}
