// Stands in for IRegionAdapter and IRegion of Prism 4's Microsoft.Practices.Prism.Regions: the
// contract of a region adapter, what the program's region adapters hand to the region adapter
// mappings (ToRegionAdapter()).
namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Adapts a control (the region target) to a region that views can be added to.
    /// </summary>
    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    /// <summary>
    /// A named place in the shell that holds views.
    /// </summary>
    public interface IRegion
    {
        string Name { get; set; }
    }
}
