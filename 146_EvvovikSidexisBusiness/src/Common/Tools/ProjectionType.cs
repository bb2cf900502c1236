using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Sidexis.Business.Common.Tools
{
    /// <summary>
    /// Defines the various types of projections.
    /// </summary>
    public enum ProjectionType
    {
        /// <summary>
        /// Unknown type
        /// </summary>
        Unknown,

        /// <summary>
        /// Thin projection type
        /// </summary>
        Thin,

        /// <summary>
        /// Thick projection type
        /// </summary>
        Thick,
    }
}
