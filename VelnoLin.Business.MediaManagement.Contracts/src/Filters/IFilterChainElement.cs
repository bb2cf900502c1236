
namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// One filter of a frame's filter chain together with its active state.
    /// </summary>
    public interface IFilterChainElement
    {
        IOwsViewFilter Filter { get; }

        bool IsActive { get; set; }
    }
}
