using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace VelnoLin.Fundamentals.ApplicationManagement.Utilities
{
    public static class AssemblyNameExtensions
    {
        /// <summary>
        /// The public key token as lower-case hex text, or an empty string for an unsigned name.
        /// </summary>
        public static string GetPublicKeyTokenString(this AssemblyName assemblyName)
        {
            var token = assemblyName.GetPublicKeyToken();

            if (token == null || token.Length == 0)
                return string.Empty;

            return string.Concat(token.Select(b => b.ToString("x2", CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Sets the public key token from its hex text, as written in configuration files.
        /// </summary>
        public static void SetPublicKeyToken(this AssemblyName assemblyName, string publicKeyToken)
        {
            if (publicKeyToken is null)
                throw new ArgumentNullException(nameof(publicKeyToken));

            if (publicKeyToken.Length % 2 != 0)
                throw new FormatException($"The public key token '{publicKeyToken}' has an odd number of digits.");

            var token = new byte[publicKeyToken.Length / 2];

            for (var i = 0; i < token.Length; i++)
                token[i] = byte.Parse(publicKeyToken.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);

            assemblyName.SetPublicKeyToken(token);
        }

        /// <summary>
        /// Whether the culture of the name equals the given culture name (a satellite folder's
        /// name), without regard to case; a missing culture counts as empty.
        /// </summary>
        public static bool IsCultureMatching(this AssemblyName assemblyName, string cultureName)
        {
            return string.Equals(assemblyName.CultureName ?? string.Empty, cultureName ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }
    }
}
