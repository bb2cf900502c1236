using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Criterion;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.PatientManagement
{
    /// <summary>
    /// The patients in their compact form, page by page under a query (its filters and order, then the keys' order).
    /// </summary>
    public class PatientCompactDataService : IPatientCompactDataService
    {
        private readonly ISessionFactory _sessionFactory;

        public PatientCompactDataService(ISessionFactory sessionFactory)
        {
            _sessionFactory = sessionFactory ?? throw new ArgumentNullException(nameof(sessionFactory));
        }

        /// <summary>
        /// Unordered, because the count and the slider data need no order.
        /// </summary>
        private static ICriteria Selected(ISession session, IQueryList query)
        {
            return session.CreateCriteria<PatientCompactDto>().ApplyQueryList(query);
        }

        private static ICriteria Ordered(ISession session, IQueryList query)
        {
            // The key comes after the query list's orders, so patients with equal sort values keep
            // one order and pages, indices and positions all agree.
            return Selected(session, query).AddOrder(Order.Asc(nameof(PatientCompactDto.Key)));
        }

        private static ICriteria Range(ICriteria criteria, int fromIndex, int pageSize)
        {
            if (fromIndex < 0)
                throw new ArgumentOutOfRangeException(nameof(fromIndex), "The index counts from 0.");
            if (pageSize < 0)
                throw new ArgumentOutOfRangeException(nameof(pageSize), "A page size is 0 (no limit) or more.");

            // fromIndex 40 with pageSize 20 gives rows 40 to 59. A pageSize of 0 lifts the limit
            // and returns every row from 40 on.
            return criteria.SetFirstResult(fromIndex).SetMaxResults(pageSize > 0 ? pageSize : NHibernate.Engine.RowSelection.NoValue);
        }

        public Task<IEnumerable<PatientCompactDto>> GetPatientsAsync(int fromIndex, int pageSize, IQueryList query, CancellationToken cancellationToken)
        {
            return _sessionFactory.ReadAsync(async session => (IEnumerable<PatientCompactDto>)await Range(Ordered(session, query), fromIndex, pageSize).ListAsync<PatientCompactDto>(cancellationToken).ConfigureAwait(false));
        }

        public Task<IEnumerable<Guid>> GetPatientGuidsAsync(int fromIndex, int pageSize, IQueryList query, CancellationToken cancellationToken = default)
        {
            return _sessionFactory.ReadAsync(async session => (IEnumerable<Guid>)await Range(Ordered(session, query), fromIndex, pageSize)
                .SetProjection(Projections.Property(nameof(PatientCompactDto.Guid))).ListAsync<Guid>(cancellationToken).ConfigureAwait(false));
        }

        public Task<int> GetPatientCountAsync(IQueryList query, CancellationToken cancellationToken)
        {
            return _sessionFactory.ReadAsync(session => Selected(session, query).SetProjection(Projections.RowCount()).UniqueResultAsync<int>(cancellationToken));
        }

        /// <summary>The position of the patient among those the query selects, or -1 when it selects no such patient.</summary>
        public Task<int> GetIndexOfPatientAsync(Guid patientGuid, IQueryList query, CancellationToken cancellationToken)
        {
            return _sessionFactory.ReadAsync(async session =>
            {
                // Loads the guid of every selected patient, in the same order as GetPatientsAsync,
                // so the position found, used as fromIndex, starts a page at that patient.
                var guids = await Ordered(session, query).SetProjection(Projections.Property(nameof(PatientCompactDto.Guid))).ListAsync<Guid>(cancellationToken).ConfigureAwait(false);
                return guids.IndexOf(patientGuid);
            });
        }

        public Task<PatientCompactDto> TryGetPatientAsync(int patientKey, CancellationToken cancellationToken)
        {
            // Get gives null when no patient has the key.
            return _sessionFactory.ReadAsync(session => session.GetAsync<PatientCompactDto>(patientKey, cancellationToken));
        }

        public Task<PatientCompactDto> TryGetPatientAsync(Guid patientGuid, CancellationToken cancellationToken)
        {
            // At most one row, so a guid stored twice yields one patient instead of an error; none
            // found gives null.
            return _sessionFactory.ReadAsync(session => session.CreateCriteria<PatientCompactDto>()
                .Add(Restrictions.Eq(nameof(PatientCompactDto.Guid), patientGuid))
                .SetMaxResults(1)
                .UniqueResultAsync<PatientCompactDto>(cancellationToken));
        }

        public Task<PatientCompactDto> TryGetPatientAtIndexAsync(int index, IQueryList query, CancellationToken cancellationToken)
        {
            // A negative index throws in Range, and an index past the last patient gives null.
            return _sessionFactory.ReadAsync(session => Range(Ordered(session, query), index, 1).UniqueResultAsync<PatientCompactDto>(cancellationToken));
        }

        /// <summary>
        /// The patients the query selects, grouped by the first letter (upper case) of the given column; a patient
        /// without a value there falls into the group "". The groups in the letters' order, or the reverse.
        /// </summary>
        public Task<IEnumerable<PatientSliderData>> GetSliderDataAsync(IQueryList query, string letterGroupColumn, bool orderByDescending, CancellationToken cancellationToken)
        {
            // Checked before any session opens. The column is a mapped property name used as the
            // projection.
            if (string.IsNullOrEmpty(letterGroupColumn))
                throw new ArgumentException("The column to group by is needed.", nameof(letterGroupColumn));

            return _sessionFactory.ReadAsync(async session =>
            {
                var values = await Selected(session, query).SetProjection(Projections.Property(letterGroupColumn)).ListAsync<object>(cancellationToken).ConfigureAwait(false);
                // Convert.ToString gives "" for null and formats invariantly, so the grouping does
                // not depend on the server's culture.
                var groups = values
                    .Select(value => Convert.ToString(value, CultureInfo.InvariantCulture))
                    .GroupBy(value => string.IsNullOrEmpty(value) ? string.Empty : value.Substring(0, 1).ToUpperInvariant())
                    .Select(group => new PatientSliderData { GroupKey = group.Key, GroupCount = group.Count() });

                // In ordinal order, "" comes first ascending and last descending, and "Ä" sorts
                // after "Z". The list is built inside the read.
                return (IEnumerable<PatientSliderData>)(orderByDescending
                    ? groups.OrderByDescending(group => group.GroupKey, StringComparer.Ordinal)
                    : groups.OrderBy(group => group.GroupKey, StringComparer.Ordinal)).ToList();
            });
        }
    }
}
