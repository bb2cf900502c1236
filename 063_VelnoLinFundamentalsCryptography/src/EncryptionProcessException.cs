using System;

namespace VelnoLin.Fundamentals.Cryptography.Types
{
    /// <summary>
    /// Represents an error that occurred during Encryption Process
    /// </summary>
    public class EncryptionProcessException : Exception { }
}
