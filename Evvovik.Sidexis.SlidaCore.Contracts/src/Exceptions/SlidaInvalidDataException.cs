using System;

namespace Evvovik.Sidexis.SlidaCore.Contracts.Exceptions
{
    /// <summary>
    /// SLIDA data that does not follow the protocol.
    /// </summary>
    [Serializable]
    public class SlidaInvalidDataException : Exception
    {
        public SlidaInvalidDataException(string message)
            : base(message)
        {
        }
    }
}
