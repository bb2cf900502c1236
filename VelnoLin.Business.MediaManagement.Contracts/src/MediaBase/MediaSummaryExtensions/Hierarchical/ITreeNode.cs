using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical
{
    /// <summary>
    /// A node of a tree of media summaries: its summary, its parent (null at the root) and its children.
    /// </summary>
    public interface ITreeNode<T>
    {
        T MediaSummary { get; }

        ITreeNode<T> Parent { get; }

        IEnumerable<ITreeNode<T>> Children { get; }
    }
}
