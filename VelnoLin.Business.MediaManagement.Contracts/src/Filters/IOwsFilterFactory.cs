
namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// Creates view filters of one kind.
    /// </summary>
    public interface IOwsFilterFactory<out T>
    {
        string Name { get; }

        string Key { get; }

        T CreateFilter(IFilterHandle filterHandle);
    }
}
