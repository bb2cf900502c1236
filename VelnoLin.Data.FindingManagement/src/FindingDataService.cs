using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Criterion;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.Management;

namespace VelnoLin.Data.FindingManagement
{
    /// <summary>
    /// The server's findings, page by page for a patient or a medium (in the order they were stored).
    /// </summary>
    public class FindingDataService : NHibernateDataServiceBase<FindingDto>, IFindingDataService
    {
        public FindingDataService(ISessionFactory sessionFactory)
            : base(sessionFactory)
        {
        }

        public IList<FindingDto> GetAllFindingsByPatientId(int patientId, int pageSize, int pageIndex, bool includeDeleted)
        {
            // Read and ReadAsync come from the base class. The criteria are built inside the
            // session that they open.
            return Read(session => Findings(session, nameof(FindingDto.PatientId), patientId, pageSize, pageIndex, includeDeleted).List<FindingDto>());
        }

        public Task<IList<FindingDto>> GetAllFindingsByPatientIdAsync(int patientId, int pageSize, int pageIndex, bool includeDeleted, CancellationToken cancellationToken = default)
        {
            return ReadAsync(session => Findings(session, nameof(FindingDto.PatientId), patientId, pageSize, pageIndex, includeDeleted).ListAsync<FindingDto>(cancellationToken));
        }

        public IList<FindingDto> GetAllFindingsByMediaId(int mediaId, int pageSize, int pageIndex, bool includeDeleted)
        {
            return Read(session => Findings(session, nameof(FindingDto.AssociatedMediaId), mediaId, pageSize, pageIndex, includeDeleted).List<FindingDto>());
        }

        public Task<IList<FindingDto>> GetAllFindingsByMediaIdAsync(int mediaId, int pageSize, int pageIndex, bool includeDeleted, CancellationToken cancellationToken = default)
        {
            return ReadAsync(session => Findings(session, nameof(FindingDto.AssociatedMediaId), mediaId, pageSize, pageIndex, includeDeleted).ListAsync<FindingDto>(cancellationToken));
        }

        /// <summary>
        /// property must be a mapped property name. nameof keeps it in step with FindingDto.
        /// </summary>
        private static ICriteria Findings(ISession session, string property, int id, int pageSize, int pageIndex, bool includeDeleted)
        {
            var criteria = session.CreateCriteria<FindingDto>().Add(Restrictions.Eq(property, id));
            // Unless includeDeleted is set, only rows with IsDeleted false are returned.
            if (!includeDeleted)
                criteria.Add(Restrictions.Eq(nameof(FindingDto.IsDeleted), false));

            // Ordering by Key before paging keeps the pages stable. Without a fixed order, pages
            // could overlap or skip findings. Page takes the index before the size, the reverse of
            // this method's parameters.
            return Page(criteria.AddOrder(Order.Asc(nameof(FindingDto.Key))), pageIndex, pageSize);
        }
    }
}
