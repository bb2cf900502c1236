/*
 * Carries one application-context change to the device list: an added or updated device record, a
 * removed device's identifier, or a flag asking receivers to reload the whole list.
 */
using System;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Data.Notifications.Dto.V1.AppServices {

	[NotificationContextClass(NotificationContext.Application)]
	public class DeviceListUpdatedNotification : INotification {
		public DeviceListUpdatedNotification() {
			// Stamped with local time, not UTC, at construction; the public setter can overwrite
			// it.
			CreationTimeStamp = DateTime.Now;
		}

		public int Version => 1;

		public DateTime? CreationTimeStamp { get; set; }

		public RegisteredDeviceInfo AddedDevice { get; set; }

		public RegisteredDeviceInfo UpdatedDevice { get; set; }

		public string RemovedDeviceUid { get; set; }

		public int AppServiceVersion { get; set; }

		public bool ReloadList { get; set; }
	}
}
