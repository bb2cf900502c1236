using System;
using System.Collections.Generic;
using VelnoLin.Tools.Order;

namespace VelnoLin.Data.Dto.DeviceRegistration
{
    /// <summary>
    /// A device registered with the server: its ids, state, views and scan modes.
    /// </summary>
    public class RegisteredDeviceInfo
    {
        public virtual string Uid { get; set; }

        public virtual string DisplayName { get; set; }

        public virtual DeviceState CurrentDeviceState { get; set; }

        /// <summary>
        /// The arrays may be null; nothing here initializes them.
        /// </summary>
        public virtual string[] ExclusivelyBoundMachineNames { get; set; }

        public virtual string[] AcceptedTakeTypes { get; set; }

        public virtual string AcquisitionViewUrl { get; set; }

        public virtual bool UseWholeSpaceForAcquisitionView { get; set; }

        public virtual string SettingsViewUrl { get; set; }

        public virtual string DeviceStatusUrl { get; set; }

        public virtual string AuthenticationUrl { get; set; }

        public virtual string Location { get; set; }

        public virtual UserDefinedInformation[] UserDefinedInformation { get; set; }

        public virtual ScanMode[] SupportedScanModes { get; set; }

        public virtual bool ShowInSettings { get; set; }

        public virtual string ServerThumbprint { get; set; }

        /// <summary>
        /// Stored as given; this class neither encrypts nor decrypts the value.
        /// </summary>
        public virtual byte[] EncryptedSecret { get; set; }

        /// <summary>
        /// No DateTimeKind is enforced here, so whether the value is local or UTC depends on
        /// whoever writes it.
        /// </summary>
        public virtual DateTime LastUpdateTime { get; set; }
    }
}
