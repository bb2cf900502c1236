/*
 * Serializable restart settings for a named service: a reset value and a list of restart delays.
 */
using System;


namespace Evvovik.Business.Provisioning.Contracts
{
	[Serializable]
	public class ServiceRestartConfigDto
	{
		public int Reset { get; set; }

		public int[] RestartDelays { get; set; }

		public string ServiceName { get; set; }
	}
}
