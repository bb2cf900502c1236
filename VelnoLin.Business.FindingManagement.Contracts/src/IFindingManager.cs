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
    }
}
