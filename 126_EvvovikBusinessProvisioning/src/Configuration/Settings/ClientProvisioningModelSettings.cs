/*
 * Settings object for client provisioning that carries only version information.
 */
using VelnoLin.Business.Provisioning.Configuration.Settings;


namespace Evvovik.Business.Provisioning.Configuration.Settings
{
	public class ClientProvisioningModelSettings : ISettings
	{
		public VersionInfoSettings VersionInfoSettings { get; set; }
	}
}
