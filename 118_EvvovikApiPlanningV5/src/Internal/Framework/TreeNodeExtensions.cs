using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;

namespace Evvovik.Api.Planning.V5.Internal.Framework
{
    /// <summary>
    /// The media summary trees walked whole. A class of its own, so that the planning API V4 takes it (by a using
    /// static) without this version's other extensions, whose names V4's own extensions share.
    /// </summary>
    internal static class TreeNodeExtensions
    {
        /// <summary>
        /// The node and all nodes below it, the node first.
        /// </summary>
        public static IEnumerable<ITreeNode<T>> Flatten<T>(this ITreeNode<T> treeNode)
        {
            yield return treeNode;
            foreach (var child in treeNode.Children)
            {
                foreach (var descendant in child.Flatten())
                {
                    yield return descendant;
                }
            }
        }
    }
}
