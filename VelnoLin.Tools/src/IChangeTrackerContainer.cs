namespace VelnoLin.Tools
{
    /// <summary>
    /// A value holder that tracks whether its value was changed since it was loaded.
    /// </summary>
    public interface IChangeTrackerContainer
    {
        /// <summary>
        /// True when the value differs from the one loaded.
        /// </summary>
        bool IsChanged { get; }
    }
}
