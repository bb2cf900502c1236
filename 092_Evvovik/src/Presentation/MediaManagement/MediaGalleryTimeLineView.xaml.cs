/*
 * Code-behind for a WPF user control that hands dropped data to its WorkstationControl and tracks
 * the current MediaGalleryViewModel, so that the view model's ResetSelectionRequired event clears
 * the selection in both the Timeline and the Odontogram.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Evvovik.Business.MediaManagement;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// Interaktionslogik für MediaGalleryTimeLineView.xaml
    /// </summary>
    public partial class MediaGalleryTimeLineView : UserControl
    {
        public MediaGalleryTimeLineView()
        {
            InitializeComponent();
        }

        private void HandleOnDrop(object sender, DragEventArgs eventArgs)
        {
            this.WorkstationControl.HandleDrop(eventArgs);
        }

        private void MediaGalleryTimeLineView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the replaced view model stops it from clearing this view's selection
            // later.
            if (e.OldValue is MediaGalleryViewModel oldVM)
            {
                oldVM.ResetSelectionRequired -= ViewModelOnOnResetSelectionRequired;
            }

            if (this.DataContext is MediaGalleryViewModel newVM)
            {
                // Removing before adding keeps a single subscription if the same view model is
                // attached again, so the handler never runs twice per event.
                newVM.ResetSelectionRequired -= ViewModelOnOnResetSelectionRequired;
                newVM.ResetSelectionRequired += ViewModelOnOnResetSelectionRequired;
            }
        }

        private void ViewModelOnOnResetSelectionRequired(object sender, EventArgs eventArgs)
        {
            // Both selections are cleared together, so neither control keeps a selection after a
            // reset.
            this.Timeline.ClearSelectedItems();
            this.Odontogram.ClearSelection();
        }
    }
}
