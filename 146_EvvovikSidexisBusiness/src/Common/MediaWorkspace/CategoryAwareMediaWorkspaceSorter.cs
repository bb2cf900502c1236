/*
 * Implements ICategoryAwareMediaWorkspaceSorter by holding a media session manager and an
 * order-hint-based workspace sorter, both supplied through the constructor.
 */
using System.Linq.Expressions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.Sidexis.Business.Common.MediaWorkspace
{
    public class CategoryAwareMediaWorkspaceSorter : ICategoryAwareMediaWorkspaceSorter
    {
        /// <summary>
        /// Set only in the constructor and read-only afterwards.
        /// </summary>
        private readonly IMediaSessionManager _sessionManager;
        private readonly IOrderHintBasedMediaWorkspaceSorter _orderHintSorter;

        /// <summary>
        /// Assigns both arguments unchanged, with no null check, so a null argument ends up stored
        /// in its field.
        /// </summary>
        public CategoryAwareMediaWorkspaceSorter(IMediaSessionManager sessionManager, IOrderHintBasedMediaWorkspaceSorter orderHintSorter) {
            _sessionManager = sessionManager;
            _orderHintSorter = orderHintSorter;
        }
    }
}
