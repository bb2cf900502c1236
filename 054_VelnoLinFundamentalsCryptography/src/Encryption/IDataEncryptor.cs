namespace VelnoLin.Fundamentals.Cryptography.Encryption
{
    /// <summary>
    /// Encrypts data for transport so that only holders of the data encryption certificate's
    /// private key can read it.
    /// </summary>
    public interface IDataEncryptor
    {
        byte[] Encrypt(byte[] data);

        byte[] Decrypt(byte[] encryptedData);
    }
}
