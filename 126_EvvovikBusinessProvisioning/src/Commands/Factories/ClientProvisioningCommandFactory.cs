/*
 * Builds the command objects for provisioning a client station, each filled from one shared
 * ClientProvisioningModel. Every public factory method opens a read scope on the model through
 * _modelAccess and takes the model from the out parameter. It copies or derives values such as
 * paths under the install location, the public media share or Program Files, and returns the new
 * command from inside a using block, so the scope object is disposed as the method returns. The
 * methods share no state and can be called in any order. GetSqlInstanceFullName is shared only by
 * the two ODBC methods, and the database descriptor fallback factory is used only for job data
 * deletion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Evvovik.Business.Provisioning.Commands.Attributes;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using Evvovik.Business.Provisioning.Model;

using Evvovik.Business.Provisioning.Commands.CommonProvisioning;
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Models.Access;

using JobType = VelnoLin.Services.ProvisioningService.Contracts.JobType;
using Evvovik.Business.Provisioning.Configuration.Provider;
using FolderHandler = VelnoLin.Infrastructure.Core.IO.FolderHandler;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    /// <summary>
    /// Holds nothing beyond the two injected dependencies, so each factory method reads the model's
    /// current values at call time and returns a new command instance.
    /// </summary>
    public class ClientProvisioningCommandFactory : IContextualCommandFactory 
    {
        #region fields ---------------------------------------------------------

        /// <summary>
        /// Source of the client model; AccessForRead hands out the model through its out parameter
        /// and returns a disposable scope that every method wraps in a using block.
        /// </summary>
        private readonly IModelAccessProvider<ClientProvisioningModel> _modelAccess;
        /// <summary>
        /// Used only by CreateDeleteClientJobDataCommand, where it builds database descriptors from
        /// the install location.
        /// </summary>
        private readonly IDatabaseDescriptorFallbackFactory _databaseDescriptorFallbackFactory;

        #endregion

        #region contructors ----------------------------------------------------
        
        public ClientProvisioningCommandFactory(
            IModelAccessProvider<ClientProvisioningModel> modelAccess,
            IDatabaseDescriptorFallbackFactory databaseDescriptorFallbackFactory )
        {
            // Both dependencies are checked for null here and nowhere else, so the factory methods
            // can use them without further checks.
            _modelAccess = modelAccess ?? throw new ArgumentNullException( "modelAccess" );

            _databaseDescriptorFallbackFactory = databaseDescriptorFallbackFactory ??
                throw new ArgumentNullException( "databaseDescriptorFallbackFactory" );
        }

        #endregion

        [CommandFactoryMethod]
        public XgClientVirtualizationCommand CreateXgClientVirtualizationCommand()
        {
            ClientProvisioningModel clientProvModel;

            // All reads from the model happen inside this scope; the command is fully built before
            // the scope is disposed.
            using ( _modelAccess.AccessForRead( out clientProvModel ) )
            {
                // Example: a fast path of \\srv\PData gives
                // \\srv\PData\Setup\Sidexis4\Tools\SidexisProxy, and the exe and ini source paths
                // are then combined under that folder.
                string sidexisProxyFolder = Path.Combine( clientProvModel.PublicMediaShareFastPath, "Setup", "Sidexis4", "Tools", "SidexisProxy" );

                // The destination list holds exactly one entry, the XG install location.
                var result = new XgClientVirtualizationCommand
                {
                    DestinationFolders = new List<string>
                    {
                        clientProvModel.XgInstallLocation
                    },
                    SidexisProxyFolder = sidexisProxyFolder,
                    SidexisProxyExeSource = Path.Combine( sidexisProxyFolder, "SidexisProxy.exe" ),
                    SidexisProxyIniSource = Path.Combine( sidexisProxyFolder, "SidexisProxy.ini" )
                };

                return result;
            }
        }

        [CommandFactoryMethod]
        public AdjustClientConfigurationFilesCommand CreateAdjustClientConfigurationFilesCommand()
        {
            ClientProvisioningModel clientProvModel;

            using( _modelAccess.AccessForRead(out clientProvModel) )
            {
                // Values are copied one to one with no derivation; several are renamed, e.g.
                // ServiceUriHostName becomes SidexisServerName and NetBiosHostName becomes
                // ClientMachineName.
                var result = new AdjustClientConfigurationFilesCommand
                {
                    InstallLocation = clientProvModel.InstallLocation,
                    SidexisServerName = clientProvModel.ServiceUriHostName,
                    CurrentS4Version = clientProvModel.CurrentS4Version,
                    WizardStartTimeStamp = clientProvModel.WizardStartTimeStamp,
                    ClientMachineName = clientProvModel.NetBiosHostName,
                    MediaShare = clientProvModel.PublicMediaShare,
                    SecureMediaShare = clientProvModel.SecureMediaShare,
                    SslPort = clientProvModel.ServiceUriSslPort,
                    AppServiceSslPort = clientProvModel.AppServiceUriSslPort,
                    NonSslPort = clientProvModel.ServiceUriPort,
                    SecuredDataServicesPort = clientProvModel.SecuredDataServicesPort,
                    RabbitMqServerName = clientProvModel.RabbitMqServerName,
                    RabbitMqServicePort = clientProvModel.RabbitMqServicePort,
                    HighSecuredAppServicesPort = clientProvModel.HighSecuredAppServicesPort
                };

                return result;
            }
        }

        [CommandFactoryMethod]
        public ClientComRegistrationCommand CreateClientComRegistrationCommand()
        {
            ClientProvisioningModel clientProvModel;

            using (_modelAccess.AccessForRead(out clientProvModel))
            {
                // Runs InstallLocation\XG\register3G.bat with the XG folder as working directory;
                // Arguments is the fixed literal regasm64.exe, whereas the unregistration command
                // passes the install location.
                var result = new ClientComRegistrationCommand
                {
                    Arguments = "regasm64.exe",
                    BatchFile = System.IO.Path.Combine(clientProvModel.InstallLocation, "XG", "register3G.bat"),
                    WorkingDirectory = System.IO.Path.Combine(clientProvModel.InstallLocation, "XG")
                };

                return result;
            }
        }

        [CommandFactoryMethod]
        public ClientComUnregistrationCommand CreateClientComUnregistrationCommand()
        {
            ClientProvisioningModel clientProvModel;

            using ( _modelAccess.AccessForRead( out clientProvModel ) )
            {
                // The empty-string fallback for a null InstallLocation applies only to Arguments;
                // BatchFile and WorkingDirectory combine InstallLocation directly.
                var result = new ClientComUnregistrationCommand
                {
                    Arguments = clientProvModel.InstallLocation ?? "",
                    BatchFile = System.IO.Path.Combine( clientProvModel.InstallLocation, "XG", "unregister3G.bat" ),
                    WorkingDirectory = System.IO.Path.Combine( clientProvModel.InstallLocation, "XG" )
                };

                return result;
            }
        }

        [CommandFactoryMethod]
        public ClientFolderPermissionCommand CreateClientFolderPermissionCommand()
        {
            ClientProvisioningModel clientProvModel;

            using ( _modelAccess.AccessForRead( out clientProvModel ) )
            {
                // The directory descriptors do not depend on the model, while the inheritance and
                // file descriptors are computed for InstallLocation; ToArray builds all three
                // while the read scope is still open.
                var result = new ClientFolderPermissionCommand
                {
                    FolderCredentialDescriptors = DirectoryCredentialDescriptorProvider
                        .GetDirectoryDescriptors()
                        .ToArray(),
                    FolderCredentialInheritanceDescriptors = DirectoryCredentialDescriptorProvider
                        .GetDirectoryInheritanceDescriptors( clientProvModel.InstallLocation )
                        .ToArray(),
                    FileCredentialDescriptors = FileCredentialDescriptorProvider
                        .GetFileDescriptors( clientProvModel.InstallLocation )
                        .ToArray()
                };

                return result;
            }
        }

        [CommandFactoryMethod]
        public DeleteClientJobDataCommand CreateDeleteClientJobDataCommand()
        {
            ClientProvisioningModel clientProvModel;

            using (_modelAccess.AccessForRead(out clientProvModel))
            {
                // Talks to the service on the non-SSL ServiceUriPort; package and version ids come
                // from the model's VersionDescriptor, and the database descriptors come from the
                // fallback factory for InstallLocation.
                var result = new DeleteClientJobDataCommand
                {
                    ServerName = clientProvModel.ServiceUriHostName,
                    ServicePort = clientProvModel.ServiceUriPort,
                    DatabaseDescriptors = _databaseDescriptorFallbackFactory.Build(clientProvModel.InstallLocation),
                    PackageId = clientProvModel.VersionDescriptor.PackageId,
                    VersionId = clientProvModel.VersionDescriptor.VersionId,
                    ProvisioningJobId = clientProvModel.ClientJobId,
                };

                return result;
            }
        }

        [CommandFactoryMethod]
        public DeleteOdbcDataSourceCommand CreateDeleteOdbcDataSourceCommand()
        {
            ClientProvisioningModel clientProvModel;

            using (_modelAccess.AccessForRead(out clientProvModel))
            {
                // Same server string as CreateOdbcDataSourceCommand, and Name and Database are
                // both LegacyDatabaseName, so this command addresses the same data source that
                // method describes.
                var serverUri = GetSqlInstanceFullName(clientProvModel);
                var description = "Sidexis SQL connection";

                var result = new DeleteOdbcDataSourceCommand
                {
                    Name = clientProvModel.LegacyDatabaseName,
                    Database = clientProvModel.LegacyDatabaseName,
                    Description = description,
                    ServerUri = serverUri
                };

                return result;
            }
        }

        [CommandFactoryMethod]
        public DeployViewerSetupCommand CreateDeployViewerSetupCommand()
        {
            ClientProvisioningModel clientProvModel;

            using (_modelAccess.AccessForRead(out clientProvModel))
            {
                // Source is Setup\Sidexis4 on the public media share fast path.
                string currentS4VersionViewerSetupLocation = System.IO.Path.Combine(
                            clientProvModel.PublicMediaShareFastPath,
                            "Setup",
                            "Sidexis4");
                // Target sits under the 32-bit Program Files folder, e.g. C:\Program Files
                // (x86)\<WrapAndGoPath>\S4Viewer on 64-bit Windows; if WrapAndGoPath were rooted,
                // Path.Combine would drop the Program Files prefix.
                string targetDirectory = System.IO.Path.Combine(
                    Environment.GetFolderPath( Environment.SpecialFolder.ProgramFilesX86 ),
                    clientProvModel.WrapAndGoPath,
                    "S4Viewer");

                // Two tutorial executables under the WrapAndGo Media folders are passed as files
                // to remove during the viewer deployment.
                var obsoleteFiles = new List<string>();
                obsoleteFiles.Add( System.IO.Path.Combine( new[] { Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), clientProvModel.WrapAndGoPath, "Media", "1031", "SIDEXIS XG Tutorial D.exe" } ) );
                obsoleteFiles.Add( System.IO.Path.Combine( new[] { Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), clientProvModel.WrapAndGoPath, "Media", "1033", "SIDEXIS XG Tutorial GB.exe" } ) );

                var result = new DeployViewerSetupCommand
                {
                    DestinationDirectory = targetDirectory, 
                    ObsoleteFiles = obsoleteFiles,
                    SourceDirectory = currentS4VersionViewerSetupLocation
                };

                return result;
            }
        }

        [CommandFactoryMethod]
        public LegacyConfigurationFileCommand CreateLegacyConfigurationFileCommand()
        {
            ClientProvisioningModel clientProvModel;

            using ( _modelAccess.AccessForRead( out clientProvModel ) )
            {
                // Resolves under the machine-wide application data folder, for example
                // C:\ProgramData\Evvovik\Sidexis4\XGRaw.
                var rawPath = Path.Combine(
                    Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ),
                    "Evvovik",
                    "Sidexis4",
                    "XGRaw"
                );
                
                // Both base folders go through NormalizeFolderName before any file path is
                // combined from them, and InstallLocation on the command is the normalized value.
                var pDataPath = FolderHandler.NormalizeFolderName( clientProvModel.PublicMediaShareFastPath );
                var installLocation = FolderHandler.NormalizeFolderName( clientProvModel.InstallLocation );

                // Target files live under installLocation\XG, templates under
                // pData\Provisioning\ConfigFiles, and xab.ini sits directly in pData rather than
                // under the install location.
                var result = new LegacyConfigurationFileCommand
                {
                    InstallLocation = installLocation,
                    FilePathNgMgmXml = Path.Combine( installLocation, "XG", "Media", "1031", "ngmgm.xml" ),
                    FilePathSiFileDBIni = Path.Combine( installLocation, "XG", "sifiledb.ini" ),
                    PdataPath = pDataPath,
                    FilePathSiFileDBIniTemplate =
                        Path.Combine( pDataPath, "Provisioning", "ConfigFiles", "sifiledb.ini.template" ),
                    FilePathSidexisIni = Path.Combine( installLocation, "XG", "sidexis.ini" ),
                    FilePathSidexisIniTemplate =
                        Path.Combine( pDataPath, "Provisioning", "ConfigFiles", "sidexis.ini.template" ),
                    FilePathXabIni = Path.Combine( pDataPath, "xab.ini" ),
                    FilePathXabIniTemplate =
                        Path.Combine( pDataPath, "Provisioning", "ConfigFiles", "xab.ini.template" ),
                    IsProvisioningModeUpdate = clientProvModel.ProvisioningMode == ProvisioningMode.Update,
                    XgRawPath = FolderHandler.NormalizeFolderName( rawPath )
                };

                return result;
            }
        }

        [CommandFactoryMethod]
        public OdbcDataSourceCommand CreateOdbcDataSourceCommand()
        {
            ClientProvisioningModel clientProvModel;

            using (_modelAccess.AccessForRead(out clientProvModel))
            {
                // Built by GetSqlInstanceFullName, so a positive port adds a ",port" suffix to the
                // server URI.
                var serverUri = GetSqlInstanceFullName(clientProvModel);
                var description = "Sidexis SQL connection";

                var result = new OdbcDataSourceCommand
                {
                    Name = clientProvModel.LegacyDatabaseName,
                    Database = clientProvModel.LegacyDatabaseName,
                    Description = description,
                    ServerUri = serverUri
                };
                
                return result;
            }
        }

        [CommandFactoryMethod]
        public PersistClientJobDataCommand CreatePersistClientJobDataCommand()
        {
            ClientProvisioningModel clientProvModel;

            using (_modelAccess.AccessForRead(out clientProvModel))
            {
                // The descriptor is built entirely from the model plus fixed values:
                // TargetType.Station, JobType.Xg3, and StartedAt, which takes the local time at
                // command creation, not at execution.
                var provisioningJobDescriptor = new VelnoLin.Services.ProvisioningService.Contracts.ProvisioningJobDescriptor
                {
                    Id = clientProvModel.ClientJobId,
                    PackageId = clientProvModel.VersionDescriptor.PackageId,
                    Package = clientProvModel.VersionDescriptor.Package,
                    VersionId = clientProvModel.VersionDescriptor.VersionId,
                    Version = clientProvModel.VersionDescriptor.Version,
                    Tenant = clientProvModel.VersionDescriptor.Tenant,
                    Target = clientProvModel.NetBiosHostName,
                    TargetType = VelnoLin.Services.ProvisioningService.Contracts.TargetType.Station,
                    JobType = JobType.Xg3,
                    StartedAt = DateTime.Now,
                    ServiceUriHostName = clientProvModel.ServiceUriHostName,
                    ServiceUriPort = clientProvModel.ServiceUriPort,
                    ServiceUriSslPort = clientProvModel.ServiceUriSslPort,
                    AppServiceUriSslPort = clientProvModel.AppServiceUriSslPort,
                    SecuredDataServicesPort = clientProvModel.SecuredDataServicesPort,
                    HighSecuredAppServicesPort = clientProvModel.HighSecuredAppServicesPort,
                    RabbitMqServicePort = clientProvModel.RabbitMqServicePort,
                    RabbitMqServerName = clientProvModel.RabbitMqServerName,
                    DbServer = clientProvModel.SqlServer,
                    DbSqlServerInstance = clientProvModel.SqlServerInstanceName,
                    DbPort = Convert.ToInt32(clientProvModel.SqlServerInstancePort),
                    DbSqlServerStandardUser = clientProvModel.SqlServerInstanceS4DBUserLogin,
                    DbSqlServerStandardPassword = clientProvModel.SqlServerInstanceS4DBUserPassword,
                    PdataPath = clientProvModel.PublicMediaShare.UncPath.ToString(),
                    SecurePDataPath = clientProvModel.SecureMediaShare.UncPath.ToString(),
                };

                // Package and version ids are repeated at command level alongside the descriptor
                // that already contains them.
                var result = new PersistClientJobDataCommand
                {
                    DataServicesRootUrl = clientProvModel.DataServicesRootUrl,
                    PackageId = clientProvModel.VersionDescriptor.PackageId,
                    ProvisioningJobDescriptor = provisioningJobDescriptor,
                    VersionId = clientProvModel.VersionDescriptor.VersionId
                };

                return result;
            }
        }

        [CommandFactoryMethod]
        public RegisterLegacyClientStationCommand CreateRegisterLegacyClientStationCommand()
        {
            ClientProvisioningModel clientProvModel;

            using (_modelAccess.AccessForRead(out clientProvModel))
            {
                // MasterDataPath is explicitly null; DataPath is the UNC path of the public media
                // share.
                var result = new RegisterLegacyClientStationCommand
                {
                    DataServicesRootUrl = clientProvModel.DataServicesRootUrl,
                    DataPath = clientProvModel.PublicMediaShare.UncPath.ToString(),
                    MasterDataPath = null,
                    StationName = clientProvModel.NetBiosHostName
                };

                return result;
            }
        }

        [CommandFactoryMethod]
        public RestoreLegacyFolderCommand CreateRestoreLegacyFolderCommand()
        {
            ClientProvisioningModel clientProvModel;

            using (_modelAccess.AccessForRead(out clientProvModel))
            {
                // Only the destination is set: the client install location.
                var result = new RestoreLegacyFolderCommand
                {
                    DestinationDirectory = clientProvModel.InstallLocation
                };

                return result;
            }
        }

        [CommandFactoryMethod]
        public RunDicomRmSetupCommand CreateRunDicomRmSetupCommand()
        {
            ClientProvisioningModel clientProvModel;

            using (_modelAccess.AccessForRead(out clientProvModel))
            {
                // The DICOM_RM setup path is taken from PublicMediaShare.FastPath and run with the
                // /S argument.
                var result = new RunDicomRmSetupCommand
                {
                    MsiPath = System.IO.Path.Combine(clientProvModel.PublicMediaShare.FastPath, "Setup", "Sidexis4", "Tools", "DICOM_RM", "Setup.EXE"),
                    MsiArguments = "/S"
                };

                return result;
            }
        }

        [CommandFactoryMethod]
        public RunWrapAndGoSetupCommand CreateRunWrapAndGoSetupCommand()
        {
            ClientProvisioningModel clientProvModel;

            using (_modelAccess.AccessForRead(out clientProvModel))
            {
                // Same pattern as the DICOM setup, but the path comes from
                // PublicMediaShareFastPath, under Tools\WrapAndGo.
                var result = new RunWrapAndGoSetupCommand
                {
                    MsiPath = System.IO.Path.Combine(clientProvModel.PublicMediaShareFastPath, "Setup", "Sidexis4", "Tools", "WrapAndGo", "Setup.EXE"),
                    MsiArguments = "/S",
                };

                return result;
            }
        }

        [CommandFactoryMethod]
        public SidexisXgComClientUnregistrationCommand CreateSidexisXgComUnregistrationCommand()
        {
            ClientProvisioningModel clientProvModel;

            using ( _modelAccess.AccessForRead( out clientProvModel ) )
            {
                // Runs unregisterXG.bat from the new InstallLocation\XG folder but passes the XG
                // install location as its argument.
                var result = new SidexisXgComClientUnregistrationCommand
                {
                    Arguments = clientProvModel.XgInstallLocation,
                    BatchFile = System.IO.Path.Combine( clientProvModel.InstallLocation, "XG", "unregisterXG.bat" ),
                    WorkingDirectory = System.IO.Path.Combine( clientProvModel.InstallLocation, "XG" )
                };

                return result;
            }
        }

        [CommandFactoryMethod]
        public UnregisterLegacyClientStationCommand CreateUnregisterLegacyClientStationCommand()
        {
            ClientProvisioningModel clientProvModel;

            using (_modelAccess.AccessForRead(out clientProvModel))
            {
                // The station is identified only by its NetBIOS name and is always marked as a
                // non-master station.
                var result = new UnregisterLegacyClientStationCommand
                {
                    DataServicesRootUrl = clientProvModel.DataServicesRootUrl,
                    IsMasterStation = false,
                    StationName = clientProvModel.NetBiosHostName
                };

                return result;
            }
        }

        [CommandFactoryMethod]
        public XgClientConfigurationMigrationCommand CreateXgClientConfigurationMigrationCommand()
        {
            ClientProvisioningModel clientProvModel;

            using ( _modelAccess.AccessForRead( out clientProvModel ) )
            {
                // The migration tool sits in the install root; trailing backslashes are trimmed
                // from all three paths, e.g. C:\Old\XG\ becomes C:\Old\XG.
                var result = new XgClientConfigurationMigrationCommand
                {
                    DataServicesRootUrl = clientProvModel.DataServicesRootUrl,
                    MigrationTool = Path.Combine( clientProvModel.InstallLocation, "ConfigMigration.exe" ),
                    NewSidexisPath = Path.Combine( clientProvModel.InstallLocation, "XG" ).TrimEnd( '\\' ),
                    OldSidexisPath = clientProvModel.XgInstallLocation.TrimEnd( '\\' ),
                    PdataPath = clientProvModel.PublicMediaShareFastPath.TrimEnd( '\\' )
                };

                return result;
            }
        }

        /// <summary>
        /// Builds server\instance, appending ",port" only for a positive port. Example: SqlServer
        /// DB01, instance SIDEXIS, port 1433 gives DB01\SIDEXIS,1433; port 0 gives DB01\SIDEXIS.
        /// </summary>
        private static string GetSqlInstanceFullName(ClientProvisioningModel clientModel)
        {
            if (clientModel.SqlServerInstancePort > 0)
                return string.Format("{0}\\{1},{2}", clientModel.SqlServer, clientModel.SqlServerInstanceName, clientModel.SqlServerInstancePort);

            return clientModel.SqlServer + "\\" + clientModel.SqlServerInstanceName;
        }
    }
}
