using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace Evvovik.Business.MediaRelocation.Contracts
{
    /// <summary>
    /// Brings an outsourced media tree back into the media storage: copies its files from the
    /// directory it was moved to and has the server update the records.
    /// </summary>
    public interface IMediaRelocatorModel
    {
        OutsourcingType GetOutsourcingType(TypedMediaSummary mediaBaseModel);

        /// <summary>
        /// The directory the tree was moved to; empty when it is not valid.
        /// </summary>
        string GetOutsourcingDirectory(IRootTreeNode<TypedMediaSummary> mediaBaseRoot);

        /// <summary>
        /// The number of the volume the tree was moved to; -1 when it was not moved to a volume.
        /// </summary>
        int GetOutsourcingVolumeNumber(IRootTreeNode<TypedMediaSummary> mediaBaseModel);

        bool CanRelocate(IRootTreeNode<TypedMediaSummary> mediaBaseRoot, string relocationDirectory);

        void Relocate(IRootTreeNode<TypedMediaSummary> mediaBaseRoot, string relocationDirectory);
    }
}
