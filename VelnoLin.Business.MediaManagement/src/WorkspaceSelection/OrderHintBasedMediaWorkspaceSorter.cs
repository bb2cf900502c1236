using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;

namespace VelnoLin.Business.MediaManagement.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// Orders workspaces by the order hints their modules registered per logical type name: the hint is
    /// computed for the media to show whenever the sorter runs, lower hints come first. Workspaces of a type
    /// without a hint come after all others; workspaces with equal hints keep their given order. A later
    /// registration of a type name takes the place of the earlier one.
    /// </summary>
    public class OrderHintBasedMediaWorkspaceSorter : IOrderHintBasedMediaWorkspaceSorter, IOrderHintBasedMediaWorkspaceSorterRegistrar
    {
        private readonly object _syncRoot = new object();
        private readonly Dictionary<string, Func<IEnumerable<IMediaSummaryContainer>, int>> _orderHints =
            new Dictionary<string, Func<IEnumerable<IMediaSummaryContainer>, int>>(StringComparer.Ordinal);

        public void RegisterWorkspaceType(string logicalTypeName, Func<IEnumerable<IMediaSummaryContainer>, int> orderHint)
        {
            if (string.IsNullOrEmpty(logicalTypeName))
            {
                throw new ArgumentException("A workspace type needs a logical type name.", nameof(logicalTypeName));
            }

            if (orderHint == null)
            {
                throw new ArgumentNullException(nameof(orderHint));
            }

            lock (_syncRoot)
            {
                _orderHints[logicalTypeName] = orderHint;
            }
        }

        /// <summary>
        /// The workspaces in the order they are preferred for <paramref name="media"/>.
        /// </summary>
        public IList<TWorkspace> Sort<TWorkspace>(IEnumerable<TWorkspace> workspaces, IEnumerable<IMediaSummaryContainer> media)
            where TWorkspace : IMediaWorkspaceBase
        {
            if (workspaces == null)
            {
                throw new ArgumentNullException(nameof(workspaces));
            }

            Dictionary<string, Func<IEnumerable<IMediaSummaryContainer>, int>> orderHints;
            lock (_syncRoot)
            {
                orderHints = new Dictionary<string, Func<IEnumerable<IMediaSummaryContainer>, int>>(_orderHints, StringComparer.Ordinal);
            }

            var mediaList = (media ?? Enumerable.Empty<IMediaSummaryContainer>()).ToList();
            var hintsByType = new Dictionary<string, long>(StringComparer.Ordinal);

            // OrderBy is stable: workspaces with equal hints stay in their given order.
            return workspaces
                .Where(workspace => workspace != null)
                .OrderBy(workspace => GetOrderHint(workspace.LogicalTypeName, mediaList, orderHints, hintsByType))
                .ToList();
        }

        private static long GetOrderHint(string logicalTypeName, IList<IMediaSummaryContainer> media,
                                         IDictionary<string, Func<IEnumerable<IMediaSummaryContainer>, int>> orderHints,
                                         IDictionary<string, long> hintsByType)
        {
            if (logicalTypeName == null || !orderHints.TryGetValue(logicalTypeName, out var orderHint))
            {
                // After every registered hint, int.MaxValue included.
                return long.MaxValue;
            }

            if (!hintsByType.TryGetValue(logicalTypeName, out var hint))
            {
                hint = orderHint(media);
                hintsByType[logicalTypeName] = hint;
            }

            return hint;
        }
    }
}
