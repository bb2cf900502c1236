/*
 * Encrypts marked segments of log messages with one process-wide AES key and IV, which are
 * themselves encrypted with the RSA public key of a validated certificate. Initialize must run
 * first: it reads the debug switch, loads and checks the certificate, generates the key and IV,
 * and stores their RSA-encrypted Base64 forms. EncryptMessage then replaces each "[[ ... ]]"
 * segment with its AES ciphertext, or with "[hidden]" when no usable certificate was found.
 * GetEncryptionInformation reports the mode, including the encrypted key and IV. All state is
 * static and shared across callers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using VelnoLin.Fundamentals.Cryptography.CertificateStore;
using VelnoLin.Fundamentals.Cryptography.Encryption;
using VelnoLin.Fundamentals.Security.Common.DebugFeatures;

namespace VelnoLin.Fundamentals.Logging.Logging
{
    public abstract class LogEncryptor
    {
        /// <summary>
        /// Matches "[[ ", then any run of characters other than "]", then " ]]"; a segment's
        /// content therefore cannot contain "]".
        /// </summary>
        internal static readonly Regex _encryptionRegex = new Regex("\\[\\[ [^\\]]* \\]\\]", RegexOptions.Singleline | RegexOptions.Compiled);

        #region Essential data

        /// <summary>
        /// Stays null when the certificate is missing, invalid or has no RSA key; the other methods
        /// treat null as "initialized without a certificate".
        /// </summary>
        static byte[] _aesKey = null;

        static byte[] _aesIV = null;

        static string _encryptedKey = null;

        static string _encryptedIV = null;

        static bool _isLogEncryptionDisabled = false;

        static bool _isInitialized = false;

        readonly static object _initializationLock = new object();

        #endregion

        #region Initalization and Information

        internal static void Initialize(string logEncryptionCertificate, IEnumerable<string> pinnedCertificateNames)
        {
            // Read on every call, before the lock and even after initialization, so a later call
            // can still switch encryption off.
            _isLogEncryptionDisabled = OwsDebugFeatureManager.GetInstance().IsFeatureEnabled("DisableLogEncryption");

            if (!_isLogEncryptionDisabled)
            {
                lock (_initializationLock)
                { 
                    if (_isInitialized)
                        return;

                    // Set before the certificate is loaded, so a missing or invalid certificate
                    // still counts as initialized; later calls return here without retrying and
                    // the key stays null.
                    _isInitialized = true;

                    using (var encryptionCert = OwsCertificateStore.GetInstance().TryGetCertificate(logEncryptionCertificate))
                    {
                        if (encryptionCert != null && CertificateValidator.IsEncryptionCertificateValid(encryptionCert, pinnedCertificateNames))
                        {
                            using (var rsaCert = encryptionCert.GetRSAPublicKey())
                            {
                                if (rsaCert != null)
                                {
                                    using (var aes = new AesCryptoServiceProvider
                                    { 
                                        KeySize = 128, 
                                    })
                                    {
                                        // Reading Key and IV from the provider yields a random
                                        // 16-byte key (KeySize 128) and a 16-byte IV.
                                        _aesKey = aes.Key;
                                        _aesIV = aes.IV;
                                        // OAEP with SHA-256 padding; Base64 keeps the result
                                        // printable in a text log line.
                                        _encryptedKey = Convert.ToBase64String(rsaCert.Encrypt(_aesKey, RSAEncryptionPadding.OaepSHA256));
                                        _encryptedIV = Convert.ToBase64String(rsaCert.Encrypt(_aesIV, RSAEncryptionPadding.OaepSHA256));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public static string EncryptMessage(string message)
        {
            if (_isLogEncryptionDisabled)
            {
                return message;
            }
            else if (message?.Contains("[[ ") == true)
            {
                if (_isInitialized)
                {
                    if (_aesKey != null)
                    {
                        return _encryptionRegex.Replace(message, Evaluator);
                    }
                    else 
                    {
                        return _encryptionRegex.Replace(message, m => "[hidden]");
                    }
                }
                else
                {
                    // Only marked messages reach this; unmarked ones pass through even before
                    // initialization.
                    throw new InvalidOperationException("Message encryption requested before the initialization of the log encryptor.");
                }
            }
            else
            {
                return message;
            }
        }

        internal static string GetEncryptionInformation()
        {
            if (_isLogEncryptionDisabled)
            {
                return "Debug mode with disabled log encryption.";
            }

            else if (_isInitialized)
            {
                if (_aesKey != null)
                {
                    return $"Log encryption enabled. {_encryptedKey} {_encryptedIV}";
                }
                else 
                {
                    return "No valid log encryption certificate found. No logging of sensitive data possible.";
                }
            }
            else
            {
                throw new InvalidOperationException("Log encryption information requested before the initialization of the log encryptor.");
            }
        }

        /// <summary>
        /// Clears all key state and the initialized flag, optionally reinitializes, and sets the
        /// disabled flag last because Initialize overwrites it from the debug feature manager.
        /// </summary>
        internal static void ResetInTests(
            bool isLogEncryptionDisabled, 
            string logEncryptionCertificate = null, 
            IEnumerable<string> pinnedCertificates = null)
        {
            _aesKey = default;
            _aesIV = default;
            _encryptedKey = default;
            _encryptedIV = default;
            _isInitialized = false;


            if (logEncryptionCertificate != null)
            {
                Initialize(logEncryptionCertificate, pinnedCertificates ?? new List<string>());
            }

            _isLogEncryptionDisabled = isLogEncryptionDisabled;
        }

        /// <summary>
        /// Substring(3, Length - 6) strips the "[[ " and " ]]" markers: for "[[ abc ]]" (length 9)
        /// it takes 3 characters from index 3, giving "abc". The ciphertext is wrapped in the
        /// markers again.
        /// </summary>
        static string Evaluator(Match match) => "[[ " + AesEncryptor.EncryptToBase64String(match.Value.Substring(3, match.Value.Length - 6), _aesKey, _aesIV) + " ]]";

        #endregion
    }
}
