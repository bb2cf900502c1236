/*
 * Carries the RabbitMQ provisioning values across the restart: host, port, virtual host,
 * credentials, Erlang home, install location and a restart timeout.
 */
namespace Evvovik.Business.Provisioning.Contracts
{
	public class RabbitMqProvisioningRestartDto
	{
		public string ServerHostName { get; set; }
		
		public string ErlangHomeDirectory { get; set; }

		public string SidexisInstallLocation { get; set; }

		public string Password { get; set; }

		public int ServicePort { get; set; }

		public int ServiceRestartTimeOutInSeconds { get; set; }

		public string User { get; set; }

		public string VirtualHost { get; set; }
	}
}
