using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Cryptography.Encryption;

namespace VelnoLin.Fundamentals.Logging.Logging;

/// <summary>
///     Class that manages decryption of logs.
/// </summary>
public abstract class LogDecryptor
{
    private static readonly Regex _encryptionRegex = new(@"\[\[ [^\]]* \]\]", RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>
    ///     Decrypts a single message and/or exception that may have been encrypted.
    /// </summary>
    /// <param name="message">The potentially encrypted message to decrypt.</param>
    /// <param name="aesKey">The AES key.</param>
    /// <param name="aesIV">The AES IV.</param>
    /// <returns>The decrypted message.</returns>
    public static string DecryptMessage(string message, byte[] aesKey, byte[] aesIV)
    {
        // Contains is a cheap check that skips the regex for lines with no fragment. Null is
        // returned as is.
        if (message is not null && message.Contains("[[ ") && _encryptionRegex.IsMatch(message))
        {
            return _encryptionRegex.Replace(message, match =>
            {
                try
                {
                    // The match is "[[ " plus payload plus " ]]", so skipping 3 characters and
                    // dropping 6 leaves only the Base64 payload. For example, "[[ QUJD ]]" gives
                    // "QUJD".
                    return "[[ " + AesEncryptor.DecryptFromBase64String(match.Value.Substring(3, match.Value.Length - 6), aesKey, aesIV) +
                           " ]]";
                }
                catch (Exception)
                {
                    // A fragment that fails to decrypt is written unchanged, so one bad fragment
                    // doesn't lose the rest of the line.
                    return match.Value;
                }
            });
        }

        return message;
    }

    /// <summary>
    /// Decrypts a file containing encrypted log messages.
    /// </summary>
    /// <param name="originalFilePath">Encrypted log file.</param>
    /// <param name="destinationFilePath">The name of the desired decrypted file (will be appended with a number if it already exists).</param>
    /// <param name="rsaKey">RSA key used to decrypt the file.</param>
    public static async Task DecryptFile(string originalFilePath, string destinationFilePath, RSA rsaKey)
    {
        if (File.Exists(destinationFilePath))
        {
            destinationFilePath = GetVacantDestinationFilePath(destinationFilePath);
        }

        using var streamReader = new StreamReader(File.OpenRead(originalFilePath));

        StreamWriter streamWriter = null;

        try
        {
            // AppendText creates the file. The vacant-name step above means an existing log is
            // never appended to.
            streamWriter = File.AppendText(destinationFilePath);
            string line;
            byte[] aesKey = null;
            byte[] aesIV = null;

            while ((line = await streamReader.ReadLineAsync().ConfigureAwait(false)) is not null)
            {
                if (line.Contains("Log encryption enabled"))
                {
                    string[] keyParams = line.Split(' ');

                    try
                    {
                        // The wrapped key and IV are taken as the last two space-separated tokens
                        // of the marker line, key first and IV second. If either fails to unwrap,
                        // the earlier values are kept, or stay null.
                        aesKey = rsaKey.Decrypt(Convert.FromBase64String(keyParams[keyParams.Length - 2]), RSAEncryptionPadding.OaepSHA256);

                        aesIV = rsaKey.Decrypt(Convert.FromBase64String(keyParams[keyParams.Length - 1]),
                            RSAEncryptionPadding.OaepSHA256);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    // The marker line is written unchanged and never passed to DecryptMessage.
                    await streamWriter.WriteLineAsync(line).ConfigureAwait(false);

                    continue;
                }

                // Lines before the first readable marker line are copied verbatim, because no key
                // exists yet.
                if (aesKey is not null && aesIV is not null)
                {
                    await streamWriter.WriteLineAsync(DecryptMessage(line, aesKey, aesIV)).ConfigureAwait(false);
                }
                else
                {
                    await streamWriter.WriteLineAsync(line).ConfigureAwait(false);
                }
            }
        }
        finally
        {
            streamWriter?.Dispose();
        }
    }

    private static string GetVacantDestinationFilePath(string destinationFilePath)
    {
        var index = 1;
        string vacantFilePath;

        while (true)
        {
            var extension = Path.GetExtension(destinationFilePath);

            // A number goes in before the extension, so "log.txt" becomes "log (1).txt", then "log
            // (2).txt", until a free name is found.
            vacantFilePath = destinationFilePath.Substring(0, destinationFilePath.Length - extension.Length) + $" ({index})" + extension;

            if (!File.Exists(vacantFilePath))
            {
                return vacantFilePath;
            }

            ++index;
        }
    }
}
