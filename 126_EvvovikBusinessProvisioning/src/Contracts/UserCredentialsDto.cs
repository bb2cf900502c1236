/*
 * Serializable credentials: domain, user name and password as plain strings.
 */
using System;


namespace Evvovik.Business.Provisioning.Contracts
{
	[Serializable]
	public class UserCredentialsDto
	{
		public string Domain { get; set; }
		
		public string UserName { get; set; }

		public string Password { get; set; }
	}
}
