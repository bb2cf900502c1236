using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Microsoft.Win32;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Processes;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Runs a Windows tool of the system folder and throws when it cannot be run or fails.
    /// </summary>
    internal static class SystemTool
    {
        /// <summary>
        /// Runs the tool hidden and waits for it to exit. The error text decides whether the tool
        /// ran at all, and it throws even when throwOnExitCode is false; with false, a nonzero exit
        /// code is returned to the caller instead.
        /// </summary>
        public static int Run(string tool, string arguments, string purpose, bool throwOnExitCode = true, string workingDirectory = null)
        {
            // A rooted path is used as given. A bare name such as "netsh.exe" becomes "<system
            // folder>\netsh.exe" and is never looked up on PATH.
            var executable = Path.IsPathRooted(tool) ? tool : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), tool);
            var exitCode = ProcessHandler.StartProcessAndWait(executable, arguments, workingDirectory,
                ProcessHandler.Options.Sync | ProcessHandler.Options.WaitForExit | ProcessHandler.Options.NoWindow, out var error);
            if (!string.IsNullOrEmpty(error))
            {
                throw new InvalidOperationException($"'{executable}' could not be run to {purpose}. {error}");
            }

            // A missing exit code becomes 0, so it counts as success.
            var code = exitCode.GetValueOrDefault();
            if (throwOnExitCode && code != 0)
            {
                throw new InvalidOperationException($"'{Path.GetFileName(executable)}' failed to {purpose} (exit code {code}).");
            }

            return code;
        }
    }

    /// <summary>
    /// Installs the server's certificate (a PFX resource of an assembly) into the machine's personal store, gives the
    /// accounts their rights on its private key and binds it to the SSL ports; uninstalling undoes both.
    /// </summary>
    public static class InstallCertificateOperations
    {
        private const string SslBindingAppId = "{4dc3e181-e14b-4a21-b022-59fc669b0914}";

        /// <summary>
        /// The order is store, key rights, then port bindings. netsh binds by thumbprint, so the
        /// certificate must already be in the machine store when the ports are bound.
        /// </summary>
        public static void InstallCertificate(IInstallCertificate install, CancellationToken cancellationToken)
        {
            if (install == null) throw new ArgumentNullException(nameof(install));

            var certificate = LoadCertificate(install);
            using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
            }

            // A cancel from here on leaves the certificate in the store with no bindings.
            cancellationToken.ThrowIfCancellationRequested();
            GrantPrivateKeyRights(certificate, install.CertificateRights);

            // Null ports mean no bindings.
            foreach (var port in install.SslPorts ?? new int[0])
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Any existing binding on the port is removed first so that the add below does not
                // fail on a port that is already bound. The exit code is ignored because there may
                // be nothing to delete.
                SystemTool.Run("netsh.exe", $"http delete sslcert ipport=0.0.0.0:{port}", "delete an SSL binding", false);
                // Binds on every IPv4 address of the port, under the fixed application id above.
                SystemTool.Run("netsh.exe", $"http add sslcert ipport=0.0.0.0:{port} certhash={certificate.Thumbprint} appid={SslBindingAppId}", $"bind the certificate to port {port}");
            }
        }

        /// <summary>
        /// Bindings are removed before the certificate. If no stored certificate matches
        /// CertificateThumbPrint, nothing is removed and no error is raised.
        /// </summary>
        public static void UninstallCertificate(IInstallCertificate install, CancellationToken cancellationToken)
        {
            if (install == null) throw new ArgumentNullException(nameof(install));

            foreach (var port in install.SslPorts ?? new int[0])
            {
                cancellationToken.ThrowIfCancellationRequested();
                SystemTool.Run("netsh.exe", $"http delete sslcert ipport=0.0.0.0:{port}", "delete an SSL binding", false);
            }

            using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadWrite);
                // validOnly false also finds expired or untrusted certificates.
                foreach (var certificate in store.Certificates.Find(X509FindType.FindByThumbprint, install.CertificateThumbPrint, false))
                {
                    store.Remove(certificate);
                }
            }
        }

        private static X509Certificate2 LoadCertificate(IInstallCertificate install)
        {
            // CertificateAssembly is a file path loaded into this process. A missing resource
            // throws below.
            var assembly = Assembly.LoadFrom(install.CertificateAssembly);
            using (var stream = assembly.GetManifestResourceStream(install.CertificateResource)
                                ?? throw new InvalidOperationException($"'{install.CertificateAssembly}' holds no resource '{install.CertificateResource}'."))
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                // MachineKeySet puts the private key into the machine key store, which is where
                // GrantPrivateKeyRights looks for its file. PersistKeySet keeps the key after this
                // object is gone.
                return new X509Certificate2(buffer.ToArray(), install.CertificatePassword,
                    X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);
            }
        }

        /// <summary>
        /// Only CSP keys are handled. Null rights, no private key or a key of another provider
        /// grant nothing, and no error is raised.
        /// </summary>
        private static void GrantPrivateKeyRights(X509Certificate2 certificate, IEnumerable<CertificateRightsDescriptor> rights)
        {
            if (rights == null || !(certificate.PrivateKey is ICspAsymmetricAlgorithm key))
            {
                return;
            }

            // The container file of a machine CSP key. File rights on it decide which accounts can
            // use the key.
            var keyFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Microsoft", "Crypto", "RSA", "MachineKeys", key.CspKeyContainerInfo.UniqueKeyContainerName);
            var security = File.GetAccessControl(keyFile);
            foreach (var right in rights)
            {
                // A right holding the FullControl flag gives full control of the file; every other
                // right maps to Read only.
                var fileRights = right.CryptoKeyRights.HasFlag(CryptoKeyRights.FullControl) ? FileSystemRights.FullControl : FileSystemRights.Read;
                security.AddAccessRule(new FileSystemAccessRule(right.WindowsAccountDescriptor.ToSecurityIdentifier(), fileRights, AccessControlType.Allow));
            }

            // All rules are added to the existing ACL and written back in one call.
            File.SetAccessControl(keyFile, security);
        }
    }

    /// <summary>
    /// Creates and deletes system ODBC data sources of the SQL Server driver.
    /// </summary>
    public static class OdbcDatasourceOperations
    {
        private const string OdbcIniKey = @"SOFTWARE\ODBC\ODBC.INI";

        public static void CreateDataSource(IOdbcDatasource datasource, CancellationToken cancellationToken)
        {
            if (datasource == null) throw new ArgumentNullException(nameof(datasource));
            cancellationToken.ThrowIfCancellationRequested();
            // The doubled braces give odbcconf literal braces. Values are joined by '|' inside
            // double quotes, so none of them may contain either character. The connection always
            // uses Windows authentication.
            SystemTool.Run("odbcconf.exe",
                $"/a {{CONFIGSYSDSN \"SQL Server\" \"DSN={datasource.Name}|Description={datasource.Description}|SERVER={datasource.ServerUri}|Trusted_Connection=Yes|Database={datasource.Database}\"}}",
                $"create the ODBC data source '{datasource.Name}'");
        }

        /// <summary>
        /// Removes the list entry and the data source key independently; either may be missing
        /// without error. loggingInfos is never empty on return.
        /// </summary>
        public static void DeleteDataSource(IOdbcDatasource datasource, out List<string> loggingInfos, CancellationToken cancellationToken)
        {
            if (datasource == null) throw new ArgumentNullException(nameof(datasource));
            cancellationToken.ThrowIfCancellationRequested();
            loggingInfos = new List<string>();

            // Default view: from a 32-bit process this is the 32-bit ODBC registry, unlike the
            // 64-bit view used elsewhere in this file.
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
            {
                using (var sources = baseKey.OpenSubKey(OdbcIniKey + @"\ODBC Data Sources", true))
                {
                    // sources is null when the list key does not exist.
                    if (sources?.GetValue(datasource.Name) != null)
                    {
                        sources.DeleteValue(datasource.Name);
                        loggingInfos.Add($"ODBC data source '{datasource.Name}' removed from the data source list.");
                    }
                }

                using (var odbcIni = baseKey.OpenSubKey(OdbcIniKey, true))
                {
                    if (odbcIni?.OpenSubKey(datasource.Name) != null)
                    {
                        odbcIni.DeleteSubKeyTree(datasource.Name);
                        loggingInfos.Add($"ODBC data source '{datasource.Name}' deleted.");
                    }
                }
            }

            if (loggingInfos.Count == 0)
            {
                loggingInfos.Add($"ODBC data source '{datasource.Name}' does not exist.");
            }
        }
    }

    /// <summary>
    /// Runs an installer: an .msi through msiexec, any other setup program directly, each with its arguments.
    /// </summary>
    public static class RunMsiOperations
    {
        public static void RunMsi(IRunMsi msi, CancellationToken cancellationToken)
        {
            if (msi == null) throw new ArgumentNullException(nameof(msi));
            if (!File.Exists(msi.MsiPath)) throw new FileNotFoundException($"The installer '{msi.MsiPath}' does not exist.", msi.MsiPath);
            cancellationToken.ThrowIfCancellationRequested();

            // The extension is compared case-insensitively, so ".MSI" also goes through msiexec.
            if (string.Equals(Path.GetExtension(msi.MsiPath), ".msi", StringComparison.OrdinalIgnoreCase))
            {
                // The path is quoted and MsiArguments are appended unchanged. Any nonzero exit
                // code throws, even one that only asks for a restart.
                SystemTool.Run("msiexec.exe", $"/i \"{msi.MsiPath}\" {msi.MsiArguments}", $"install '{msi.MsiPath}'");
            }
            else
            {
                // A setup program runs with its own folder as working directory, so relative paths
                // in its arguments resolve there.
                SystemTool.Run(msi.MsiPath, msi.MsiArguments, $"install '{msi.MsiPath}'", true, Path.GetDirectoryName(msi.MsiPath));
            }
        }
    }

    /// <summary>
    /// Writes the deployment shares into the machine's registry (64-bit view), where the stations' setup reads them.
    /// </summary>
    public static class WriteDeploymentShareRegistryValueOperations
    {
        public static void WriteValues(IWriteDeploymentShareRegistryValues values, CancellationToken cancellationToken)
        {
            if (values == null) throw new ArgumentNullException(nameof(values));
            // A cancel between the two writes leaves the first value written.
            Write(values.DeploymentShareRegistryValue, values.DeploymentShare);
            cancellationToken.ThrowIfCancellationRequested();
            Write(values.DeploymentSecureShareRegistryValue, values.DeploymentSecureShare);
        }

        /// <summary>
        /// valuePath must contain a backslash. For "SOFTWARE\A\B" the key "SOFTWARE\A" is created
        /// if missing and the value "B" is written.
        /// </summary>
        private static void Write(string valuePath, string value)
        {
            var separator = valuePath.LastIndexOf('\\');
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var key = baseKey.CreateSubKey(valuePath.Substring(0, separator)))
            {
                // Always a string value; null is written as an empty string.
                key.SetValue(valuePath.Substring(separator + 1), value ?? string.Empty, RegistryValueKind.String);
            }
        }
    }

    /// <summary>
    /// Gives a local SQL Server instance a fixed TCP port (IPAll, no dynamic ports) and restarts the instance.
    /// </summary>
    public static class LocalSqlServerInstanceTcpPortAdjustmentOperations
    {
        public static void AdjustSqlServerInstanceTcpPort(ILocalSqlServerInstanceTcpPortAdjustment adjustment, CancellationToken cancellationToken)
        {
            if (adjustment == null) throw new ArgumentNullException(nameof(adjustment));
            // An empty name means the default instance.
            var instance = string.IsNullOrEmpty(adjustment.SqlServerInstanceName) ? "MSSQLSERVER" : adjustment.SqlServerInstanceName;

            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                string instanceId;
                // This key maps the instance name to the instance id that names its settings
                // folder below.
                using (var names = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
                {
                    instanceId = names?.GetValue(instance) as string
                                 ?? throw new InvalidOperationException($"The SQL Server instance '{instance}' is not installed on this machine.");
                }

                using (var ipAll = baseKey.OpenSubKey($@"SOFTWARE\Microsoft\Microsoft SQL Server\{instanceId}\MSSQLServer\SuperSocketNetLib\Tcp\IPAll", true)
                                   ?? throw new InvalidOperationException($"The TCP settings of the SQL Server instance '{instance}' were not found."))
                {
                    // An empty TcpDynamicPorts turns dynamic ports off so that only TcpPort
                    // applies.
                    ipAll.SetValue("TcpDynamicPorts", string.Empty);
                    // The port is stored as a string value, as SQL Server reads it.
                    ipAll.SetValue("TcpPort", adjustment.SqlServerTcpPort.ToString());
                }
            }

            // SQL Server reads its TCP port only at start, so the new port takes effect only after
            // the restart.
            cancellationToken.ThrowIfCancellationRequested();
            // A named instance's service is "MSSQL$<name>", e.g. "MSSQL$DB1" for instance DB1.
            var service = instance == "MSSQLSERVER" ? "MSSQLSERVER" : "MSSQL$" + instance;
            // Without the service, the registry is changed but nothing is restarted, and no error
            // is raised.
            if (WindowsServiceRuntimeOperations.DoesWindowsServiceExist(service))
            {
                WindowsServiceRuntimeOperations.RestartWindowsService(service, adjustment.RestartSqlServerInstanceTimeoutInSeconds, cancellationToken);
            }
        }
    }

    /// <summary>
    /// Imports the demo data by running the program with the demo data folder.
    /// </summary>
    public static class ImportDemoDataOperations
    {
        public static void ImportDemoData(IImportDemoData demoData, CancellationToken cancellationToken)
        {
            if (demoData == null) throw new ArgumentNullException(nameof(demoData));
            // Both paths are checked before the program runs so that a missing one is reported by
            // name.
            if (!Directory.Exists(demoData.DemoDataFolder)) throw new DirectoryNotFoundException($"The demo data folder '{demoData.DemoDataFolder}' does not exist.");
            if (!File.Exists(demoData.SidexisExe)) throw new FileNotFoundException($"The program '{demoData.SidexisExe}' does not exist.", demoData.SidexisExe);
            cancellationToken.ThrowIfCancellationRequested();
            // Runs from the program's own folder; a nonzero exit code throws.
            SystemTool.Run(demoData.SidexisExe, $"/importdemodata \"{demoData.DemoDataFolder}\"", "import the demo data", true, Path.GetDirectoryName(demoData.SidexisExe));
        }
    }
}
