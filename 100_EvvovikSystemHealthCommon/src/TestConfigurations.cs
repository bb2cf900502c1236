/*
 * Provides a fixed list of seven buffer test settings, each pairing a buffer key with a size in
 * bytes. The list is exposed through a static read-only property.
 */
using System.Collections.Generic;

namespace Evvovik.SystemHealth.Common
{
    /// <summary>
    /// Test configurations
    /// </summary>
    public abstract class TestConfigurations
    {
        /// <summary>
        /// Built once when the type is initialized and shared by every caller of Items.
        /// </summary>
        private static readonly IReadOnlyCollection<TestConfiguration> items
            = new[] {
                new TestConfiguration
                {
                    // Sizes use decimal units, so _1KiloByte is 1000 bytes rather than 1024. Each
                    // entry is ten times the one before, except the last: _50MegaByte holds
                    // 50,000,000 bytes.
                    BufferKey =    BufferKey._100Byte,
                    NumberOfBytes= 100
                },
                new TestConfiguration
                {
                    BufferKey =    BufferKey._1KiloByte,
                    NumberOfBytes= 1000
                },
                new TestConfiguration
                {
                    BufferKey =    BufferKey._10KiloByte,
                    NumberOfBytes= 10000
                },
                new TestConfiguration
                {
                    BufferKey =    BufferKey._100KiloByte,
                    NumberOfBytes= 100000
                },
                new TestConfiguration
                {
                    BufferKey =    BufferKey._1MegaByte,
                    NumberOfBytes= 1000000
                },
                new TestConfiguration
                {
                    BufferKey =    BufferKey._10MegaByte,
                    NumberOfBytes= 10000000
                },
                new TestConfiguration
                {
                    BufferKey =    BufferKey._50MegaByte,
                    NumberOfBytes= 50000000
                }
            };

        /// <summary>
        /// Default test configurations
        /// </summary>
        public static IReadOnlyCollection<TestConfiguration> Items
        {
            // Returns the same shared collection on every call, not a copy.
            get { return items; }
        }
    }
}
