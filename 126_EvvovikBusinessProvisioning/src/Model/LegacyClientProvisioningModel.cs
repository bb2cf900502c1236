/*
 * Holds the state that a client provisioning run builds up and turns it into request objects for
 * later steps. Construction seeds default ports, an install location two folders above the
 * application base directory and the wizard start time. Configure then fills VersionInfo from
 * settings. UpdateFrom reads the prerequisites result, rejects PostgreSql databases and
 * unsupported previous S4 versions, and picks FirstInstallation, Update, XgMigration or Repair;
 * the matching Prepare method copies server, port, path and SQL data into the properties. The
 * Get... methods read those properties to build requests and state data, so most of them only
 * carry server values after a Prepare method has run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using VelnoLin.Business.Provisioning;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.TransitionSteps;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using Evvovik.Installation.Common.Extensions;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;
using Evvovik.Business.Provisioning.Configuration.Settings;
using Evvovik.Business.Provisioning.StateData;
using Evvovik.Data.Migration;
using Evvovik.Provisioning.Common.Resources;

namespace Evvovik.Business.Provisioning.Model
{
    /// <summary>
    /// Represents a Legacy SIDEXIS client provisioning model
    /// </summary>
    public class LegacyClientProvisioningModel : IConfigurable<ClientProvisioningModelSettings>
    {
        /// <summary>
        /// Relative folder below the 32-bit program files folder. GetDeployViewerSetupRequest uses
        /// it for the viewer target root and for both tutorial executables, so changing it moves
        /// all three paths together.
        /// </summary>
        private const string WrapAndGoPath = @"Evvovik\WrapAndGo\Viewer";
        /// <summary>
        /// Initializes a new instance of the <see cref="LegacyClientProvisioningModel"/> class.
        /// </summary>
        public LegacyClientProvisioningModel()
        {
            // Default ports that apply until a Prepare method replaces them with server values.
            // They equal the fallbacks the Prepare methods use when the server reports no port or
            // 0. ServiceUriPort is not seeded here and stays 0 until then, while its Prepare
            // fallback is 42927.
            ServiceUriSslPort = 42928;
            AppServiceUriSslPort = 42929;
            SecuredDataServicesPort = 42930;
            HighSecuredAppServicesPort = 42931;
            // Empty rather than null, so a prerequisites request built before any Prepare method
            // passes an empty server name.
            RabbitMqServerName = string.Empty;
            RabbitMqServicePort = 42932;
            // Captured once at construction and get-only, so every
            // GetRetrieveClientPrerequisitesRequest call sends the same start time.
            WizardStartTimeStamp = DateTime.Now;
            ClientJobId = Guid.Empty;

            // Goes two folders up from the application base directory. Example: a base directory
            // of C:\A\B\C\ gives C:\A\B\C\\..\.., which Path.GetFullPath resolves to C:\A before
            // FolderHandler.NormalizeFolderName is applied. Every path built from InstallLocation
            // depends on this result, including the configuration files, the XG batch files and
            // the executable path.
            InstallLocation = FolderHandler.NormalizeFolderName(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "\\..\\.."));
            LegacyDatabaseName = "PDATA_SQLEXPRESS";
            VersionInfo = new VersionInfo();
        }

        /// <summary>
        /// Chains to the default constructor, so ports, timestamp and VersionInfo are still set up
        /// and the default location is still computed. The given path then replaces it without
        /// passing through FolderHandler.NormalizeFolderName.
        /// </summary>
        public LegacyClientProvisioningModel(string installLocation) : this()
        {
            InstallLocation = installLocation;
        }

        #region Properties

        /// <summary>
        /// Gets the name of the application server.
        /// </summary>
        /// <value>The name of the application server.</value>
        public string ApplicationServer { get; protected set; }

        /// <summary>
        /// Gets the service URI SSL port
        /// </summary>
        public int AppServiceUriSslPort { get; private set; }

        /// <summary>
        /// Gets the client provisioning job id.
        /// </summary>
        public Guid ClientJobId { get; protected set; }

        /// <summary>
        /// Gets the data services root URL.
        /// </summary>
        /// <value>The data services root URL.</value>
        public string DataServicesRootUrl { get; protected set; }

        /// <summary>
        /// The constructor seeds a default. Each Prepare method replaces it with the server value,
        /// or with the same default when the server reports 0. The value is written into
        /// ServiceConsumer.config and into the persisted job record.
        /// </summary>
        public int HighSecuredAppServicesPort { get; protected set; }

        /// <summary>
        /// Gets the installed s4.
        /// </summary>
        /// <value>The installed s4.</value>
        public MsiProduct InstalledS4 { get; protected set; }

        /// <summary>
        /// Gets the installed x g.
        /// </summary>
        /// <value>The installed x g.</value>
        public MsiProduct InstalledXg { get; private set; }

        /// <summary>
        /// Gets or sets the install location.
        /// </summary>
        /// <value>The install location.</value>
        public string InstallLocation { get; set; }

        /// <summary>
        /// Get-only and fixed in the constructor. It names the database for
        /// LegacyDatabaseDescriptor and is passed twice to the ODBC data source request.
        /// </summary>
        public string LegacyDatabaseName { get; }

        /// <summary>
        /// Gets the P data path.
        /// </summary>
        /// <value>The P data path.</value>
        public string PdataPath { get; protected set; }
        
        /// <summary>
        /// Copied from the server job descriptor by each Prepare method and handed on to the
        /// persisted job record and the welcome state data.
        /// </summary>
        public string SecurePDataPath { get; protected set; }

        /// <summary>
        /// Gets the previously installed s4.
        /// </summary>
        /// <value>The previously installed s4.</value>
        public VersionDescriptor PreviouslyInstalledS4 { get; private set; }

        /// <summary>
        /// Gets the provisioning mode.
        /// </summary>
        /// <value>The provisioning mode.</value>
        public ProvisioningMode ProvisioningMode { get; protected set; }

        /// <summary>
        /// The name is written into the three RabbitMQ configuration files. The name and the port
        /// both go into the prerequisites request and the persisted job record. A server port of 0
        /// falls back to the constructor default, but the name is copied without any fallback.
        /// </summary>
        public string RabbitMqServerName { get; protected set; }
        public int RabbitMqServicePort { get; protected set; }
        /// <summary>
        /// Written as the SecuredDataServicesPort attribute of ServiceConsumer.config. A server
        /// value of 0 falls back to the constructor default.
        /// </summary>
        public int SecuredDataServicesPort { get; private set; }

        /// <summary>
        /// Gets the name of the service URI host.
        /// </summary>
        /// <value>The name of the service URI host.</value>
        public string ServiceUriHostName { get; private set; }

        /// <summary>
        /// Gets the service URI port.
        /// </summary>
        /// <value>The service URI port.</value>
        public int ServiceUriPort { get; private set; }

        /// <summary>
        /// Gets the service URI SSL port
        /// </summary>
        public int ServiceUriSslPort { get; private set; }

        /// <summary>
        /// Gets the name of the SQL server.
        /// </summary>
        /// <value>The name of the SQL server.</value>
        public string SqlServer { get; protected set; }

        /// <summary>
        /// Gets the name of the SQL server instance.
        /// </summary>
        /// <value>The name of the SQL server instance.</value>
        public string SqlServerInstanceName { get; protected set; }

        /// <summary>
        /// Gets the port
        /// </summary>
        public string SqlServerInstancePort { get; protected set; }

        /// <summary>
        /// Gets the SQL server instance login.
        /// </summary>
        /// <value>The SQL server instance login.</value>
        public string SqlServerInstanceStandardLogin { get; protected set; }

        /// <summary>
        /// Gets the SQL server instance password.
        /// </summary>
        /// <value>The SQL server instance password.</value>
        public string SqlServerInstanceStandardPassword { get; protected set; }

        /// <summary>
        /// Gets the target version info.
        /// </summary>
        /// <value>The target version info.</value>
        public VersionInfo VersionInfo { get; }

        /// <summary>
        /// Gets the wizard start time stamp.
        /// </summary>
        public DateTime WizardStartTimeStamp { get; }

        /// <summary>
        /// Builds a new descriptor on every access from the current SQL fields, using the standard
        /// login and password instead of integrated security. It only reflects server data after a
        /// Prepare method has set SqlServer, the instance and the credentials.
        /// </summary>
        protected DatabaseDescriptor LegacyDatabaseDescriptor => 
            new SqlServerDatabaseDescriptorBuilder()
                .WithDataSource(SqlServerInstanceFullName)
                .WithDatabaseName(LegacyDatabaseName)
                .WithUseIntegratedSecurity(false)
                .WithUserName(SqlServerInstanceStandardLogin)
                .WithPassword(SqlServerInstanceStandardPassword)
                .Build();
        /// <summary>
        /// Combines server, instance and an optional port into one data source string. Example:
        /// SqlServer "SRV", instance "INST" and port "1433" give "SRV\INST,1433"; a null, empty or
        /// whitespace port gives "SRV\INST". Both LegacyDatabaseDescriptor and the ODBC request use
        /// this string.
        /// </summary>
        private string SqlServerInstanceFullName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SqlServerInstancePort))
                {
                    return SqlServer + @"\" + SqlServerInstanceName;
                }
                return SqlServer + @"\" + SqlServerInstanceName + "," + SqlServerInstancePort;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Assert that all relevant data have been set.
        /// </summary>
        /// <exception cref="AssertionException"></exception>
        public void Assert()
        {
            // Checks VersionInfo itself before delegating, so a missing instance surfaces as an
            // assertion naming it rather than as a null dereference inside VersionInfo.Assert.
            Assertion.NotNull(VersionInfo, () => VersionInfo);
            VersionInfo.Assert();
        }

        /// <summary>
        /// Configures the specified client provisioning model settings.
        /// </summary>
        /// <param name="settings">The client provisioning model settings.</param>
        public void Configure(ClientProvisioningModelSettings settings)
        {
            // Only the version settings come from the settings object. Ports, paths and SQL data
            // are left alone and are filled by UpdateFrom instead.
            Assertion.NotNull(settings, () => settings);
            VersionInfo.Configure(settings.VersionInfoSettings);
        }

        /// <summary>
        /// Configures the client provisioning model.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        public LegacyClientProvisioningModel ConfigureClientProvisioningModel(ClientProvisioningModelSettings settings)
        {
            // Same as Configure but returns this, so construction and configuration can be chained
            // in one expression.
            Configure(settings);
            return this;
        }

        /// <summary>
        /// Updates this instance from RetrieveClientPrerequisites request result.
        /// </summary>
        /// <param name="response">The result that should be used for update.</param>
        public void UpdateFrom(IResponse<TransitionResponseData> response)
        {
            // Exceptions raised below are turned into a failed response with
            // ResourceId.ModelUpdateFailed instead of propagating. This covers failed assertions
            // and missing server data inside a Prepare method.
            try
            {
                Assertion.NotNull(response, () => response);

                RetrieveClientPrerequisitesResponseData responseData = response.GetTransitionResponseData<RetrieveClientPrerequisitesResponseData>();

                // This check runs before responseData.Assert. A PostgreSql environment is
                // therefore reported as OperationNotSupported even if other prerequisite data
                // would fail validation, and the model is left unchanged.
                if (responseData.EnvironmentDescriptor?.DatabaseDescriptor != null &&
                    responseData.EnvironmentDescriptor.DatabaseDescriptor.DatabaseSystem == DatabaseSystemName.PostgreSql)
                {
                    response.Succeeded = false;
                    response.ErrorDescriptor = new ErrorDescriptor(ModuleName.Provisioning, ResourceId.OperationNotSupported);
                    response.AppendError("The database system is not supported. {0}", responseData.EnvironmentDescriptor.DatabaseDescriptor);
                    return;
                }

                // Validation happens only after the database system check, so any failure here
                // lands in the catch block as ModelUpdateFailed.
                responseData.Assert();

                // PreviouslyInstalledS4 is null both when nothing was installed and when the check
                // failed. Only a non-empty errorMessage tells these cases apart, so the error test
                // must come before shouldUpdate is derived.
                PreviouslyInstalledS4 = CheckWhetherPreviousVersionIsSupported(responseData, out string errorMessage, out string logMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    response.Succeeded = false;
                    response.ErrorDescriptor = new ErrorDescriptor(ModuleName.Provisioning, ResourceId.RequestFailed);
                    response.AppendError(string.Format("Checking whether previous version is supported failed. {0}", errorMessage));
                    return;
                }

                // True only when a previous S4 version was reported and found in the supported
                // list. It also forces MustMigrate to return false.
                bool shouldUpdate = PreviouslyInstalledS4 != null;
                response.AppendInfo(logMessage);
                response.AppendInfo("Should update: '{0}'.", shouldUpdate);

                // Branch summary, first with shouldUpdate. A record with the target version and
                // Succeeded status gives Repair, any other record gives Update, and no record
                // gives FirstInstallation. Without shouldUpdate: if mustMigrate, the result is
                // XgMigration, or an error when MigrationStatus is NotRequired. Otherwise a record
                // with another version is an error, a Succeeded record gives Repair, and a missing
                // or unsuccessful record gives FirstInstallation.
                bool mustMigrate = MustMigrate(responseData, shouldUpdate, out logMessage);
                response.AppendInfo(logMessage);
                response.AppendInfo("Must migrate: '{0}'.", mustMigrate);

                if (shouldUpdate)
                {
                    if (responseData.ClientProvisioningJobDescriptor != null)
                    {
                        // Both conditions must hold. A record for the target version whose status
                        // is anything other than Succeeded falls to PrepareForUpdate, as does a
                        // Succeeded record for another version.
                        if (responseData.ClientProvisioningJobDescriptor.VersionId == VersionInfo.TargetVersionDescriptor.VersionId &&
                            responseData.ClientProvisioningJobDescriptor.JobStatus == JobStatus.Succeeded)
                        {
                            // Repair

                            response.AppendInfo(
                                $"Repair detection: A client provisioning record has been found. Provisioning status is '{responseData.ClientProvisioningJobDescriptor.JobStatus}'. Version id '{responseData.ClientProvisioningJobDescriptor.VersionId}' matches the target version. Repair will be done.");
                            PrepareForRepair(response, responseData);
                        }
                        else
                        {
                            // Can not repair, therefore update

                            response.AppendInfo(
                                $"Repair detection: A client provisioning record has been found. Provisioning status is '{responseData.ClientProvisioningJobDescriptor.JobStatus}'. Version id: '{responseData.ClientProvisioningJobDescriptor.VersionId}'. Repair cannot be done.");
                            // PrepareForUpdate reads ClientProvisioningJobDescriptor.Id without a
                            // null check; this branch is only reached when the record is present.
                            PrepareForUpdate(response, responseData);
                        }
                    }
                    else
                    {
                        // Update is required but no client provisioning record is available. This is a first provisioning after a previously done migration.

                        response.AppendInfo(
                            "Update is required but the client provisioning record is not available. This is a first installation of the client.");
                        // With no record, PrepareForFirstInstallation generates a new ClientJobId
                        // instead of reusing one.
                        PrepareForFirstInstallation(response, responseData);
                    }
                }
                else
                {
                    if (mustMigrate)
                    {
                        // This branch sets the mode to XgMigration and records an error with
                        // MigrationNotRequired, but runs no Prepare method. Server, port and SQL
                        // properties therefore keep their earlier values.
                        if (responseData.MigrationStatus == MigrationStatus.NotRequired)
                        {
                            ProvisioningMode = ProvisioningMode.XgMigration;
                            response.AppendError("SIDEXIS XG has been detected on the client machine but the server claims that migration is not required.");
                            response.ErrorDescriptor = new ErrorDescriptor(ModuleName.Provisioning, ResourceId.MigrationNotRequired);
                        }
                        else
                        {
                            // Reached only when MustMigrate found a non-null InstalledXg and no
                            // Succeeded record, so PrepareForXgMigration copies a set InstalledXg.
                            PrepareForXgMigration(response, responseData);
                        }
                    }
                    else
                    {
                        // Should be either first installtion or a repair

                        if (responseData.ClientProvisioningJobDescriptor != null)
                        {
                            // Fails with UnableToUpdate when a record's version differs from the
                            // target and there is no supported previous S4 to update from. The
                            // mode is set but no server data is copied.
                            if (responseData.ClientProvisioningJobDescriptor.VersionId != VersionInfo.TargetVersionDescriptor.VersionId)
                            {
                                ProvisioningMode = ProvisioningMode.FirstInstallation;

                                response.Succeeded = false;
                                response.ErrorDescriptor = new ErrorDescriptor(ModuleName.Provisioning, ResourceId.UnableToUpdate);
                                response.AppendError(string.Format("The client provisioning record with version id '{0}' does not match the current target version '{1}'. But no previous version to update has been detected.",
                                    responseData.ClientProvisioningJobDescriptor.VersionId,
                                    VersionInfo.TargetVersionDescriptor.VersionId));
                            }
                            else
                            {
                                // Repair

                                if (responseData.ClientProvisioningJobDescriptor.JobStatus == JobStatus.Succeeded)
                                {
                                    // On this path, only a Succeeded record for the target version
                                    // leads to Repair.
                                    response.AppendInfo($"Repair detection: A client provisioning record has been found. The client provisioning status is '{responseData.ClientProvisioningJobDescriptor.JobStatus}'. Repair will be done.");
                                    PrepareForRepair(response, responseData);
                                }
                                else
                                {
                                    // A record for the target version that did not succeed is
                                    // treated as a first installation. PrepareForFirstInstallation
                                    // then reuses that record's Id as ClientJobId.
                                    response.AppendInfo($"Repair detection: A client provisioning record has been found. The client provisioning status is '{responseData.ClientProvisioningJobDescriptor.JobStatus}'. Repair cannot be done.");
                                    PrepareForFirstInstallation(response, responseData);
                                }
                            }
                        }
                        else
                        {
                            // Without any record, PrepareForFirstInstallation generates a fresh
                            // Guid for ClientJobId.
                            response.AppendInfo("Repair detection: No client provisioning record has been found. Repair cannot be done.");
                            PrepareForFirstInstallation(response, responseData);
                        }
                    }
                }
                // Logged on every path that did not return early, including the two error branches
                // above that only set the mode.
                response.AppendInfo("Detected provisioning mode: '{0}'.", ProvisioningMode);
            }
            catch (Exception ex)
            {
                response.Succeeded = false;
                response.AppendError("Error on updating client provisioning model from prerequisites data.");
                response.AppendError(ex);
                response.ErrorDescriptor = new ErrorDescriptor(ModuleName.Provisioning, ResourceId.ModelUpdateFailed);
            }
        }

        /// <summary>
        /// Prepares for first installation.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="responseData">The RetrieveClientPrerequisitesResponseData</param>
        public void PrepareForFirstInstallation(IResponse<TransitionResponseData> response, RetrieveClientPrerequisitesResponseData responseData)
        {
            // The four Prepare methods copy the same server, port, path and SQL fields. They
            // differ only in ProvisioningMode and in how ClientJobId is obtained, so a change to
            // one field mapping has to be made in all four.
            ProvisioningMode = ProvisioningMode.FirstInstallation;

            // Reuses the Id of an existing client record, or generates a new Guid when there is
            // none. A first installation over an unsuccessful record therefore keeps that record's
            // id.
            ClientJobId = responseData.ClientProvisioningJobDescriptor?.Id ?? Guid.NewGuid();

            InstalledXg = responseData.InstalledXg;
            InstalledS4 = responseData.InstalledS4;

            // ServerProvisioningJobDescriptor is dereferenced without a null check. When called
            // from UpdateFrom, a missing descriptor throws and ends as ModelUpdateFailed.
            ApplicationServer = responseData.ServerProvisioningJobDescriptor.Target;
            DataServicesRootUrl = responseData.DataServicesRootUrl;
            PdataPath = responseData.ServerProvisioningJobDescriptor.PdataPath;
            SecurePDataPath = responseData.ServerProvisioningJobDescriptor.SecurePDataPath;

            // Only null falls back to the local machine name; an empty host name is kept as is.
            ServiceUriHostName = responseData.ServerProvisioningJobDescriptor.ServiceUriHostName ?? Environment.MachineName;
            // The nullable server ports use GetValueOrDefault, so null and 0 both fall back.
            // Example: ServiceUriPort null gives 42927, 0 gives 42927 and 8080 gives 8080. The
            // cast after the check reads a value already known to be non-null.
            ServiceUriPort = responseData.ServerProvisioningJobDescriptor.ServiceUriPort.GetValueOrDefault() != 0 ? (int)responseData.ServerProvisioningJobDescriptor.ServiceUriPort : 42927;
            ServiceUriSslPort = responseData.ServerProvisioningJobDescriptor.ServiceUriSslPort.GetValueOrDefault() != 0 ? (int)responseData.ServerProvisioningJobDescriptor.ServiceUriSslPort : 42928;
            AppServiceUriSslPort = responseData.ServerProvisioningJobDescriptor.AppServiceUriSslPort.GetValueOrDefault() != 0 ? (int)responseData.ServerProvisioningJobDescriptor.AppServiceUriSslPort : 42929;
            // These three server ports are compared with 0 directly, so only 0 triggers the
            // default. The defaults match the constructor values.
            SecuredDataServicesPort = responseData.ServerProvisioningJobDescriptor.SecuredDataServicesPort == 0 ? 42930 : responseData.ServerProvisioningJobDescriptor.SecuredDataServicesPort;
            HighSecuredAppServicesPort = responseData.ServerProvisioningJobDescriptor.HighSecuredAppServicesPort == 0 ? 42931 : responseData.ServerProvisioningJobDescriptor.HighSecuredAppServicesPort;
            RabbitMqServicePort = responseData.ServerProvisioningJobDescriptor.RabbitMqServicePort == 0 ? 42932 : responseData.ServerProvisioningJobDescriptor.RabbitMqServicePort;
            // Copied without a fallback, so a null server name replaces the empty string set by
            // the constructor.
            RabbitMqServerName = responseData.ServerProvisioningJobDescriptor.RabbitMqServerName;

            SqlServer = responseData.ServerProvisioningJobDescriptor.DbServer;
            SqlServerInstanceName = responseData.ServerProvisioningJobDescriptor.DbSqlServerInstance;
            // DbPort.Value throws InvalidOperationException when the server sends no database
            // port. The invariant culture keeps the text independent of the current culture, so
            // Convert.ToInt32 in GetPersistJobDataRequest can read it back.
            SqlServerInstancePort = responseData.ServerProvisioningJobDescriptor.DbPort.Value.ToString(CultureInfo.InvariantCulture);
            SqlServerInstanceStandardLogin = responseData.ServerProvisioningJobDescriptor.DbSqlServerStandardUser;
            SqlServerInstanceStandardPassword = responseData.ServerProvisioningJobDescriptor.DbSqlServerStandardPassword;
        }

        /// <summary>
        /// Prepares for update.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="responseData">The RetrieveClientPrerequisitesResponseData</param>
        public void PrepareForUpdate(IResponse<TransitionResponseData> response, RetrieveClientPrerequisitesResponseData responseData)
        {
            // Set first so that the mode is recorded even if a later dereference of the server
            // data throws.
            ProvisioningMode = ProvisioningMode.Update;

            // Update requires an existing record: ClientJobId is its Id, and a null record throws.
            // UpdateFrom only calls this method with a record present.
            ClientJobId = responseData.ClientProvisioningJobDescriptor.Id;

            InstalledXg = responseData.InstalledXg;
            InstalledS4 = responseData.InstalledS4;

            ApplicationServer = responseData.ServerProvisioningJobDescriptor.Target;
            DataServicesRootUrl = responseData.DataServicesRootUrl;
            PdataPath = responseData.ServerProvisioningJobDescriptor.PdataPath;
            SecurePDataPath = responseData.ServerProvisioningJobDescriptor.SecurePDataPath;

            ServiceUriHostName = responseData.ServerProvisioningJobDescriptor.ServiceUriHostName ?? Environment.MachineName;
            ServiceUriPort = responseData.ServerProvisioningJobDescriptor.ServiceUriPort.GetValueOrDefault() != 0 ? (int)responseData.ServerProvisioningJobDescriptor.ServiceUriPort : 42927;
            ServiceUriSslPort = responseData.ServerProvisioningJobDescriptor.ServiceUriSslPort.GetValueOrDefault() != 0 ? (int)responseData.ServerProvisioningJobDescriptor.ServiceUriSslPort : 42928;
            AppServiceUriSslPort = responseData.ServerProvisioningJobDescriptor.AppServiceUriSslPort.GetValueOrDefault() != 0 ? (int)responseData.ServerProvisioningJobDescriptor.AppServiceUriSslPort : 42929;
            SecuredDataServicesPort = responseData.ServerProvisioningJobDescriptor.SecuredDataServicesPort == 0 ? 42930 : responseData.ServerProvisioningJobDescriptor.SecuredDataServicesPort;
            HighSecuredAppServicesPort = responseData.ServerProvisioningJobDescriptor.HighSecuredAppServicesPort == 0 ? 42931 : responseData.ServerProvisioningJobDescriptor.HighSecuredAppServicesPort;
            RabbitMqServicePort = responseData.ServerProvisioningJobDescriptor.RabbitMqServicePort == 0 ? 42932 : responseData.ServerProvisioningJobDescriptor.RabbitMqServicePort;
            RabbitMqServerName = responseData.ServerProvisioningJobDescriptor.RabbitMqServerName;

            SqlServer = responseData.ServerProvisioningJobDescriptor.DbServer;
            SqlServerInstanceName = responseData.ServerProvisioningJobDescriptor.DbSqlServerInstance;
            SqlServerInstancePort = responseData.ServerProvisioningJobDescriptor.DbPort.Value.ToString(CultureInfo.InvariantCulture);
            SqlServerInstanceStandardLogin = responseData.ServerProvisioningJobDescriptor.DbSqlServerStandardUser;
            SqlServerInstanceStandardPassword = responseData.ServerProvisioningJobDescriptor.DbSqlServerStandardPassword;
        }

        /// <summary>
        /// Prepares for XG migration
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="responseData">The RetrieveClientPrerequisitesResponseData</param>
        public void PrepareForXgMigration(IResponse<TransitionResponseData> response, RetrieveClientPrerequisitesResponseData responseData)
        {
            // Same field mapping as the other Prepare methods. Only the mode and the optional
            // reuse of a record Id distinguish the migration case.
            ProvisioningMode = ProvisioningMode.XgMigration;

            // Like first installation, migration reuses a record Id if one exists and otherwise
            // generates a new Guid.
            ClientJobId = responseData.ClientProvisioningJobDescriptor?.Id ?? Guid.NewGuid();

            InstalledXg = responseData.InstalledXg;
            InstalledS4 = responseData.InstalledS4;

            ApplicationServer = responseData.ServerProvisioningJobDescriptor.Target;
            DataServicesRootUrl = responseData.DataServicesRootUrl;
            PdataPath = responseData.ServerProvisioningJobDescriptor.PdataPath;
            SecurePDataPath = responseData.ServerProvisioningJobDescriptor.SecurePDataPath;

            ServiceUriHostName = responseData.ServerProvisioningJobDescriptor.ServiceUriHostName ?? Environment.MachineName;
            ServiceUriPort = responseData.ServerProvisioningJobDescriptor.ServiceUriPort.GetValueOrDefault() != 0 ? (int)responseData.ServerProvisioningJobDescriptor.ServiceUriPort : 42927;
            ServiceUriSslPort = responseData.ServerProvisioningJobDescriptor.ServiceUriSslPort.GetValueOrDefault() != 0 ? (int)responseData.ServerProvisioningJobDescriptor.ServiceUriSslPort : 42928;
            AppServiceUriSslPort = responseData.ServerProvisioningJobDescriptor.AppServiceUriSslPort.GetValueOrDefault() != 0 ? (int)responseData.ServerProvisioningJobDescriptor.AppServiceUriSslPort : 42929;
            SecuredDataServicesPort = responseData.ServerProvisioningJobDescriptor.SecuredDataServicesPort == 0 ? 42930 : responseData.ServerProvisioningJobDescriptor.SecuredDataServicesPort;
            HighSecuredAppServicesPort = responseData.ServerProvisioningJobDescriptor.HighSecuredAppServicesPort == 0 ? 42931 : responseData.ServerProvisioningJobDescriptor.HighSecuredAppServicesPort;
            RabbitMqServicePort = responseData.ServerProvisioningJobDescriptor.RabbitMqServicePort == 0 ? 42932 : responseData.ServerProvisioningJobDescriptor.RabbitMqServicePort;
            RabbitMqServerName = responseData.ServerProvisioningJobDescriptor.RabbitMqServerName;

            SqlServer = responseData.ServerProvisioningJobDescriptor.DbServer;
            SqlServerInstanceName = responseData.ServerProvisioningJobDescriptor.DbSqlServerInstance;
            SqlServerInstancePort = responseData.ServerProvisioningJobDescriptor.DbPort.Value.ToString(CultureInfo.InvariantCulture);
            SqlServerInstanceStandardLogin = responseData.ServerProvisioningJobDescriptor.DbSqlServerStandardUser;
            SqlServerInstanceStandardPassword = responseData.ServerProvisioningJobDescriptor.DbSqlServerStandardPassword;
        }

        /// <summary>
        /// Prepares for repair
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="responseData">The RetrieveClientPrerequisitesResponseData</param>
        public void PrepareForRepair(IResponse<TransitionResponseData> response, RetrieveClientPrerequisitesResponseData responseData)
        {
            // Repair copies all server values again, so ports or credentials changed on the server
            // since the earlier provisioning are picked up.
            ProvisioningMode = ProvisioningMode.Repair;

            // Repair keeps the Id of the existing Succeeded record, so GetPersistJobDataRequest
            // sends that same Id again.
            ClientJobId = responseData.ClientProvisioningJobDescriptor.Id;

            InstalledXg = responseData.InstalledXg;
            InstalledS4 = responseData.InstalledS4;

            ApplicationServer = responseData.ServerProvisioningJobDescriptor.Target;
            DataServicesRootUrl = responseData.DataServicesRootUrl;
            PdataPath = responseData.ServerProvisioningJobDescriptor.PdataPath;
            SecurePDataPath = responseData.ServerProvisioningJobDescriptor.SecurePDataPath;

            ServiceUriHostName = responseData.ServerProvisioningJobDescriptor.ServiceUriHostName ?? Environment.MachineName;
            ServiceUriPort = responseData.ServerProvisioningJobDescriptor.ServiceUriPort.GetValueOrDefault() != 0 ? (int)responseData.ServerProvisioningJobDescriptor.ServiceUriPort : 42927;
            ServiceUriSslPort = responseData.ServerProvisioningJobDescriptor.ServiceUriSslPort.GetValueOrDefault() != 0 ? (int)responseData.ServerProvisioningJobDescriptor.ServiceUriSslPort : 42928;
            AppServiceUriSslPort = responseData.ServerProvisioningJobDescriptor.AppServiceUriSslPort.GetValueOrDefault() != 0 ? (int)responseData.ServerProvisioningJobDescriptor.AppServiceUriSslPort : 42929;
            SecuredDataServicesPort = responseData.ServerProvisioningJobDescriptor.SecuredDataServicesPort == 0 ? 42930 : responseData.ServerProvisioningJobDescriptor.SecuredDataServicesPort;
            HighSecuredAppServicesPort = responseData.ServerProvisioningJobDescriptor.HighSecuredAppServicesPort == 0 ? 42931 : responseData.ServerProvisioningJobDescriptor.HighSecuredAppServicesPort;
            RabbitMqServicePort = responseData.ServerProvisioningJobDescriptor.RabbitMqServicePort == 0 ? 42932 : responseData.ServerProvisioningJobDescriptor.RabbitMqServicePort;
            RabbitMqServerName = responseData.ServerProvisioningJobDescriptor.RabbitMqServerName;

            SqlServer = responseData.ServerProvisioningJobDescriptor.DbServer;
            SqlServerInstanceName = responseData.ServerProvisioningJobDescriptor.DbSqlServerInstance;
            SqlServerInstancePort = responseData.ServerProvisioningJobDescriptor.DbPort.Value.ToString(CultureInfo.InvariantCulture);
            SqlServerInstanceStandardLogin = responseData.ServerProvisioningJobDescriptor.DbSqlServerStandardUser;
            SqlServerInstanceStandardPassword = responseData.ServerProvisioningJobDescriptor.DbSqlServerStandardPassword;
        }

        /// <summary>
        /// The checks run in order and the first match decides. Example: with shouldUpdate false,
        /// InstalledXg set and a Succeeded record, the result is false. The same inputs with no
        /// record, or with a record in another status, give true.
        /// </summary>
        private static bool MustMigrate(RetrieveClientPrerequisitesResponseData responseData, bool shouldUpdate, out string logMessage)
        {
            // A supported previous S4 version takes precedence over migration, whatever XG state
            // is reported.
            if (shouldUpdate)
            {
                logMessage = "Migration detection: There is a previous version of SIDEXIS 4. No need for XG migration.";
                return false;
            }

            // Without an installed XG there is nothing to migrate, whatever the client record
            // says.
            if (responseData.InstalledXg == null)
            {
                logMessage = "Migration detection: XG is not installed. No need for XG migration.";
                return false;
            }

            // The null-conditional makes a missing record compare as not Succeeded, so an
            // installed XG without a record leads to migration.
            if (responseData.ClientProvisioningJobDescriptor?.JobStatus == JobStatus.Succeeded)
            {
                logMessage = string.Format(
                    "Migration detection: XG is installed. No previous SIDEXIS 4 version has been installed. The client provisioning status is '{0}'. XG migration has already been done.",
                    responseData.ClientProvisioningJobDescriptor.JobStatus);
                return false;
            }

            logMessage =
                "Migration detection: XG is installed. No previous SIDEXIS 4 version has been installed. Client provisioning has not yet successfully done. XG migration is required.";
            return true;
        }

        /// <summary>
        /// Returns the supported descriptor that matches the reported previous version, or null. A
        /// null comes with either a logMessage (nothing installed) or an errorMessage (unsupported
        /// version or lookup failure). Exceptions are caught here, so UpdateFrom sees them as a
        /// failed check with RequestFailed rather than through its own catch.
        /// </summary>
        private VersionDescriptor CheckWhetherPreviousVersionIsSupported(RetrieveClientPrerequisitesResponseData responseData, out string errorMessage, out string logMessage)
        {
            // Both outs start empty so the caller can test errorMessage with string.IsNullOrEmpty
            // on every path.
            errorMessage = string.Empty;
            logMessage = string.Empty;

            try
            {
                if (!responseData.PreviouslyInstalledS4.HasValue)
                {
                    logMessage = "Update detection: There is no previous version of SIDEXIS 4 installed. Update should not be required.";
                    return null;
                }

                // An empty SupportedVersionDescriptors list makes All return true, and any
                // previous version is then reported as not supported.
                if (VersionInfo.SupportedVersionDescriptors.All(descriptor => descriptor.VersionId != responseData.PreviouslyInstalledS4))
                {
                    errorMessage = $"Updating from previous version '{responseData.PreviouslyInstalledS4}' is not supported.";
                    return null;
                }

                // Find returns the first match. The All check above guarantees that one exists, so
                // previousVersionDescriptor is not null here.
                VersionDescriptor previousVersionDescriptor = VersionInfo.SupportedVersionDescriptors.Find(descriptor => descriptor.VersionId == responseData.PreviouslyInstalledS4);
                logMessage =
                    $"Update detection: The previous SIDEXIS 4 version '{previousVersionDescriptor.Version}' is installed. Update might be required.";
                return previousVersionDescriptor;
            }
            catch (Exception exception)
            {
                // The failing version id is included in the message, and null is returned as for
                // an unsupported version.
                errorMessage = exception.ToLogMessage("Error on checking whether previous version '{0}' is supported.",
                    responseData.PreviouslyInstalledS4);
                return null;
            }
        }

        /// <summary>
        /// Reads only InstallLocation, so this can be built before UpdateFrom. The batch file and
        /// the XG folder both sit in the XG subfolder of the install location.
        /// </summary>
        public ComRegistrationRequest GetComRegistrationRequest()
        {
            return new ComRegistrationRequest(
                Path.Combine(InstallLocation, "XG", "register3G.bat"),
                "regasm64.exe",
                Path.Combine(InstallLocation, "XG"));
        }

        /// <summary>
        /// Also passes InstalledXg.InstallLocation, so InstalledXg must have been set by a Prepare
        /// method; otherwise this throws NullReferenceException.
        /// </summary>
        public ComUnregistrationRequest GetComUnregistrationRequest()
        {
            return new ComUnregistrationRequest(
                Path.Combine(InstallLocation, "XG", "unregisterXG.bat"),
                Path.Combine(InstallLocation, "XG"),
                InstalledXg.InstallLocation);
        }

        /// <summary>
        /// Each pair joins a node path inside a configuration file with the value to put there. All
        /// files are looked up directly under InstallLocation.
        /// </summary>
        public ModifyXmlConfigurationFilesRequest GetConfigurationFileRequest()
        {
            KeyValuePair<string, string> PDataPathData = new KeyValuePair<string, string>(
               "RepositoryRoot/@uncPath",
             this.PdataPath);
            KeyValuePair<string, string> HostName = new KeyValuePair<string, string>(
                "serviceConsumer/@OwsServer",
                this.ServiceUriHostName);
            // These locals share names with properties, so the property values are read through
            // this. Ports are formatted with the invariant culture.
            KeyValuePair<string, string> ServiceUriSslPort = new KeyValuePair<string, string>(
                "serviceConsumer/@DataServicesPort",
                this.ServiceUriSslPort.ToString(CultureInfo.InvariantCulture));
            KeyValuePair<string, string> SecuredServicesUriSslPort = new KeyValuePair<string, string>(
                "serviceConsumer/@SecuredDataServicesPort",
                this.SecuredDataServicesPort.ToString(CultureInfo.InvariantCulture));
            // Note the mapping: the AppServicesPort entry takes ServiceUriPort, while
            // SecuredAppServicesPort below takes AppServiceUriSslPort.
            KeyValuePair<string, string> AppServicePort = new KeyValuePair<string, string>(
                "serviceConsumer/@AppServicesPort",
                this.ServiceUriPort.ToString(CultureInfo.InvariantCulture));
            KeyValuePair<string, string> SecuredAppServicesUriSslPort = new KeyValuePair<string, string>(
                "serviceConsumer/@SecuredAppServicesPort",
                this.AppServiceUriSslPort.ToString(CultureInfo.InvariantCulture));
            KeyValuePair<string, string> SecuredHighAppServicesUriSslPort = new KeyValuePair<string, string>(
                "serviceConsumer/@HighSecuredAppServicesPort",
                this.HighSecuredAppServicesPort.ToString(CultureInfo.InvariantCulture));
            // A fixed value rather than a model property, so every client writes the same role.
            KeyValuePair<string, string> RestRole = new KeyValuePair<string, string>(
                "serviceConsumer/@OwsRestRole",
                "Client");

            // Five files are listed. The three RabbitMQ files get the same virtual host, server
            // name and DeleteExchangesOnDispose value and differ only in the client id prefix.
            // With the machine name WS01, the ids are "Cli_WS01", "SIDIIN_WS01" and "PIG_WS01".
            var configurationFileList = new List<ConfigurationFileDescriptor>
            {
                new ConfigurationFileDescriptor(Path.Combine(InstallLocation, "MediaShare.config"),
                    new List<KeyValuePair<string, string>> {PDataPathData}),
                new ConfigurationFileDescriptor(Path.Combine(InstallLocation, "ServiceConsumer.config"),
                    new List<KeyValuePair<string, string>>
                    {
                        HostName,
                        ServiceUriSslPort,
                        SecuredServicesUriSslPort,
                        AppServicePort,
                        SecuredAppServicesUriSslPort,
                        SecuredHighAppServicesUriSslPort,
                        RestRole
                    }),
                new ConfigurationFileDescriptor(Path.Combine(InstallLocation, "RabbitMQSidexis3G.config"),
                        new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>( //Client Id :  3G client endpoint queues are constructed by <3GClientIdPrefix>_<ClientMachineName>
                                "notificationConfiguration/ClientId/@value", "Cli_" + System.Environment.MachineName),
                            new KeyValuePair<string, string>("notificationConfiguration/VirtualHost/@value",
                                "sidexis"),
                            new KeyValuePair<string, string>("notificationConfiguration/ServerName/@value",
                                RabbitMqServerName),
                            new KeyValuePair<string, string>(
                                "notificationConfiguration/DeleteExchangesOnDispose/@value", "false")
                        }),
                new ConfigurationFileDescriptor(Path.Combine(InstallLocation, "RabbitMQSIDIIN.config"),
                        new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>( //Client Id :  3G client endpoint queues are constructed by <3GClientIdPrefix>_<ClientMachineName>
                                "notificationConfiguration/ClientId/@value",
                                "SIDIIN_" + System.Environment.MachineName),
                            new KeyValuePair<string, string>("notificationConfiguration/VirtualHost/@value",
                                "sidexis"),
                            new KeyValuePair<string, string>("notificationConfiguration/ServerName/@value",
                                RabbitMqServerName),
                            new KeyValuePair<string, string>(
                                "notificationConfiguration/DeleteExchangesOnDispose/@value", "false")
                        }),
                new ConfigurationFileDescriptor(Path.Combine(InstallLocation, "RabbitMQPreviewImageGenerator.config"),
                        new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>( //Client Id :  3G client endpoint queues are constructed by <3GClientIdPrefix>_<ClientMachineName>
                                "notificationConfiguration/ClientId/@value", "PIG_" + System.Environment.MachineName),
                            new KeyValuePair<string, string>("notificationConfiguration/VirtualHost/@value",
                                "sidexis"),
                            new KeyValuePair<string, string>("notificationConfiguration/ServerName/@value",
                                RabbitMqServerName),
                            new KeyValuePair<string, string>(
                                "notificationConfiguration/DeleteExchangesOnDispose/@value", "false")
                        })
            };                        

            // The list order is kept as built, one descriptor per file.
            return new ModifyXmlConfigurationFilesRequest(configurationFileList);
        }

        /// <summary>
        /// Both roots are computed at call time. The source is a Setup subfolder of PdataPath, so
        /// it needs PdataPath from a Prepare method. The target is a subfolder of WrapAndGoPath
        /// below the 32-bit program files folder.
        /// </summary>
        public DeployViewerSetupRequest GetDeployViewerSetupRequest()
        {
            string setup_source_root = Path.Combine(PdataPath, "Setup", "Sidexis4");
            string setup_target_root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                WrapAndGoPath, @"S4Viewer");

            // The two listed files sit under numbered Media subfolders of the same WrapAndGoPath
            // root as the target.
            var setupFileList = new List<string>
            {
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), WrapAndGoPath,
                    "Media", "1031", "SIDEXIS XG Tutorial D.exe"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), WrapAndGoPath,
                    "Media", "1033", "SIDEXIS XG Tutorial GB.exe")
            };

            return new DeployViewerSetupRequest(setup_source_root, setup_target_root, setupFileList);
        }

        /// <summary>
        /// Grants the built-in Users group full control on a fixed folder below the 32-bit program
        /// files folder, creating it if needed. The inheritance and file lists are empty arrays.
        /// </summary>
        public FileAndFolderPermissionRequest GetInstallLocationX32PermissionRequest()
        {
            return new FileAndFolderPermissionRequest(
                new[]
                {
                    new CredentialDescriptor
                    {
                        FileSystemRights = System.Security.AccessControl.FileSystemRights.FullControl,
                        Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Evvovik"),
                        WindowsAccountDescriptor = new WindowsAccountDescriptor(System.Security.Principal.WellKnownSidType.BuiltinUsersSid),
                        CreateFolderIfNotExists = true
                    }
                }, new CredentialInheritanceDescriptor[0], new FileCredentialDescriptor[0]);
        }

        /// <summary>
        /// The same grant on InstallLocation itself. Unlike the 32-bit request,
        /// CreateFolderIfNotExists is false here.
        /// </summary>
        public FileAndFolderPermissionRequest GetInstallLocationX64PermissionRequest()
        {
            return new FileAndFolderPermissionRequest(
                new[]
                {
                    new CredentialDescriptor
                    {
                        Folder = InstallLocation,
                        FileSystemRights = System.Security.AccessControl.FileSystemRights.FullControl,
                        WindowsAccountDescriptor = new WindowsAccountDescriptor(System.Security.Principal.WellKnownSidType.BuiltinUsersSid),
                        CreateFolderIfNotExists = false
                    }
                }, new CredentialInheritanceDescriptor[0], new FileCredentialDescriptor[0]);
        }

        /// <summary>
        /// The flag is true only in Update mode; Repair, FirstInstallation and XgMigration all pass
        /// false.
        /// </summary>
        public LegacyConfigurationFileRequest GetLegacyConfigurationFileRequest()
        {
            return new LegacyConfigurationFileRequest(PdataPath, InstallLocation, ProvisioningMode == ProvisioningMode.Update);
        }

        /// <summary>
        /// LegacyDatabaseName is passed as both the first and the last argument. The server string
        /// is SqlServerInstanceFullName, which carries the port suffix whenever
        /// SqlServerInstancePort is set.
        /// </summary>
        public OdbcDatasourceRequest GetOdbcDatasourceRequest()
        {
            OdbcDatasourceRequest request = new OdbcDatasourceRequest(LegacyDatabaseName,
                "Sidexis SQL connection", 
                SqlServerInstanceFullName,
                LegacyDatabaseName);
            return request;
        }

        /// <summary>
        /// Snapshot of the model for the server. Version data comes from VersionInfo, and
        /// connection data from the values a Prepare method set. Convert.ToInt32 reads the port
        /// string back; a null string gives 0 and non-numeric text throws FormatException.
        /// </summary>
        public PersistJobDataRequest GetPersistJobDataRequest()
        {
            // StartedAt is the time of this call, not WizardStartTimeStamp. Target is this
            // machine's name, so the record belongs to the client, not the server.
            ProvisioningJobDescriptor clientProvisioningJobDescriptor = new ProvisioningJobDescriptor()
            {
                Id = ClientJobId,
                PackageId = VersionInfo.TargetVersionDescriptor.PackageId,
                Package = VersionInfo.TargetVersionDescriptor.Package,
                VersionId = VersionInfo.TargetVersionDescriptor.VersionId,
                Version = VersionInfo.TargetVersionDescriptor.Version,
                Tenant = VersionInfo.TargetVersionDescriptor.Tenant,
                Target = Environment.MachineName,
                TargetType = TargetType.MediaStation,
                JobType = JobType.Installation,
                StartedAt = DateTime.Now,
                ServiceUriHostName = ServiceUriHostName,
                ServiceUriPort = ServiceUriPort,
                ServiceUriSslPort = ServiceUriSslPort,
                AppServiceUriSslPort = AppServiceUriSslPort,
                SecuredDataServicesPort = SecuredDataServicesPort,
                HighSecuredAppServicesPort = HighSecuredAppServicesPort,
                RabbitMqServicePort = RabbitMqServicePort,
                RabbitMqServerName = RabbitMqServerName,
                DbServer = SqlServer,
                DbSqlServerInstance = SqlServerInstanceName,
                DbPort = Convert.ToInt32(SqlServerInstancePort),
                DbSqlServerStandardUser = SqlServerInstanceStandardLogin,
                DbSqlServerStandardPassword = SqlServerInstanceStandardPassword,
                PdataPath = PdataPath,
                SecurePDataPath = SecurePDataPath,
            };

            // The root URL and the package and version ids are passed alongside the descriptor,
            // which carries the same ids.
            return new PersistJobDataRequest(DataServicesRootUrl, VersionInfo.TargetVersionDescriptor.PackageId, VersionInfo.TargetVersionDescriptor.VersionId, clientProvisioningJobDescriptor);
        }

        /// <summary>
        /// Uses the main executable under InstallLocation and ApplicationServer. ApplicationServer
        /// stays null until a Prepare method runs.
        /// </summary>
        public RabbitMQClientConfigurationRequest GetRabbitMqClientConfigurationRequest()
        {
            return new RabbitMQClientConfigurationRequest(Path.Combine(InstallLocation, "Sidexis4.exe"),
                ApplicationServer);
        }

        public RegisterLegacyStationRequest GetRegisterLegacyStationRequest()
        {
            // LegacyDatabaseDescriptor is rebuilt on this access, so it uses the SQL fields as
            // they are now. The last argument is passed as null.
            return new RegisterLegacyStationRequest(LegacyDatabaseDescriptor, Environment.MachineName, PdataPath, null);
        }

        /// <summary>
        /// Only InstallLocation is needed, so this does not depend on UpdateFrom.
        /// </summary>
        public RestoreLegacyFolderRequest GetRestoreLegacyFolderRequest()
        {
            return new RestoreLegacyFolderRequest(InstallLocation);
        }

        /// <summary>
        /// When built before UpdateFrom, the ports and broker name are still the constructor
        /// values, with ServiceUriPort 0 and RabbitMqServerName empty. new Version throws if the
        /// target version text cannot be parsed.
        /// </summary>
        public RetrieveClientPrerequisitesRequest GetRetrieveClientPrerequisitesRequest(IStateData stateData, WizardStepDescriptor wizardStepDescriptor)
        {
            var result = new RetrieveClientPrerequisitesRequest(
                stateData,
                wizardStepDescriptor,
                VersionInfo.TargetVersionDescriptor.PackageId,
                VersionInfo.TargetVersionDescriptor.VersionId,
                new Version(VersionInfo.TargetVersionDescriptor.Version),
                Environment.MachineName,
                InstallLocation, ServiceUriSslPort, ServiceUriPort, AppServiceUriSslPort, SecuredDataServicesPort, HighSecuredAppServicesPort, RabbitMqServerName, RabbitMqServicePort, WizardStartTimeStamp);

            return result;
        }

        /// <summary>
        /// Needs InstalledXg, PdataPath and the SQL fields from a Prepare method. It passes both
        /// the XG subfolder of InstallLocation and the installed XG location.
        /// </summary>
        public XgClientConfigurationMigrationRequest GetXgClientConfigurationMigrationRequest()
        {
            return new XgClientConfigurationMigrationRequest(InstallLocation, Path.Combine(InstallLocation, "XG"),
                InstalledXg.InstallLocation, PdataPath, LegacyDatabaseDescriptor);
        }

        /// <summary>
        /// Passes the installed XG location as a one-element list, plus a tools folder below the
        /// Setup subfolder of PdataPath. InstalledXg must be set, as on the migration path.
        /// </summary>
        public XgVirtualizationRequest GetXgVirtualizationRequest()
        {
            return new XgVirtualizationRequest(new List<string>() { InstalledXg.InstallLocation},
                Path.Combine(PdataPath, "Setup", "Sidexis4", "Tools", "SidexisProxy"));
        }

        /// <summary>
        /// Summary state carries only the mode chosen by UpdateFrom.
        /// </summary>
        public SummaryStateData GetSummaryStateData()
        {
            return new SummaryStateData()
            {
                ProvisioningMode = ProvisioningMode
            };
        }

        /// <summary>
        /// Copies mode, product, path and server data for display. PreviouslyInstalledS4 is the
        /// descriptor from the version check, or null when no supported previous version was found.
        /// </summary>
        public WelcomeStateData GetWelcomeStateData()
        {
            return new WelcomeStateData()
            {
                ProvisioningMode = ProvisioningMode,
                InstalledXg = InstalledXg,
                InstalledS4 = InstalledS4,
                PreviouslyInstalledS4 = PreviouslyInstalledS4,
                PDataPath = PdataPath,
                SecurePDataPath = SecurePDataPath,
                ApplicationServer = ApplicationServer
            };
        }
        #endregion
    }
}
