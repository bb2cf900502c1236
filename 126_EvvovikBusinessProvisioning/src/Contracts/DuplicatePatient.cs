/*
 * Describes one patient reported as a duplicate, with identity, name, an optional birth date and
 * card details.
 */
using System;

namespace Evvovik.Business.Provisioning.Contracts
{
	public class DuplicatePatient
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
