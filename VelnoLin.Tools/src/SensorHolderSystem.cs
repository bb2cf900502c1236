namespace VelnoLin.Tools
{
    /// <summary>
    /// The sensor holder system used for intraoral exposures.
    /// </summary>
    public enum SensorHolderSystem
    {
        None = 0,

        Standard = 1,

        Universal = 2,

        NumTec = 3
    }
}
