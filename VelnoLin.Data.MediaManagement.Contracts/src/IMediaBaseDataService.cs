using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// Stores the media records, searches them and marks them for deletion.
    /// </summary>
    public interface IMediaBaseDataService : IDataServiceBase<MediaBaseDto>
    {
        /// <summary>
        /// Marks the medium for deletion.
        /// </summary>
        Task AddDeletionTagAsync(int mediumId, CancellationToken cancellationToken);

        /// <summary>
        /// Marks every medium of the patient for deletion.
        /// </summary>
        Task AddDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken);

        void AddDeletionTagForPatientMedia(int patientId);

        Task RemoveDeletionTagAsync(int mediumId, CancellationToken cancellationToken);

        void RemoveDeletionTag(int mediumId);

        Task RemoveDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken);

        void RemoveDeletionTagForPatientMedia(int patientId);

        /// <summary>
        /// How many media the patient has.
        /// </summary>
        Task<int> GetPatientMediaCountAsync(int patientId, CancellationToken cancellationToken);

        int GetPatientMediaCount(int patientId);

        /// <summary>
        /// Whether any medium matches the predicate.
        /// </summary>
        Task<bool> DoesMediumExistAsync(QueryList predicate, CancellationToken cancellationToken = default);

        bool DoesMediumExist(QueryList predicate);

        /// <summary>
        /// The guids of the media that match the predicate.
        /// </summary>
        Task<IEnumerable<Guid>> GetGuidsAsync(QueryList predicate, CancellationToken cancellationToken = default);

        IEnumerable<Guid> GetGuids(QueryList predicate);

        /// <summary>
        /// The keys of the media that match the predicate.
        /// </summary>
        Task<IEnumerable<int>> GetIdsAsync(QueryList predicate, CancellationToken cancellationToken = default);

        IEnumerable<int> GetIds(QueryList predicate);

        /// <summary>
        /// One page of the media that match the query.
        /// </summary>
        Task<IList<MediaBaseDto>> SearchMediaBaseDtosAsync(QueryList queryList, int pageSize, int pageIndex, CancellationToken cancellationToken);

        IList<MediaBaseDto> SearchMediaBaseDtos(QueryList queryList, int pageSize, int pageIndex);

        /// <summary>
        /// The media of the given orders.
        /// </summary>
        Task<IList<MediaBaseDto>> SearchMediaByOrderIdsAsync(IList<int> orderKeys, CancellationToken cancellationToken);

        IList<MediaBaseDto> SearchMediaByOrderIds(IList<int> orderKeys);

        /// <summary>
        /// The key of the order the medium belongs to, or null when it belongs to none.
        /// </summary>
        Task<int?> TryGetOrderIdByGuidAsync(Guid mediumGuid, CancellationToken cancellationToken = default);

        int? TryGetOrderIdByGuid(Guid mediumGuid);
    }
}
