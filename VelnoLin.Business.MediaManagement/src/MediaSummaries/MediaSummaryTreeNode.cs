using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions
{
    /// <summary>
    /// A node of a media summary tree; every node knows the root of its tree.
    /// </summary>
    public sealed class MediaSummaryTreeNode<T> : IRootTreeNode<T>
    {
        private readonly List<MediaSummaryTreeNode<T>> _children = new List<MediaSummaryTreeNode<T>>();

        public MediaSummaryTreeNode(T mediaSummary, MediaSummaryTreeNode<T> parent)
        {
            // For a value type T this check never fails.
            if (mediaSummary == null) throw new ArgumentNullException(nameof(mediaSummary));

            MediaSummary = mediaSummary;
            ParentNode = parent;
            // The parent is built first, so the root is copied from it instead of walking up;
            // every node of a tree shares one root object.
            RootNode = parent == null ? this : parent.RootNode;
            // Each node links itself into its parent, so parents must be created before children,
            // and children keep creation order.
            parent?._children.Add(this);
        }

        public T MediaSummary { get; }

        public MediaSummaryTreeNode<T> ParentNode { get; }

        public MediaSummaryTreeNode<T> RootNode { get; }

        public IReadOnlyList<MediaSummaryTreeNode<T>> ChildNodes => _children;

        public ITreeNode<T> Parent => ParentNode;

        public IEnumerable<ITreeNode<T>> Children => _children;

        public IRootTreeNode<T> Root => RootNode;
    }
}
