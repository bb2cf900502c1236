using System;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Instances of the <em>IPrioritizedItemEx</em>  interface will possess, in addition to their capabilities
    /// specified in their own class trees, a <em>Priority</em> member denoting their rendering priority
    /// with respect to other Instances of this interface.
    /// It may be bound to promoter objects boolean flags which allow for their priority to be 
    /// temporarilly overdriven by any of some such bound and set flags.
    /// </summary>
    public interface IPrioritizedPromotableItem : IPrioritizedItem, IComparable<IPrioritizedItem> 
    {
        /// <summary>
        /// A function that is to check of a promoter flag has been set. <br />
        /// It receives the checked promoter object as the sole argument.
        /// It is required for this function to be set subsequent to object construction
        /// time, as the function internally accesses the various levels of this object's
        /// hieararchy.
        /// </summary>
        Func<object, bool> PromotionCheckHandler { set; }

        /// <summary>
        /// Binds a promoter flag for promotion checking.
        /// </summary>
        /// <param name="promoter">The flag to bind.</param>
        void BindPromoter(object promoter);

        /// <summary>
        /// Unbinds a promoter flag for promotion checking.
        /// </summary>
        /// <param name="promoter">The flag to unbind.</param>
        void UnbindPromoter(object promoter);

        /// <summary>
        /// Unbinds all promoter flags for promotion checking.
        /// </summary>
        void UnbindAllPromoters();

        /// <summary>
        /// Checks if the promoter items allow for provisionary priority up-marking of 
        /// the object
        /// </summary>
        /// <returns>whether promotion takes place</returns>
        bool IsPromoted();
    }
}
