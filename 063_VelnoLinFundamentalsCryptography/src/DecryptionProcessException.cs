using System;

namespace VelnoLin.Fundamentals.Cryptography.Types
{
    /// <summary>
    /// Represents an error that occurred during Decryption Process
    /// </summary>
    public class DecryptionProcessException : Exception { }
}
