using System;

namespace Evvovik.Business.Provisioning.Models
{
	/// <summary>
	/// Each member is a single bit, so several actions can be combined in one value, e.g.
	/// ServerInstall | SqlInstall = 257. The shifts continue the doubling (1 &lt;&lt; 14 = 16384),
	/// so the next free member is 1 &lt;&lt; 17.
	/// </summary>
	[Flags]
	public enum InstallConfigs
	{
		/// <summary>
		/// None is Provisioned
		/// </summary>
		None = 0,

		#region Server
		/// <summary>
		/// Install Server
		/// </summary>
		ServerInstall = 1,

		/// <summary>
		/// Repair Server
		/// </summary>
		ServerRepair = 2,

		/// <summary>
		/// Update Server
		/// </summary>
		ServerUpdate = 4,

		/// <summary>
		/// Remove Server
		/// </summary>
		ServerRemove = 8,
		#endregion

		#region Client
		/// <summary>
		/// Install Client
		/// </summary>
		ClientInstall = 16,

		/// <summary>
		/// Repair Client
		/// </summary>
		ClientRepair = 32,

		/// <summary>
		/// Update Client
		/// </summary>
		ClientUpdate = 64,

		/// <summary>
		/// Remove Client
		/// </summary>
		ClientRemove = 128,
		#endregion

		#region SQL
		/// <summary>
		/// Install SQL Instance
		/// </summary>
		SqlInstall = 256,

		/// <summary>
		/// Repair SQL Instance
		/// </summary>
		SqlRepair = 512,

		/// <summary>
		/// Update SQL Instance
		/// </summary>
		SqlUpdate = 1024,
		#endregion

		#region MediaShare
		/// <summary>
		/// Install MediaShare
		/// </summary>
		MediaShareInstall = 2048,

		/// <summary>
		/// Repair MediaShare
		/// </summary>
		MediaShareRepair = 4096,

		/// <summary>
		/// Update MediaShare
		/// </summary>
		MediaShareUpdate = 8192,
		#endregion

		#region Server's Rabbit MQ
		/// <summary>
		/// Install Rabbit MQ
		/// </summary>
		RabbitMqInstall = 1 << 14,

		/// <summary>
		/// Repair Rabbit MQ
		/// </summary>
		RabbitMqRepair = 1 << 15,

		/// <summary>
		/// Update Rabbit MQ
		/// </summary>
		RabbitMqUpdate = 1 << 16,
		#endregion
	}

	/// <summary>
	/// The values are implicit and follow declaration order from 0, so reordering changes any
	/// number already stored or compared.
	/// </summary>
	public enum InstallationPackage
	{
		CommonProvisioning,
		SqlServerProvisioning,
		RabbitMqServerProvisioning,
		MediaShareProvisioning,
		ServerProvisioning,
		ClientProvisioning,
	}

	public enum InstallationType
	{
		None,
		Install,
		Repair,
		Update,
		Uninstall,
		Migration
	}
}
