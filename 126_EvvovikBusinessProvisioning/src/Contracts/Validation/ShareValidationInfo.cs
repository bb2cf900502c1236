/*
 * Pairs a share path with its localized display name for validation.
 */
namespace Evvovik.Business.Provisioning.Contracts.Validation
{
	public class ShareValidationInfo
	{
		public string LocalizedShareName { get; set; }
	
		public string SharePath { get; set; }
	}
}
