using VelnoLin.Services.ProvisioningService.Contracts;
using System;


namespace Evvovik.Business.Provisioning.Contracts
{
	/// <summary>
	/// This Dto is used to transfer information, which is captured by Provisioning Wizard
	/// running during installation on Client, to Server Provisioning Model 
	/// </summary>
	public class AnalyzedProvisioningJobDescriptorInfo
	{
		/// <summary>
		/// Is true if the Provisioning Job Descriptor belongs to a different server which has used a different
		/// Sidexis Kernel. If this property is true, the descriptor should not be deleted.
		/// </summary>
		public bool ProvisioningJobBelongsToDifferentServer { get; set; }
	
 		/// <summary>
		/// primitive properties describing the provisioning job, e.g. job Id ...
		/// </summary>
		public ProvisioningJobDescriptor ProvisioningJobDescriptor { get; set; }
		
		/// <summary>
		/// Sidexis version that the descriptor corresponds to. Could be null
		/// </summary>
		public Version ProvisioningJobVersion { get; set; }
	}
}
