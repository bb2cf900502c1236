using System;
using System.Collections.Generic;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Patients found more than once in a database: some examples and the total number.
    /// </summary>
    public class DuplicatePatientsDto
    {
        public List<DuplicatePatientDto> DuplicatePatientExamples { get; set; } = new List<DuplicatePatientDto>();

        public int DuplicatePatientsTotalAmount { get; set; }
    }

    public class DuplicatePatientDto
    {
        public Guid Guid { get; set; }

        public int PatientId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public DateTime? BirthDate { get; set; }

        public string CardId { get; set; }

        public bool IsCardIdExternal { get; set; }
    }
}
