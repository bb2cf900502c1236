using VelnoLin.Tools.Types;

namespace VelnoLin.Business.Model.Contracts
{
    /// <summary>
    /// An anatomic region (a tooth or an area of the jaw) that media can show.
    /// </summary>
    public interface IAnatomicRegion
    {
        /// <summary>
        /// The language- and chart-independent name of the region.
        /// </summary>
        AnatomicRegionName LogicalName { get; }

        /// <summary>
        /// The tooth number in the dental chart notation in use (FDI or ADA).
        /// </summary>
        string LocalizedToothNumber { get; }
    }
}
