namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// What a device reports about its version.
    /// </summary>
    public sealed class DeviceVersionInfo
    {
        public static readonly DeviceVersionInfo Unknown = new DeviceVersionInfo(DeviceVersion.Unknown, null);

        public DeviceVersionInfo(DeviceVersion version, string versionText)
        {
            Version = version;
            VersionText = versionText;
        }

        public DeviceVersion Version { get; }

        /// <summary>The version as the device states it (e.g. "11.2.0"), or null.</summary>
        public string VersionText { get; }
    }
}
