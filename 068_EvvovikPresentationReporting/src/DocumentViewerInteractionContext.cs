/*
 * Translates PrintPreviewAction values into operations on a wrapped DocumentViewer through two
 * static lookup tables, one for running an action and one for checking whether it is available.
 * CanInteract and Interact look the action up and apply the result to the viewer given at
 * construction; an action missing from a table throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Evvovik.Business.Reporting.Contracts;

namespace Evvovik.Presentation.Reporting
{
    internal class DocumentViewerInteractionContext : IInteractionContext<PrintPreviewAction>
    {
        /// <summary>
        /// Both tables hold the same five keys, so every action that can be checked can also be
        /// run.
        /// </summary>
        private static readonly IDictionary<PrintPreviewAction, Action<DocumentViewer>> InteractionLookUp = new Dictionary<PrintPreviewAction, Action<DocumentViewer>>
        {
            {PrintPreviewAction.ZoomToPageWidth, v => v.FitToMaxPagesAcross(1) },
            {PrintPreviewAction.ZoomToMaximumPageView, v => v.FitToWidth() },
            {PrintPreviewAction.Zoom100, v => v.Zoom = 100 },
            {PrintPreviewAction.ZoomIn, v => v.IncreaseZoom() },
            {PrintPreviewAction.ZoomOut, v => v.DecreaseZoom() }
        };

        /// <summary>
        /// Only ZoomIn and ZoomOut depend on the viewer's state; the other actions are always
        /// available.
        /// </summary>
        private static readonly IDictionary<PrintPreviewAction, Func<DocumentViewer, bool>> CanInteractionLookUp = new Dictionary<PrintPreviewAction, Func<DocumentViewer, bool>>
        {
            {PrintPreviewAction.ZoomToPageWidth, v => true },
            {PrintPreviewAction.ZoomToMaximumPageView, v => true },
            {PrintPreviewAction.Zoom100, v => true },
            {PrintPreviewAction.ZoomIn, v => v.CanIncreaseZoom },
            {PrintPreviewAction.ZoomOut, v => v.CanDecreaseZoom }
        };

        private DocumentViewer _documentViewer;

        /// <summary>
        /// The viewer is stored as given, without a null check, and is used for every later call.
        /// </summary>
        public DocumentViewerInteractionContext(DocumentViewer documentViewer)
        {
            _documentViewer = documentViewer;
        }

        public bool CanInteract(PrintPreviewAction printPreviewAction)
        {
            return CanInteractionLookUp[printPreviewAction](_documentViewer);
        }

        public void Interact(PrintPreviewAction printPreviewAction)
        {
            InteractionLookUp[printPreviewAction](_documentViewer);
        }
    }
}
