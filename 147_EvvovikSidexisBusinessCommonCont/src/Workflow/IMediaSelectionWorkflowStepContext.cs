/*
 * Context contract to show media selection, report whether it can be shown, and expose the
 * selected media as IMediaSummaryContainer items.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public interface IMediaSelectionWorkflowStepContext
    {
        void ShowMediaSelection();
        
        bool CanShowMediaSelection { get; }
        
        IEnumerable<IMediaSummaryContainer> SelectedMedia { get; }
    }
}
