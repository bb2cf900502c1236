namespace Evvovik.Api.Common.V2.Device
{
    /// <summary>
    /// Represents an amount of memory independent from its unit.
    /// Supports comparison of amounts of memory.
    /// </summary>
    public struct MemorySize
    {
        private readonly long _bytes;

        /// <summary>
        /// The constructor is internal, so code outside this assembly must use FromBytes. Negative
        /// values are allowed.
        /// </summary>
        internal MemorySize(long bytes)
        {
            _bytes = bytes;
        }

        /// <summary>
        /// Returns the total amount of bytes.
        /// </summary>
        public long TotalBytes => _bytes;

        /// <summary>
        /// Returns the total amount of kilobytes.
        /// </summary>
        public long TotalKiloBytes => _bytes / 1024;

        /// <summary>
        /// Creates a new <see cref="MemorySize"/> instance from a value in bytes.
        /// </summary>
        /// <param name="bytes">the amount of bytes.</param>
        /// <returns>A new <see cref="MemorySize"/> instance</returns>
        public static MemorySize FromBytes(long bytes)
        {
            return new MemorySize(bytes);
        }
    }
}
