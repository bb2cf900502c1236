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
            if (mediaSummary == null) throw new ArgumentNullException(nameof(mediaSummary));

            MediaSummary = mediaSummary;
            ParentNode = parent;
            RootNode = parent == null ? this : parent.RootNode;
            parent?._children.Add(this);
        }

        public T MediaSummary { get; }

        public MediaSummaryTreeNode<T> ParentNode { get; }

        public MediaSummaryTreeNode<T> RootNode { get; }

        public IReadOnlyList<MediaSummaryTreeNode<T>> ChildNodes => _children;

        public ITreeNode<T> Parent => ParentNode;

        public IEnumerable<ITreeNode<T>> Children => _children;

        public IRootTreeNode<T> Root => RootNode;

        /// <summary>
        /// This node and every node below it, parents before their children.
        /// </summary>
        public IEnumerable<MediaSummaryTreeNode<T>> SelfAndDescendants()
        {
            yield return this;

            foreach (var child in _children)
            {
                foreach (var node in child.SelfAndDescendants())
                {
                    yield return node;
                }
            }
        }

        /// <summary>
        /// This node's ancestors from the root down, then this node.
        /// </summary>
        public IEnumerable<MediaSummaryTreeNode<T>> PathFromRoot()
        {
            var path = new List<MediaSummaryTreeNode<T>>();
            for (var node = this; node != null; node = node.ParentNode)
            {
                path.Insert(0, node);
            }

            return path;
        }
    }
}
