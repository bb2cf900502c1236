/*
 * Query object asking for a DuplicatePatientsDto, with a cap on patient examples and a Hibernate
 * configuration path.
 */
using VelnoLin.Fundamentals.Contracts.QueryProcessing;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace Evvovik.Business.Provisioning.Queries
{
    public class GetDuplicateDatabasePatientsQuery : IQuery<DuplicatePatientsDto>
    {
        public int MaxPatientExamples { get; set; }
        public string HibernateConfigPath { get; set; }
    }
}
