using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools;

namespace VelnoLin.Business.FindingManagement.Contracts
{
    /// <summary>
    /// Stores and finds the findings of media.
    /// </summary>
    public interface IFindingManager
    {
        /// <summary>
        /// True if the medium (its database id) has at least one finding.
        /// </summary>
        bool HasFinding(int mediaId);

        /// <summary>
        /// The number of findings of the medium (its database id).
        /// </summary>
        Task<int> CountFindingsAsync(int mediaId, CancellationToken cancellationToken = default);

        void SaveFindings(IEnumerable<IFindingModel> findingModels);

        /// <summary>
        /// The findings written for the medium (a media model).
        /// </summary>
        IEnumerable<IFindingModel> GetFindingsOfMedia(IIdentifyable media);

        /// <summary>
        /// Removes the stored finding; a finding never stored is left as it is.
        /// </summary>
        void DeleteFinding(IFindingModel findingModel);

        /// <summary>
        /// Takes a read lock on the finding (others may read it too), held until it is released. A finding this
        /// manager holds a read lock on already is left as it is.
        /// </summary>
        void ReadLockFinding(IFindingModel findingModel);

        /// <summary>
        /// As <see cref="ReadLockFinding"/> for each finding: all are locked or, when one cannot be, none.
        /// </summary>
        void ReadLockFindings(IEnumerable<IFindingModel> findingModels);

        /// <summary>
        /// Gives back the read lock this manager holds on the finding, if any.
        /// </summary>
        void ReleaseFinding(IFindingModel findingModel);

        void ReleaseFindings(IEnumerable<IFindingModel> findingModels);
    }
}
