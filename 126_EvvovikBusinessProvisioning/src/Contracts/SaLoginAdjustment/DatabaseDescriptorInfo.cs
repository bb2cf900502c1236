/*
 * Pairs a database descriptor with a comment and its source; the extensions use the source to find
 * the entry with entered sysadmin credentials.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;


namespace Evvovik.Business.Provisioning.Contracts.SaLoginAdjustment
{
	public class DatabaseDescriptorInfo
	{
		public DatabaseDescriptor DatabaseDescriptor { get; set; }

		public string DescriptorComment { get; set; }

		public DatabaseDescriptorSource SourceInfo { get; set; }
	}
}
