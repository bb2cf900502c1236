/*
 * Describes one registered device as carried by the device-list notification's added and updated
 * entries.
 */
using System;

namespace VelnoLin.Data.Notifications.Dto.V1.AppServices {
	public class RegisteredDeviceInfo {
		public string Uid { get; set; }

		public string DisplayName { get; set; }

		public DeviceState CurrentDeviceState { get; set; }

		/// <summary>
		/// Array properties have no initializer, so they stay null until assigned.
		/// </summary>
		public string[] ExclusivelyBoundMachineNames { get; set; }

		public string[] AcceptedTakeTypes { get; set; }

		public string AcquisitionViewUrl { get; set; }

		public bool UseWholeSpaceForAcquisitionView { get; set; }

		public string SettingsViewUrl { get; set; }

		public string DeviceStatusUrl { get; set; }

		public string AuthenticationUrl { get; set; }

		public byte[] DeviceImage { get; set; }

		/// <summary>
		/// Non-nullable, so an unset value is DateTime.MinValue rather than null.
		/// </summary>
		public DateTime LastUpdateTime { get; set; }

		public string Location { get; set; }

		public UserDefinedInformation[] UserDefinedInformations { get; set; }

		public ScanMode[] SupportedScanModes { get; set; }

		/// <summary>
		/// Defaults to true, so a device appears in settings unless a sender clears it.
		/// </summary>
		public bool ShowInSettings { get; set; } = true;

		public byte[] EncryptedSecret { get; set; }

		public string ServerThumbprint { get; set; }
	}
}
