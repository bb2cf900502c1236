/*
 * Serializable form of DuplicatePatients: an array of examples plus the total duplicate count.
 */
using System;

namespace Evvovik.Business.Provisioning.Contracts
{
	[Serializable]
	public class DuplicatePatientsRestartDto
	{
		public DuplicatePatientRestartDto[] DuplicatePatientExamples { get; set; }

		public int DuplicatePatientsAmount { get; set; }
	}
}
