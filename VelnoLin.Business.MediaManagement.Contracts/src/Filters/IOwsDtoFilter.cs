using VelnoLin.Tools.ParameterTypeSystem;

namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// A data filter of a raster image frame whose parameters the object browser shows: it can be
    /// applied again with its current parameters and, where it has its own dialog, configured
    /// there.
    /// </summary>
    public interface IOwsDtoFilter
    {
        /// <summary>
        /// The filter's parameters (its display name and runtime parameters).
        /// </summary>
        MetaType FilterParameters { get; }

        bool CanConfigureExternally { get; }

        void ConfigureExternally();

        void Apply();
    }
}
