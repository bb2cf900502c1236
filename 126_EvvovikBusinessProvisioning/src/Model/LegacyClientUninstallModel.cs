/*
 * Builds the state for uninstalling a legacy client from a prerequisites response, then turns that
 * state into the requests the uninstall steps need. UpdateFrom must run first. It rejects
 * PostgreSQL databases, switches the model to uninstall mode and copies job, server and database
 * details through PrepareUninstall. The three Get…Request methods then read those inherited
 * properties, so calling them earlier sees unset values. Errors raised inside UpdateFrom are
 * recorded on the passed response.
 */
using System;
using System.Globalization;
using System.IO;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Business.Provisioning.TransitionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace Evvovik.Business.Provisioning.Model
{
    public class LegacyClientUninstallModel : LegacyClientProvisioningModel
    {
        private readonly ErrorDescriptorHelper _errorDescriptorHelper;

        public LegacyClientUninstallModel()
        {
            _errorDescriptorHelper = new ErrorDescriptorHelper(4);
        }

        /// <summary>
        /// Chains to the parameterless constructor so the error helper exists before
        /// InstallLocation is assigned.
        /// </summary>
        public LegacyClientUninstallModel(string installLocation)
            : this()
        {
            InstallLocation = installLocation;
        }

        public void UpdateFrom(IResponse<TransitionResponseData> response)
        {
            try
            {
                Assertion.NotNull(response, () => response);

                // The uninstall-specific data type is passed to PrepareUninstall as its broader
                // prerequisites type, so it must be assignable to it.
                var responseData = response.GetTransitionResponseData<RetrieveClientUninstallPrerequisitesResponseData>();

                responseData.Assert();

                // Each level is null-checked, so a missing environment or database descriptor
                // skips this rejection and uninstall preparation continues; only PostgreSQL is
                // refused here.
                if (responseData.EnvironmentDescriptor != null &&
                    responseData.EnvironmentDescriptor.DatabaseDescriptor != null &&
                    responseData.EnvironmentDescriptor.DatabaseDescriptor.DatabaseSystem ==
                    DatabaseSystemName.PostgreSql)
                {
                    response.Succeeded = false;
                    response.ErrorDescriptor = _errorDescriptorHelper.UnsupportedDatabaseSystem;
                    response.AppendError("The database system is not supported. {0}",
                        responseData.EnvironmentDescriptor.DatabaseDescriptor.ToString());

                    // Returning here leaves ProvisioningMode, InstalledS4 and the job and server
                    // fields unchanged.
                    return;
                }

                ProvisioningMode = ProvisioningMode.Uninstall;

                InstalledS4 = responseData.InstalledS4;

                PrepareUninstall(responseData);
            }
            catch (Exception e)
            {
                response.Succeeded = false;
                response.ErrorDescriptor = _errorDescriptorHelper.UpdateServerModelFailed;
                response.AppendError("Error on updating client unprovisioning model from prerequisites data.");
                response.AppendError(e);
            }
        }

        private void PrepareUninstall(RetrieveClientPrerequisitesResponseData responseData)
        {
            if (responseData.ClientProvisioningJobDescriptor != null)
            {
                // Without a client job descriptor, ClientJobId keeps whatever value it already
                // had.
                ClientJobId = responseData.ClientProvisioningJobDescriptor.Id;
            }

            var provisioningJobDescriptor = responseData.ServerProvisioningJobDescriptor;
            // All server and database settings come from the server job descriptor together; when
            // it is absent, none of them are touched.
            if (provisioningJobDescriptor != null)
            {
                ApplicationServer = provisioningJobDescriptor.Target;
                PdataPath = provisioningJobDescriptor.PdataPath;

                SqlServer = provisioningJobDescriptor.DbServer;
                SqlServerInstanceName = provisioningJobDescriptor.DbSqlServerInstance;
                SqlServerInstancePort =
                    provisioningJobDescriptor.DbPort.Value.ToString(CultureInfo.InvariantCulture);
                SqlServerInstanceStandardLogin = provisioningJobDescriptor.DbSqlServerStandardUser;
                SqlServerInstanceStandardPassword = provisioningJobDescriptor.DbSqlServerStandardPassword;
            }

            // Set even when both job descriptors are missing.
            DataServicesRootUrl = responseData.DataServicesRootUrl;
        }

        public DeleteClientJobRequest GetDeleteClientJobRequest()
        {
            // Needs VersionInfo to be assigned already and uses the ClientJobId captured in
            // PrepareUninstall.
            return new DeleteClientJobRequest(DataServicesRootUrl,
                VersionInfo.TargetVersionDescriptor.PackageId,
                VersionInfo.TargetVersionDescriptor.VersionId, ClientJobId);
        }

        public UnregisterLegacyStationRequest GetUnregisterLegacyStationRequest()
        {
            return new UnregisterLegacyStationRequest(LegacyDatabaseDescriptor, Environment.MachineName, false);
        }

        public ComRegistrationRequest GetUnregisterS4ComServerRequest()
        {
            var xgFolderPath = Path.Combine(InstallLocation, "XG");

            var bitNumber = Environment.Is64BitOperatingSystem
                ? "x64"
                : "x86";

            return new ComRegistrationRequest(Path.Combine(xgFolderPath, "unregister3G.bat"), "\"" + xgFolderPath + "\" " + bitNumber, xgFolderPath);
        }
    }
}
