using System;

namespace VelnoLin.Fundamentals.Cryptography.Types
{
    /// <summary>
    /// Represents an error with Encryption Parameters
    /// </summary>
    public class EncryptionParameterException : Exception { }
}
