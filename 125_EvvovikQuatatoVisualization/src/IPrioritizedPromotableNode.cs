using System.Collections.Generic;


namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Instances of the <em>IPrioritizedPromotableNode</em>  interface will possess, 
    /// in addition to all capabilities of the <em>IPrioritizedPromotableItem</em> interface, 
    /// a list of child objects which the interface guarantees access to .
    /// </summary>
    public interface IPrioritizedPromotableNode : IPrioritizedPromotableItem
    {
        /// <summary>
        /// The list of child objects of the object implementing this interface
        /// </summary>
        List<IPrioritizedPromotableItem> Children { get; }
    }
}
