
namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// The handle of the contrast limited adaptive histogram equalization (CLAHE) filter.
    /// </summary>
    public sealed class ClaHeFilterParameters : IFilterHandle
    {
        public string Name => "CLAHEFilter";
    }

    /// <summary>
    /// The handle of the median (noise reduction) filter.
    /// </summary>
    public sealed class MedianFilterParameters : IFilterHandle
    {
        public string Name => "MedianFilter";
    }

    /// <summary>
    /// The handle of a filter known only by its key; its parameters stay in their serialized form
    /// and are restored by the filter that takes the key.
    /// </summary>
    public sealed class GenericFilterHandle : IFilterHandle
    {
        public GenericFilterHandle(string name, string serializedParams)
        {
            Name = name;
            SerializedParams = serializedParams;
        }

        public string Name { get; }

        public string SerializedParams { get; }
    }
}
