namespace VelnoLin.Tools.Extensions.Memory.Contracts
{
    /// <summary>
    /// The physical memory of the machine that is free right now.
    /// </summary>
    public interface IMemoryInfo
    {
        long FreeMemoryInBytes { get; }

        /// <summary>
        /// Whether at least the given number of bytes is free right now.
        /// </summary>
        bool IsMemoryAvailable(ulong requiredBytes);
    }
}
