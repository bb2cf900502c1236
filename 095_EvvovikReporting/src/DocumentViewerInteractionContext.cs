/*
 * Maps print-preview actions onto a WPF DocumentViewer through two static lookup tables: one
 * carries out each action and one reports whether it is currently possible. CanInteract and
 * Interact both run their delegate against the viewer given to the constructor, so CanInteract can
 * be checked before Interact to enable or disable a command.
 */
namespace Evvovik.Reporting
{
    using Contracts;
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;

    public class DocumentViewerInteractionContext : IInteractionContext<PrintPreviewAction>
    {
        /// <summary>
        /// ShowActualSize sets Zoom to 100, meaning 100 percent, while FitToWholePage fits exactly
        /// one page across the viewer.
        /// </summary>
        private static readonly IDictionary<PrintPreviewAction, Action<DocumentViewer>> InteractionLookUp =
            new Dictionary<PrintPreviewAction, Action<DocumentViewer>>
                {
                    {PrintPreviewAction.FitToWidth, v => v.FitToWidth()},
                    {PrintPreviewAction.FitToWholePage, v => v.FitToMaxPagesAcross(1)},
                    {PrintPreviewAction.ShowActualSize, v => v.Zoom = 100},
                    {PrintPreviewAction.ZoomIn, v => v.IncreaseZoom()},
                    {PrintPreviewAction.ZoomOut, v => v.DecreaseZoom()}
                };

        /// <summary>
        /// Only zooming in and out depend on the viewer's current state; the other three actions
        /// are always allowed.
        /// </summary>
        private static readonly IDictionary<PrintPreviewAction, Func<DocumentViewer, bool>> CanInteractionLookUp =
            new Dictionary<PrintPreviewAction, Func<DocumentViewer, bool>>
                {
                    {PrintPreviewAction.FitToWidth, v => true},
                    {PrintPreviewAction.FitToWholePage, v => true},
                    {PrintPreviewAction.ShowActualSize, v => true},
                    {PrintPreviewAction.ZoomIn, v => v.CanIncreaseZoom},
                    {PrintPreviewAction.ZoomOut, v => v.CanDecreaseZoom}
                };

        private DocumentViewer _documentViewer;

        public DocumentViewerInteractionContext(DocumentViewer documentViewer)
        {
            _documentViewer = documentViewer;
        }

        public bool CanInteract(PrintPreviewAction printPreviewAction)
        {
            // Both tables hold the same five keys; any other action value makes the dictionary
            // indexer throw KeyNotFoundException.
            return CanInteractionLookUp[printPreviewAction](_documentViewer);
        }

        public void Interact(PrintPreviewAction printPreviewAction)
        {
            InteractionLookUp[printPreviewAction](_documentViewer);
        }
    }
}
