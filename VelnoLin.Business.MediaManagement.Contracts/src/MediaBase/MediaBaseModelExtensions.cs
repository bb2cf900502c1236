using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.OrderManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Walks a media tree.
    /// </summary>
    public static class MediaBaseModelExtensions
    {
        /// <summary>
        /// The given medium followed by all its descendants, depth first (children in their order).
        /// </summary>
        public static IEnumerable<IMediaBaseModel> GetSelfAndAllChildrenModels(this IMediaBaseModel mediaBaseModel)
        {
            if (mediaBaseModel == null) throw new ArgumentNullException(nameof(mediaBaseModel));
            var pending = new Stack<IMediaBaseModel>();
            pending.Push(mediaBaseModel);
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                yield return current;
                var children = current.ChildNodes?.ToList();
                if (children == null) continue;
                for (var index = children.Count - 1; index >= 0; index--)
                {
                    if (children[index] != null) pending.Push(children[index]);
                }
            }
        }

        /// <summary>
        /// Same as <see cref="GetSelfAndAllChildrenModels"/>: the medium itself and all its descendants.
        /// </summary>
        public static IEnumerable<IMediaBaseModel> MeAndDescendants(this IMediaBaseModel mediaBaseModel) => mediaBaseModel.GetSelfAndAllChildrenModels();

        /// <summary>
        /// The order of the medium or, when it has none, of its nearest ancestor that has one; null when no node up to the root has an order.
        /// </summary>
        public static IOrderModel TryGetOrderFromTree(this IMediaBaseModel mediaBaseModel)
        {
            for (var current = mediaBaseModel; current != null; current = current.ParentNode)
            {
                if (current.Order != null) return current.Order;
            }
            return null;
        }
    }
}
