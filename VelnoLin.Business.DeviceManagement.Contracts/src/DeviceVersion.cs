namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// The generation of a device's firmware, as far as features depend on it.
    /// </summary>
    public enum DeviceVersion
    {
        /// <summary>The device did not report a version the program knows.</summary>
        Unknown = 0,

        /// <summary>Firmware VF 11 or later (e.g. needed for acquisition shortcuts of intraoral sensors).</summary>
        Vf11Plus
    }
}
