
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical
{
    /// <summary>
    /// The root node of a tree of media summaries.
    /// </summary>
    public interface IRootTreeNode<T> : ITreeNode<T>
    {
        IRootTreeNode<T> Root { get; }
    }
}
