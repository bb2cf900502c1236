/*
 * Settings object for server provisioning that carries only version information.
 */
using VelnoLin.Business.Provisioning.Configuration.Settings;


namespace Evvovik.Business.Provisioning.Configuration.Settings
{
	public class ServerProvisioningModelSettings : ISettings
	{
		public VersionInfoSettings VersionInfoSettings { get; set; }
	}
}
