
namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// Identifies a view filter kind by its name.
    /// </summary>
    public interface IFilterHandle
    {
        string Name { get; }
    }
}
