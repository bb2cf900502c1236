/*
 * Prepares a legacy server model for uninstalling. UpdateFrom reads the uninstall prerequisites
 * from a transition response, rejects an unknown database system, switches to uninstall mode and
 * hands the server provisioning record to PrepareUninstall. PrepareUninstall falls back to
 * built-in defaults when no record exists, copies the record when its version matches the target
 * version, and fails otherwise. Failures are reported by setting Succeeded, ErrorDescriptor and
 * messages on the response. The Get methods then build the unregister, delete-job and
 * welcome-state data from the filled model.
 */
using System;
using VelnoLin.Business.Provisioning;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Business.Provisioning.TransitionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Business;
using VelnoLin.Services.ProvisioningService.Contracts;
using Evvovik.Business.Provisioning.StateData;

namespace Evvovik.Business.Provisioning.Model
{
    public class LegacyServerUninstallModel : LegacyServerProvisioningModel
    {
        private ErrorDescriptorHelper _errorDescriptorHelper;

        public LegacyServerUninstallModel()
        {
            // Supplies the descriptors for the unsupported-database, update-failure and
            // version-mismatch cases; the media share failures build their own descriptor instead.
            _errorDescriptorHelper = new ErrorDescriptorHelper(3);
        }

        public LegacyServerUninstallModel(string installLocation)
            : this()
        {
            // InstallLocation is needed later by GetDeleteServerJobRequest, which runs the
            // environment check against it.
            InstallLocation = installLocation;
        }

        public void UpdateFrom(IResponse<TransitionResponseData> response)
        {
            try {
                Assertion.NotNull(response, () => response);
                var data = response.GetTransitionResponseData<UninstallServerPrerequisitesResponseData>();
                data.Assert();

                // A missing environment or database descriptor skips this check, so only an
                // explicit Unknown system is rejected.
                if (data.EnvironmentDescriptor != null &&
                    data.EnvironmentDescriptor.DatabaseDescriptor != null &&
                    (data.EnvironmentDescriptor.DatabaseDescriptor.DatabaseSystem ==
                     DatabaseSystemName.Unknown)) {
                    response.Succeeded = false;
                    response.ErrorDescriptor = _errorDescriptorHelper.UnsupportedDatabaseSystem;
                    response.AppendError("The database system is not supported. {0}",
                                         data.EnvironmentDescriptor.DatabaseDescriptor);
                    return;
                }

                // Set only after the database check passes, so a rejected response leaves the
                // previous mode in place.
                ProvisioningMode = ProvisioningMode.Uninstall;

                InstalledS4 = data.InstalledS4;
                PrepareUninstall(data.ServerProvisioningJobDescriptor, response);
            } catch (Exception ex) {
                // Any exception from the assertions, the data extraction or the preparation steps,
                // including those inside PrepareForUninstall, ends up here as
                // UpdateServerModelFailed.
                response.Succeeded = false;
                response.ErrorDescriptor = _errorDescriptorHelper.UpdateServerModelFailed;
                response.AppendError("Error on updating server provisioning model from prerequisites data.");
                response.AppendError(ex);
            }
        }

        private void PrepareUninstall(ProvisioningJobDescriptor serverJobDescriptor,
                                      IResponse<TransitionResponseData> response)
        {
            // Three cases: no record uses defaults, a record for the target version is copied, and
            // a record for any other version fails the response.
            if (serverJobDescriptor == null) {
                response.AppendInfo("No server provisioning record has been found. Using default values");
                PrepareForUninstallWithDefaults();

            } else if (serverJobDescriptor.VersionId == VersionInfo.TargetVersionDescriptor.VersionId) {
                response.AppendInfo("A correct server provisioning record has been found. Un-provisioning will be be done.");
                PrepareForUninstall(serverJobDescriptor, response);

            } else {
                // No model fields are copied from the mismatched record.
                response.Succeeded = false;
                response.ErrorDescriptor = _errorDescriptorHelper.RetrievingServerProvisioningRecordFailed;
                response.AppendError("The server provisioning record with version id '{0}' does not match the current target version '{1}'.",
                                     serverJobDescriptor.VersionId.ToString(),
                                     VersionInfo.TargetVersionDescriptor.VersionId);
            }
        }

