/*
 * Holds a sample of duplicate patients and a separately supplied total, which the constructor does
 * not compare with the sample size.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;

namespace Evvovik.Business.Provisioning.Contracts
{
	public class DuplicatePatients
	{
		public static DuplicatePatients Empty { get; } = new DuplicatePatients(Enumerable.Empty<DuplicatePatient>(), 0);

		public DuplicatePatients(IEnumerable<DuplicatePatient> duplicatePatientExamples, int duplicatePatientsTotalAmount)
		{
			Assertion.NotNull(duplicatePatientExamples, nameof(duplicatePatientExamples));
			// Copying into an array means later changes to the source, or a lazy query, do not
			// alter the examples.
			DuplicatePatientExamples = duplicatePatientExamples.ToArray();
			DuplicatePatientsTotalAmount = duplicatePatientsTotalAmount;
		}

		public ICollection<DuplicatePatient> DuplicatePatientExamples { get; }

		public int DuplicatePatientsTotalAmount { get; }
	}
}
