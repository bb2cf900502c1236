using System;


namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Instances of the <em>IPrioritized</em>  interface will possess, in addition to their capabilities
    /// specified in their own class trees, a <em>Priority</em> member denoting their rendering priority
    /// with respect to other Instances of this interface.
    /// </summary>
    public interface IPrioritizedItem : IComparable<IPrioritizedItem>
    {
        /// <summary>
        /// Specifies the priority of the current item with respect to the other instances of <em>IPrioritizedItem</em>.
        /// </summary>
        PriorityInfo Priority { get; }
    }
}
