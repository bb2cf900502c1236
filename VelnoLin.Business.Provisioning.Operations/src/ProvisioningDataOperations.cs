using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.Services;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.Core.Processes;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Stores the provisioning job record through the server's provisioning service (/ProvisioningService/SaveJob).
    /// </summary>
    public static class PersistJobDataOperations
    {
        public static void SaveProvisioningJob(IPersistJobData jobData, CancellationToken cancellationToken)
        {
            if (jobData == null) throw new ArgumentNullException(nameof(jobData));
            var job = jobData.ProvisioningJobDescriptor ?? throw new ArgumentException("No provisioning job is given.", nameof(jobData));
            cancellationToken.ThrowIfCancellationRequested();

            // The job always takes the package and version of jobData, overwriting its own.
            job.PackageId = jobData.PackageId;
            job.VersionId = jobData.VersionId;
            // A new id is set only when there is none, and it is written into the descriptor.
            // Saving the same descriptor again keeps its identity.
            if (job.Id == Guid.Empty)
            {
                job.Id = Guid.NewGuid();
            }

            // There is no cancellation check after this point; the save is not interrupted.
            var response = ProvisioningServiceProxy.SaveJob(jobData.DataServicesRootUrl, job);
            if (!response.Succeeded)
            {
                throw new InvalidOperationException($"The provisioning job '{job.Id}' could not be stored: {response.Hints.ToLogMessageInternal(", ")}");
            }
        }
    }

    /// <summary>
    /// Runs the configuration migration tool (ConfigMigration.exe) on the server's earlier installation.
    /// </summary>
    public static class XgServerConfigurationMigrationOperations
    {
        public static void DoMigration(IXgServerConfigurationMigration migration, out List<string> warnings, CancellationToken cancellationToken)
        {
            if (migration == null) throw new ArgumentNullException(nameof(migration));
            if (!File.Exists(migration.MigrationTool)) throw new FileNotFoundException($"The migration tool '{migration.MigrationTool}' does not exist.", migration.MigrationTool);
            cancellationToken.ThrowIfCancellationRequested();
            warnings = new List<string>();

            // Each value is put in double quotes so a path with spaces stays one argument.
            var arguments = new StringBuilder()
                .Append($"-newsidexispath=\"{migration.NewSidexisPath}\"")
                .Append($" -oldsidexispath=\"{migration.OldSidexisPath}\"")
                .Append($" -masterstation=\"{migration.MasterStation}\"")
                .Append($" -pdatapath=\"{migration.MasterDataPath}\"")
                .ToString();

            var exitCode = ProcessHandler.StartProcessAndWait(migration.MigrationTool, arguments, null,
                ProcessHandler.Options.Sync | ProcessHandler.Options.WaitForExit, out var error);
            // An error text means the tool could not be run, and that throws. A non-zero exit code
            // only warns. A missing exit code counts as 0.
            if (!string.IsNullOrEmpty(error))
            {
                throw new InvalidOperationException($"Cannot run the XG configuration migration tool. {error}");
            }

            if (exitCode.GetValueOrDefault() != 0)
            {
                warnings.Add($"The XG server configuration migration tool ended with exit code {exitCode}.");
            }
        }
    }

    /// <summary>
    /// Removes a station from the classic stations (table LegacyStation) of the given database.
    /// </summary>
    public static class UnregisterLegacyStationOperations
    {
        public static void UnregisterLegacyStation(IUnregisterLegacyStation station, CancellationToken cancellationToken)
        {
            if (station == null) throw new ArgumentNullException(nameof(station));
            cancellationToken.ThrowIfCancellationRequested();

            using (var connection = new SqlConnection(station.DatabaseDescriptor.BuildConnectionString()))
            using (var command = new SqlCommand("IF OBJECT_ID(N'LegacyStation') IS NOT NULL DELETE FROM LegacyStation WHERE StationName = @name", connection))
            {
                // A null name becomes empty. Upper-casing matches names stored in upper case even
                // under a case-sensitive collation.
                command.Parameters.Add("@name", SqlDbType.NVarChar, 256).Value = (station.StationName ?? string.Empty).ToUpperInvariant();
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Writes the earlier product's configuration files from their templates: a fresh install writes every file, an
    /// update only the ones that are missing.
    /// </summary>
    public static class LegacyConfigurationFileOperations
    {
        public static void ExecuteInternal(ILegacyConfigurationFile files, CancellationToken cancellationToken)
        {
            if (files == null) throw new ArgumentNullException(nameof(files));

            // The three files are written in this order. A missing template throws and leaves the
            // files already written in place.
            foreach (var (target, template) in new[]
                     {
                         (files.FilePathXabIni, files.FilePathXabIniTemplate),
                         (files.FilePathSiFileDBIni, files.FilePathSiFileDBIniTemplate),
                         (files.FilePathSidexisIni, files.FilePathSidexisIniTemplate)
                     })
            {
                cancellationToken.ThrowIfCancellationRequested();
                // An update keeps every existing file; a fresh install overwrites it from the
                // template.
                if (files.IsProvisioningModeUpdate && File.Exists(target))
                {
                    continue;
                }

                if (!File.Exists(template)) throw new FileNotFoundException($"The template '{template}' does not exist.", template);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(template, target, true);
            }
        }
    }

    /// <summary>
    /// Restores the earlier product's folder from its backup copy ("&lt;folder&gt;.bak"), which an update leaves beside it:
    /// the files missing in the folder are copied back.
    /// </summary>
    public static class RestoreLegacyFolderOperations
    {
        public static void RestoreLegacyFolder(IRestoreLegacyFolder folder, out List<string> loggingInfos, CancellationToken cancellationToken)
        {
            if (folder == null) throw new ArgumentNullException(nameof(folder));
            loggingInfos = new List<string>();

            // Trailing separators are removed first, so "C:\\App\\" gives the backup
            // "C:\\App.bak", not "C:\\App\\.bak".
            var destination = folder.DestinationDirectory.TrimEnd('\\', '/');
            var backup = destination + ".bak";
            if (!Directory.Exists(backup))
            {
                loggingInfos.Add($"No backup '{backup}' to restore from.");
                return;
            }

            foreach (var file in Directory.EnumerateFiles(backup, "*", SearchOption.AllDirectories))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var target = Path.Combine(destination, file.Substring(backup.Length).TrimStart('\\', '/'));
                // Existing files are never overwritten; the restore only fills gaps.
                if (File.Exists(target))
                {
                    continue;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
                loggingInfos.Add($"Restored '{target}'.");
            }
        }
    }

    /// <summary>
    /// Creates (or replaces) and deletes the share that SQL Server writes its backups into.
    /// </summary>
    public static class SqlServerBackupShareOperations
    {
        public static void CreateOrReplaceSqlBackupShare(ICreateOrReplaceSqlServerBackupShare share, CancellationToken cancellationToken)
        {
            if (share == null) throw new ArgumentNullException(nameof(share));
            Directory.CreateDirectory(share.ShareLocalPath);
            cancellationToken.ThrowIfCancellationRequested();

            // With no credentials, no rule is added, but the folder's security is still written
            // back before sharing.
            FileAndFolderPermissionOperations.AddInheritedFolderRights(share.ShareLocalPath, share.ShareNtfsCredentialDescriptors ?? Enumerable.Empty<ShareCredentialDescriptor>());
            ShareHandler.CreateOrReplaceShare(share.ShareName, share.ShareLocalPath);
        }

        public static void DeleteSqlBackupShare(IDeleteSqlServerBackupShare share)
        {
            if (share == null) throw new ArgumentNullException(nameof(share));
            ShareHandler.DeleteShare(share.ShareName);
        }
    }

    /// <summary>
    /// Configures the RabbitMQ server: its advanced.config (the TLS listener with the server's certificates), then the
    /// virtual host, the user and its permissions through rabbitmqctl, and restarts the service.
    /// </summary>
    public static class RabbitMQServerConfigurationOperations
    {
        public const string AdvancedConfigHeader = "%% Written by provisioning: the TLS listener of the notification server.";

        private const string ServiceName = "RabbitMQ";

        public static void ConfigureRabbitMqServer(IRabbitMqServerConfiguration configuration, CancellationToken cancellationToken, ILogger logger)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));

            Directory.CreateDirectory(Path.GetDirectoryName(configuration.AdvancedConfigFileFullName));
            // The whole file is overwritten. An empty tcp_listeners leaves only the TLS listener
            // on ServicePort. verify_none with fail_if_no_peer_cert false means clients need no
            // certificate.
            File.WriteAllLines(configuration.AdvancedConfigFileFullName, new[]
            {
                AdvancedConfigHeader,
                "[",
                " {rabbit, [",
                "   {tcp_listeners, []},",
                $"   {{ssl_listeners, [{configuration.ServicePort}]}},",
                "   {ssl_options, [",
                $"     {{cacertfile, \"{ErlangPath(configuration.CaCertificateFileFullName)}\"}},",
                $"     {{certfile, \"{ErlangPath(configuration.ServerCertificateFileFullName)}\"}},",
                $"     {{keyfile, \"{ErlangPath(configuration.ServerKeyFileFullName)}\"}},",
                "     {verify, verify_none},",
                "     {fail_if_no_peer_cert, false}",
                "   ]}",
                " ]}",
                "]."
            });
            logger?.Info($"RabbitMQ configuration '{configuration.AdvancedConfigFileFullName}' written.");

            cancellationToken.ThrowIfCancellationRequested();
            // The restart comes before the rabbitmqctl calls so the new listener settings are
            // loaded and the node is running. Without the service, the calls still run.
            if (WindowsServiceRuntimeOperations.DoesWindowsServiceExist(ServiceName))
            {
                WindowsServiceRuntimeOperations.RestartWindowsService(ServiceName, configuration.ServiceRestartTimeOutInSeconds, cancellationToken);
            }

            // Example: config "C:\\R\\etc\\advanced.config" gives "C:\\R\\sbin\\rabbitmqctl.bat".
            // If that file is missing, rabbitmqctl is looked up on the PATH.
            var ctl = Path.Combine(Directory.GetParent(Path.GetDirectoryName(configuration.AdvancedConfigFileFullName)).FullName, "sbin", "rabbitmqctl.bat");
            if (!File.Exists(ctl))
            {
                ctl = "rabbitmqctl";
            }

            // The failure is ignored, so a virtual host that already exists does not stop the run.
            Ctl(ctl, $"add_vhost {configuration.VirtualHost}", false);
            // The user is deleted and added again so the password is set anew each time. The
            // delete may fail when the user does not exist yet.
            Ctl(ctl, $"delete_user {configuration.User}", false);
            Ctl(ctl, $"add_user {configuration.User} \"{configuration.Password}\"", true);
            // The three ".*" grant configure, write and read on every resource of the virtual
            // host.
            Ctl(ctl, $"set_permissions -p {configuration.VirtualHost} {configuration.User} \".*\" \".*\" \".*\"", true);
            logger?.Info($"RabbitMQ virtual host '{configuration.VirtualHost}' and user '{configuration.User}' configured.");
        }

        /// <summary>
        /// Forward slashes are used because a backslash starts an escape in an Erlang string.
        /// </summary>
        private static string ErlangPath(string path) => (path ?? string.Empty).Replace('\\', '/');

        private static void Ctl(string ctl, string arguments, bool mustSucceed)
        {
            var exitCode = ProcessHandler.StartProcessAndWait(ctl, arguments, null,
                ProcessHandler.Options.Sync | ProcessHandler.Options.WaitForExit | ProcessHandler.Options.NoWindow, out var error);
            if (mustSucceed && (!string.IsNullOrEmpty(error) || exitCode.GetValueOrDefault() != 0))
            {
                // Only the subcommand name goes into the message, so add_user's password is not
                // part of it.
                throw new InvalidOperationException($"rabbitmqctl {arguments.Split(' ')[0]} failed (exit code {exitCode}). {error}");
            }
        }
    }
}