        private void PrepareForUninstallWithDefaults()
        {
            // Fallback values used when no record exists; the service, database and login fields
            // come from constants and literals, and MediaShare and SecureMediaShare are not set
            // here.
            ServiceUriHostName = DefaultServiceHostName;
            ServiceUriPort = 42927;
            ServiceUriSslPort = 42928;
            ServiceRegistrationMulticastPort = 2222;
            SqlServer = DefaultDbHostName;
            SqlServerInstanceName = DEFAULT_SQLSERVER_INSTANCENAME;
            SqlServerInstancePort = DEFAULT_DB_PORT;
            SqlServerInstanceAdminLogin = "SXAdmin";
            SqlServerInstanceAdminPassword = "<admin-password>";
            SqlServerInstanceStandardLogin = "SXUser";
            SqlServerInstanceStandardPassword = "<standard-password>";
        }

        private void PrepareForUninstall(ProvisioningJobDescriptor serverProvisioningJobDescriptor,
                                          IResponse<TransitionResponseData> response)
        {
            // Assigned before the share checks, so ServerJobId keeps the record's id even when a
            // share cannot be created; GetDeleteServerJobRequest sends this id.
            ServerJobId = serverProvisioningJobDescriptor.Id;

            string message;
            MediaShare = MediaShareFactory.TryCreateMediaShare(serverProvisioningJobDescriptor.PdataPath,
                                                               "SIDEXIS Media Share",
                                                               out message);
            // A failed share stops copying here, so the secure share and all service and SQL
            // Server fields keep their earlier values.
            if (MediaShare == null) {
                response.Succeeded = false;
                response.ErrorDescriptor = response.ErrorDescriptor = new ErrorDescriptor(1, 1);
                response.AppendError(message);
                return;
            }

            string secondMessage;
            // The secure share is only tried once the regular media share has been created.
            SecureMediaShare = MediaShareFactory.TryCreateMediaShare(serverProvisioningJobDescriptor.SecurePDataPath,
                                                                     "SIDEXIS Secure Media Share",
                                                                     out secondMessage);
            if (SecureMediaShare == null) {
                response.Succeeded = false;
                response.ErrorDescriptor = response.ErrorDescriptor = new ErrorDescriptor(1, 1);
                response.AppendError(secondMessage);
                return;
            }

            ServiceUriHostName = serverProvisioningJobDescriptor.ServiceUriHostName;
            // The .Value reads assume the record carries these ports; if one throws, the catch in
            // UpdateFrom reports UpdateServerModelFailed.
            ServiceUriPort = serverProvisioningJobDescriptor.ServiceUriPort.Value;
            ServiceUriSslPort = serverProvisioningJobDescriptor.ServiceUriSslPort.Value;
            ServiceRegistrationMulticastPort = 2222; // default

            SqlServer = serverProvisioningJobDescriptor.DbServer;
            SqlServerInstanceName = serverProvisioningJobDescriptor.DbSqlServerInstance;
            SqlServerInstancePort = serverProvisioningJobDescriptor.DbPort.Value;
            SqlServerInstanceAdminLogin = serverProvisioningJobDescriptor.DbSqlServerAdminUser;
            SqlServerInstanceAdminPassword = serverProvisioningJobDescriptor.DbSqlServerAdminPassword;

            SqlServerInstanceStandardLogin = serverProvisioningJobDescriptor.DbSqlServerStandardUser;
            SqlServerInstanceStandardPassword = serverProvisioningJobDescriptor.DbSqlServerStandardPassword;
        }

        public UnregisterLegacyStationRequest GetUnregisterLegacyStationRequest()
        {
            // Built from the base model's LegacyDatabaseDescriptor and this machine's name, so it
            // targets the station where the uninstall runs.
            return new UnregisterLegacyStationRequest(
                LegacyDatabaseDescriptor,
                Environment.MachineName,
                true);
        }

        public DeleteServerJobRequest GetDeleteServerJobRequest()
        {
            // Blocks on the asynchronous environment lookup through Result; the database
            // descriptor comes from this fresh check of InstallLocation, not from the model's SQL
            // Server fields.
            var envInfo = new EnvironmentVerifier(InstallLocation).GetEnvironmentInfo().Result;

            return new DeleteServerJobRequest(envInfo.DatabaseDescriptor,
                VersionInfo.TargetVersionDescriptor.PackageId,
                VersionInfo.TargetVersionDescriptor.VersionId,
                ServerJobId);
        }

        public WelcomeStateData GetWelcomeStateData()
        {
            // Reads MediaShare.UncPath, so MediaShare must be set; PrepareForUninstall sets it,
            // but the defaults path does not.
            return new WelcomeStateData {
                                           ProvisioningMode = ProvisioningMode,
                                           InstalledS4 = InstalledS4,
                                           PDataPath = MediaShare.UncPath.ToString()
                                       };
        }
    }
}
