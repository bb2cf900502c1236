using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Criterion;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.MediaManagement
{
    /// <summary>
    /// The server's media records: stored with their descriptor (found by its logical name, stored once), searched
    /// through the query lists of part 107, and marked for deletion (IsDeleted with the deletion date) one by one or
    /// for a whole patient.
    /// </summary>
    public class MediaBaseDataService : NHibernateDataServiceBase<MediaBaseDto>, IMediaBaseDataService
    {
        /// <summary>
        /// HQL over the mapped entity. The caller appends its condition after "where ", and
        /// DeletionTag adds the state check.
        /// </summary>
        private const string SetDeletionTag = "update MediaBaseDto set IsDeleted = :deleted, DeletionDate = :date where ";

        public MediaBaseDataService(ISessionFactory sessionFactory)
            : base(sessionFactory)
        {
        }

        protected override void Prepare(ISession session, MediaBaseDto dto)
        {
            // Before the medium is written, its descriptor is swapped for the one Stored returns,
            // so equal logical names share one stored row.
            dto.Descriptor = MediaBaseDescriptorDataService.Stored(session, dto.Descriptor);
        }

        protected override void Load(MediaBaseDto dto)
        {
            // Resolved while the session is still open, since a lazy proxy or collection could not
            // load once the caller holds the medium.
            dto.Descriptor = Unproxied(dto.Descriptor);
            if (dto.Descriptor != null)
                NHibernateUtil.Initialize(dto.Descriptor.Localizations);
        }

        public void AddDeletionTag(int mediumId) => Tag("id = :id", mediumId, true);

        public Task AddDeletionTagAsync(int mediumId, CancellationToken cancellationToken) => TagAsync("id = :id", mediumId, true, cancellationToken);

        /// <summary>
        /// One update covers all the patient's media, whatever their number.
        /// </summary>
        public void AddDeletionTagForPatientMedia(int patientId) => Tag("PatientKey = :id", patientId, true);

        public Task AddDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken) => TagAsync("PatientKey = :id", patientId, true, cancellationToken);

        public void RemoveDeletionTag(int mediumId) => Tag("id = :id", mediumId, false);

        public Task RemoveDeletionTagAsync(int mediumId, CancellationToken cancellationToken) => TagAsync("id = :id", mediumId, false, cancellationToken);

        public void RemoveDeletionTagForPatientMedia(int patientId) => Tag("PatientKey = :id", patientId, false);

        public Task RemoveDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken) => TagAsync("PatientKey = :id", patientId, false, cancellationToken);

        private void Tag(string condition, int id, bool deleted)
        {
            // ExecuteUpdate's row count is dropped. A medium already in the wanted state, or a
            // missing id, changes nothing and raises nothing.
            Write(session => DeletionTag(session, condition, id, deleted).ExecuteUpdate());
        }

        private Task TagAsync(string condition, int id, bool deleted, CancellationToken cancellationToken)
        {
            return WriteAsync(session => DeletionTag(session, condition, id, deleted).ExecuteUpdateAsync(cancellationToken), cancellationToken);
        }

        /// <summary>Tagging sets the flag and the date of now; untagging clears both. Only what changes is touched.</summary>
        private static IQuery DeletionTag(ISession session, string condition, int id, bool deleted)
        {
            // Only rows in the opposite state match, so tagging a medium tagged yesterday keeps
            // yesterday's date. The null date needs its type given, since a null carries none. The
            // date is local time.
            return session.CreateQuery(SetDeletionTag + condition + " and IsDeleted = :was")
                .SetBoolean("deleted", deleted)
                .SetParameter("date", deleted ? DateTime.Now : (DateTime?)null, NHibernateUtil.DateTime)
                .SetInt32("id", id)
                .SetBoolean("was", !deleted);
        }

        /// <summary>The media of the patient that are not marked for deletion.</summary>
        public int GetPatientMediaCount(int patientId)
        {
            // Counts rows only, and media tagged for deletion are left out.
            return Read(session => PatientMedia(session, patientId).UniqueResult<int>());
        }

        public Task<int> GetPatientMediaCountAsync(int patientId, CancellationToken cancellationToken)
        {
            return ReadAsync(session => PatientMedia(session, patientId).UniqueResultAsync<int>(cancellationToken));
        }

        private static ICriteria PatientMedia(ISession session, int patientId)
        {
            return session.CreateCriteria<MediaBaseDto>()
                .Add(Restrictions.Eq(nameof(MediaBaseDto.PatientKey), patientId))
                .Add(Restrictions.Eq(nameof(MediaBaseDto.IsDeleted), false))
                .SetProjection(Projections.RowCount());
        }

        public bool DoesMediumExist(QueryList predicate)
        {
            // Only the first matching id is fetched, and no medium is loaded.
            return Read(session => Matching(session, predicate).SetProjection(Projections.Id()).SetMaxResults(1).List<int>().Any());
        }

        public Task<bool> DoesMediumExistAsync(QueryList predicate, CancellationToken cancellationToken = default)
        {
            return ReadAsync(async session => (await Matching(session, predicate).SetProjection(Projections.Id()).SetMaxResults(1).ListAsync<int>(cancellationToken).ConfigureAwait(false)).Any());
        }

        public IEnumerable<Guid> GetGuids(QueryList predicate)
        {
            // Every match, unpaged.
            return Read(session => Matching(session, predicate).SetProjection(Projections.Property(nameof(MediaBaseDto.Guid))).List<Guid>());
        }

        public Task<IEnumerable<Guid>> GetGuidsAsync(QueryList predicate, CancellationToken cancellationToken = default)
        {
            return ReadAsync(async session => (IEnumerable<Guid>)await Matching(session, predicate).SetProjection(Projections.Property(nameof(MediaBaseDto.Guid))).ListAsync<Guid>(cancellationToken).ConfigureAwait(false));
        }

        public IEnumerable<int> GetIds(QueryList predicate)
        {
            return Read(session => Matching(session, predicate).SetProjection(Projections.Id()).List<int>());
        }

        public Task<IEnumerable<int>> GetIdsAsync(QueryList predicate, CancellationToken cancellationToken = default)
        {
            return ReadAsync(async session => (IEnumerable<int>)await Matching(session, predicate).SetProjection(Projections.Id()).ListAsync<int>(cancellationToken).ConfigureAwait(false));
        }

        public IList<MediaBaseDto> SearchMediaBaseDtos(QueryList queryList, int pageSize, int pageIndex)
        {
            // Page takes the index before the size, the reverse of this method's parameters. The
            // key order comes after the query list's, so rows with equal sort values keep one
            // order from page to page.
            return Read(session => Loaded(Page(Ordered(Matching(session, queryList)), pageIndex, pageSize).List<MediaBaseDto>()));
        }

        public Task<IList<MediaBaseDto>> SearchMediaBaseDtosAsync(QueryList queryList, int pageSize, int pageIndex, CancellationToken cancellationToken)
        {
            return ReadAsync(async session => Loaded(await Page(Ordered(Matching(session, queryList)), pageIndex, pageSize).ListAsync<MediaBaseDto>(cancellationToken).ConfigureAwait(false)));
        }

        public IList<MediaBaseDto> SearchMediaByOrderIds(IList<int> orderKeys)
        {
            return Read(session => Loaded(ByOrders(session, orderKeys).List<MediaBaseDto>()));
        }

        public Task<IList<MediaBaseDto>> SearchMediaByOrderIdsAsync(IList<int> orderKeys, CancellationToken cancellationToken)
        {
            return ReadAsync(async session => Loaded(await ByOrders(session, orderKeys).ListAsync<MediaBaseDto>(cancellationToken).ConfigureAwait(false)));
        }

        public int? TryGetOrderIdByGuid(Guid mediumGuid)
        {
            // Null both when no medium has the guid and when its order id is null.
            return Read(session => OrderOf(session, mediumGuid).UniqueResult<int?>());
        }

        public Task<int?> TryGetOrderIdByGuidAsync(Guid mediumGuid, CancellationToken cancellationToken = default)
        {
            return ReadAsync(session => OrderOf(session, mediumGuid).UniqueResultAsync<int?>(cancellationToken));
        }

        private static ICriteria Matching(ISession session, QueryList queryList)
        {
            return session.CreateCriteria<MediaBaseDto>().ApplyQueryList(queryList);
        }

        /// <summary>After the query's own order, the order of the keys, so that pages do not overlap.</summary>
        private static ICriteria Ordered(ICriteria criteria)
        {
            return criteria.AddOrder(Order.Asc(nameof(MediaBaseDto.Key)));
        }

        private static ICriteria ByOrders(ISession session, IList<int> orderKeys)
        {
            if (orderKeys == null)
                throw new ArgumentNullException(nameof(orderKeys));

            return session.CreateCriteria<MediaBaseDto>()
                .Add(Restrictions.In(nameof(MediaBaseDto.OrderId), orderKeys.Cast<object>().ToArray()))
                .AddOrder(Order.Asc(nameof(MediaBaseDto.Key)));
        }

        private static ICriteria OrderOf(ISession session, Guid mediumGuid)
        {
            return session.CreateCriteria<MediaBaseDto>()
                .Add(Restrictions.Eq(nameof(MediaBaseDto.Guid), mediumGuid))
                .SetProjection(Projections.Property(nameof(MediaBaseDto.OrderId)))
                .SetMaxResults(1);
        }
    }
}
