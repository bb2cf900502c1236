/*
 * Names buffer sizes; each member's numeric value is its size in bytes.
 */
namespace Evvovik.SystemHealth.Common
{
    public enum BufferKey
    {
        _100Byte = 100,
        /// <summary>
        /// Sizes use decimal units, so kilo means 1000.
        /// </summary>
        _1KiloByte = 1000,
        _10KiloByte = 10000,
        _100KiloByte = 100000,
        _1MegaByte = 1000000,
        _10MegaByte = 10000000,
        _50MegaByte = 50000000,
    }
}
