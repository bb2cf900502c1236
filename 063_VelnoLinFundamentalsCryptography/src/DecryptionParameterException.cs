using System;

namespace VelnoLin.Fundamentals.Cryptography.Types
{
    /// <summary>
    /// Represents an error with Decryption Parameters
    /// </summary>
    public class DecryptionParameterException : Exception { }
}
