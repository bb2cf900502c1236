namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A node whose leaves are of type <typeparamref name="TLeaf"/>; the children are leaves or
    /// further nodes of the same leaf type.
    /// </summary>
    public interface IPrioritizedPromotableNode<TLeaf> : IPrioritizedPromotableNode
        where TLeaf : IPrioritizedPromotableItem
    {
    }
}
