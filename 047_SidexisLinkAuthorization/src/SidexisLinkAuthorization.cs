/*
 * Decrypts a token once with AES, using a key, an IV and ciphertext read from three embedded
 * resources, and caches the UTF-8 text for GetAuthToken. If Aes.Create returns null, the token is
 * an empty string.
 */
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace SidexisLinkAuthorization
{
    public class SidexisLinkAuthorization
    {
        private static readonly string _authToken;

        /// <summary>
        /// Runs once, before the class is first used. Any exception thrown here, such as from a
        /// missing resource, surfaces on later calls as a TypeInitializationException.
        /// </summary>
        static SidexisLinkAuthorization()
        {
            var keyData = GetData(Assembly.GetExecutingAssembly(), "SidexisLinkAuthorization.k.dat");
            var ivData = GetData(Assembly.GetExecutingAssembly(), "SidexisLinkAuthorization.v.dat");
            var encData = GetData(Assembly.GetExecutingAssembly(), "SidexisLinkAuthorization.e.dat");

            var aesm = Aes.Create();
            if (aesm != null)
            {
                // Decrypts the whole ciphertext in one call, with the default Aes mode and
                // padding.
                var tokenData = aesm.CreateDecryptor(keyData, ivData).TransformFinalBlock(encData, 0, encData.Length);
                _authToken = Encoding.UTF8.GetString(tokenData);
            }
            else
            {
                _authToken = string.Empty;
            }
        }

        public static string GetAuthToken()
        {
            return _authToken;
        }

        /// <summary>
        /// Returns null when the assembly or the named resource is absent.
        /// </summary>
        private static byte[] GetData(Assembly assembly, string resourceName)
        {
            if (assembly == null)
                return null;

            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    return null;

                // The buffer is sized from the resource stream's length.
                var data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);
                return data;
            }
        }
    }
}
