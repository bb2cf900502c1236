using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// Holds a chain of view filters that starts from a default chain, such as a media frame.
    /// </summary>
    public interface IFilterHost
    {
        /// <summary>True when the current chain is not the default chain.</summary>
        bool FilterChainDiffersFromDefault { get; }

        /// <summary>A new list with the filters a fresh chain starts with.</summary>
        IEnumerable<IOwsViewFilter> GetDefaultFilterChain();

        /// <summary>Replaces the current chain with the default chain.</summary>
        void SetFilterChainToDefault();

        void Remove(IEnumerable<IOwsViewFilter> filters);
    }
}
