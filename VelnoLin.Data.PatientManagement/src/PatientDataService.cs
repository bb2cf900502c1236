using NHibernate;
using NHibernate.Criterion;
using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.PatientManagement
{
    /// <summary>
    /// The server's patient records, searched through the query lists of part 107.
    /// </summary>
    public class PatientDataService : NHibernateDataServiceBase<PatientDto>, IPatientDataService
    {
        public PatientDataService(ISessionFactory sessionFactory)
            : base(sessionFactory)
        {
        }

        /// <summary>One page of the patients the query selects, in its order (then by key); deleted ones only when asked for.</summary>
        public IList<PatientDto> SearchPatients(QueryList query, int pageSize, int pageIndex, bool includeDeleted = false)
        {
            return Read(session =>
            {
                var criteria = session.CreateCriteria<PatientDto>().ApplyQueryList(query);
                if (!includeDeleted)
                    criteria.Add(Restrictions.Eq(nameof(PatientDto.IsDeleted), false));

                return Page(criteria.AddOrder(Order.Asc(nameof(PatientDto.Key))), pageIndex, pageSize).List<PatientDto>();
            });
        }

        /// <summary>How many patients the query selects.</summary>
        public int PostPatientQueryCount(QueryList query)
        {
            return Read(session => session.CreateCriteria<PatientDto>().ApplyQueryList(query).SetProjection(Projections.RowCount()).UniqueResult<int>());
        }
    }
}
