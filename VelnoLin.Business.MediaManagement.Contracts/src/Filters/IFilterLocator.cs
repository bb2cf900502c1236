
namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// Finds the view filter implementation for a filter handle.
    /// </summary>
    public interface IFilterLocator
    {
        bool HasFilter(IFilterHandle filterHandle);

        IOwsViewFilter TryGetViewFilterInstance(IFilterHandle filterHandle);
    }
}
