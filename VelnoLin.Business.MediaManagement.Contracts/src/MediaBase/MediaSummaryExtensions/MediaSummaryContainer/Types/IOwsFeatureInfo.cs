
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    public interface IOwsFeatureInfo
    {
        /// <summary>
        /// Whether the licensed features include showing volume (3D) data.
        /// </summary>
        bool SupportsVolumeData { get; }
    }
}
