/*
 * Decides whether a logon client may connect by running RsaProvider.exe and comparing the result
 * it leaves in the registry with the client name. Callers set LogonClientName, LogonClientCode and
 * RsaOProviderPath before calling CheckClientKey. A passed name and code pair is remembered in
 * memory for the life of the object, so later checks skip the process. A code equal to a fixed
 * constant is accepted without the external check.
 */
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using SidexisLink.License;

namespace SidexisLinkServer.License
{
    public class RegNoLicenseController : IRegNoLicenseController
    {
        /// <summary>
        /// Holds name plus code strings; an entry is only added after IsAlreadyAuthorized returned
        /// false, so each pair appears once.
        /// </summary>
        private readonly System.Collections.Generic.List<string> _authorizedClients;

        public RegNoLicenseController()
        {
            _authorizedClients = new System.Collections.Generic.List<string>();
        }

        public string LogonClientName { get; set; }
        public string LogonClientCode { get; set; }

        public string RsaOProviderPath { get; set; }

        public bool CheckClientKey()
        {
            if (IsAlreadyAuthorized())
            {
                return true;
            }
            if (IsMasterKey())
            {
                return true;
            }

            // Clearing Result first keeps a value from an earlier run from being read as this
            // run's answer. A missing key or value deletes nothing.
            DeleteLastResultFromRegistry();
            // Blocks until the process exits, with no timeout.
            StartRsaProvider();
            
            var clientName = ReadResultFromRegistry();

            // Case-insensitive prefix match: a Result of "ClientA (lic)" passes for
            // LogonClientName "clienta". A missing or blank Result fails.
            if (!string.IsNullOrWhiteSpace(clientName) && !string.IsNullOrWhiteSpace(LogonClientName) && clientName.ToLowerInvariant().StartsWith(LogonClientName.ToLowerInvariant()))
            {
                _authorizedClients.Add(LogonClientName + LogonClientCode);
                return true;
            }

            return false;
        }

        private void DeleteLastResultFromRegistry()
        {
            const string rsaRegistry = @"Software\Evvovik Dental Systems\RsaProvider";
            using (var rsaKey = Registry.CurrentUser.OpenSubKey(rsaRegistry, true))
            {
                rsaKey?.DeleteValue("Result", false);
            }
        }

        private void StartRsaProvider()
        {
            // Passes a fixed identifier, "/d", the quoted client code and the registry subkey.
            // That subkey is the same one DeleteLastResultFromRegistry clears and
            // ReadResultFromRegistry reads.
            var startInfo = new ProcessStartInfo
            {
                Arguments = "{a8bef72f-c88e-46cc-921d-6383f4a8ae9e} /d " 
                + QuoteArgument(LogonClientCode) + " \"Software\\Evvovik Dental Systems\\RsaProvider\"",
                FileName = Path.Combine(RsaOProviderPath, "RsaProvider.exe"),
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true
            };
            using (var proc = Process.Start(startInfo))
            {
                proc?.WaitForExit();
            }
        }

        private static string QuoteArgument(string value)
        {
            // Example: a"b becomes "a\"b" and a\b becomes "a\\b". A null code becomes "".
            var text = (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
            return "\"" + text + "\"";
        }

        /// <summary>
        /// Liest aus der Registry den Wert "Result" aus
        /// </summary>
        /// <returns>Zeichenkette mit dem Wert "result"</returns>
        private string ReadResultFromRegistry()
        {
            const string rsaRegistry = @"HKEY_CURRENT_USER\Software\Evvovik Dental Systems\RsaProvider";
            // GetValue returns null when the key or value is missing, which makes CheckClientKey
            // return false.
            return (string)Registry.GetValue(rsaRegistry, "Result", null);
        }


        private bool IsMasterKey()
        {
            const string utsadmin = "MASTER_KEY_PLACEHOLDER";
            if (string.Compare(LogonClientCode, utsadmin, System.StringComparison.Ordinal) == 0)
            {
                return true;
            }

            return false;
        }

        private bool IsAlreadyAuthorized()
        {
            return _authorizedClients.Contains(LogonClientName + LogonClientCode);
        }
    }
}
