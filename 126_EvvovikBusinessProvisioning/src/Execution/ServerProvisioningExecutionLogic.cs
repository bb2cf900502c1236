/*
 * Static handlers for a server provisioning wizard. Enter methods load state data into the active
 * step view model, and Leave methods copy the view model's state into the shared model
 * (ctx.WizardStateData) and may send the wizard to another step. Three transitions first run a
 * background transition step through AsyncJobManager: prerequisite retrieval on first entering the
 * welcome step, database server validation, and media share validation. Each of these passes a
 * request factory, a starting notification and a completion callback to the transition step
 * provider. The completion callbacks write results into the model or the view model and send a
 * done notification in a finally block. All state is shared only through ctx, and the class keeps
 * no fields.
 */
namespace Evvovik.Business.Provisioning.Execution
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using VelnoLin.Business.Provisioning.JobEngine;
    using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
    using VelnoLin.Business.Provisioning.StateData;
    using VelnoLin.Business.Provisioning.TransitionSteps;
    using VelnoLin.Business.Provisioning.WizardEngine;
    using VelnoLin.Infrastructure.Core;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Infrastructure.DatabaseManagement;
    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
    using VelnoLin.Services.Core;
    using Evvovik.Business.Provisioning.Model;
    using Evvovik.Business.Provisioning.StateData;
    using Evvovik.Business.Provisioning.WizardSteps;
    using Evvovik.Provisioning.Common.Resources.Properties;
    using static VelnoLin.Business.Provisioning.WizardEngine.WizardEngine;
    using Keys = Evvovik.Business.Provisioning.Keys;

    /// <summary>
    /// Stateless container; every handler receives the execution context carrying the model, the
    /// active view model, the step controller and the localized notifier.
    /// </summary>
    public static class ServerProvisioningExecutionLogic
    {
        /// <summary>
        /// Has two paths. The first time the wizard starts, the source is the initial descriptor,
        /// and the view model is filled by ContinueEnteringWhenRetrievingPrerequisitesDone after
        /// the prerequisite job ends. From any other source, the state data is set directly and an
        /// entered notification is sent.
        /// </summary>
        public static async Task<Response> EnterWelcomeStep(WizardStepExecutionContext<LegacyServerProvisioningModel> ctx, Func<IStateData> acquireStateData, WizardStepDescriptor sourceStepDescriptor)
        {
            // Only the delegate is checked; ctx and sourceStepDescriptor are used without a check.
            Assertion.NotNull(acquireStateData, () => acquireStateData);

            if (sourceStepDescriptor.Key == WizardStepDescriptor.Initial.Key)
            {
                // Acquired once here and captured by the request lambda below, so the request is
                // built from this snapshot.
                var currentStateData = acquireStateData().CastTo<WelcomeStateData>();

                var model = ctx.WizardStateData;

                // The request is produced by a lambda handed to the provider rather than built
                // here, together with a starting notification and the completion callback.
                var response = await AsyncJobManager.ExecuteTransitionStepAsync(
                    ctx.TransitionStepProvider.ProvideTransitionStep(
                    Keys.TransitionStepKey.RetrieveServerPrerequisites,
                    () => model.GetRetrieveServerPrerequisitesRequest(currentStateData, sourceStepDescriptor),
                    jsd => ctx.WizardLocalizedInfoProvider.NotifyWhenTransitionStepStarting(jsd, ctx.CurrentlyActiveWizardStepViewModel),
                    (jsd, rsp) => ContinueEnteringWhenRetrievingPrerequisitesDone(ctx, jsd, rsp)));

                // Copies only the success flag and error descriptor; the transition result data is
                // not passed to the caller.
                return new Response { Succeeded = response.Succeeded, ErrorDescriptor = response.ErrorDescriptor };

            }

            // Non-initial entry needs no job, so the view model is filled synchronously before
            // notifying.
            var wvm = ctx.CurrentlyActiveWizardStepViewModel;

            wvm.SetStateData(acquireStateData());

            var successResponse = new Response { Succeeded = true };

            // The notifier receives the same response object that is returned to the caller.
            ctx.WizardLocalizedInfoProvider.NotifyWhenWizardStepEntered(sourceStepDescriptor, wvm, successResponse);

            return successResponse;
        }

        /// <summary>
        /// Completion callback for prerequisite retrieval. On failure it leaves the view model
        /// untouched, and the finally block still reports the step as done with the original
        /// response.
        /// </summary>
        private static void ContinueEnteringWhenRetrievingPrerequisitesDone(WizardStepExecutionContext<LegacyServerProvisioningModel> ctx, JobStepDescriptor stepDescriptor, IResponse<TransitionResponseData> response)
        {
            var wvm = ctx.CurrentlyActiveWizardStepViewModel;

            try
            {
                // A null response fails this assertion inside the try, so the done notification in
                // finally still runs.
                Assertion.NotNull(response, () => response);

                if (!response.Succeeded)
                {
                    return;
                }

                var model = ctx.WizardStateData;

                // Merges the retrieved prerequisites into the shared model before the welcome
                // state is derived from it.
                model.UpdateFrom(response);

                // Checked again after UpdateFrom, so the welcome state is only pushed when the
                // response is still marked successful at this point.
                if (!response.Succeeded)
                {
                    return;
                }

                // The welcome state comes from the updated model, not from the response.
                wvm.SetStateData(model.GetWelcomeStateData());
            }
            finally
            {
                // Runs on every path, including both early returns.
                ctx.WizardLocalizedInfoProvider.NotifyWhenTransitionStepDone(stepDescriptor, wvm, response);
            }
        }

        /// <summary>
        /// Loads the summary state without running any job.
        /// </summary>
        public static async Task<Response> EnterSummaryStep(WizardStepExecutionContext<LegacyServerProvisioningModel> ctx, Func<IStateData> acquireStateData, WizardStepDescriptor sourceStepDescriptor)
        {
            Assertion.NotNull(acquireStateData, () => acquireStateData);

            ctx.CurrentlyActiveWizardStepViewModel.SetStateData(acquireStateData());

            // Task.FromResult completes immediately, so the await never yields.
            return await Task.FromResult(new Response { Succeeded = true });
        }

        /// <summary>
        /// Always saves the summary state into the model first. A first installation continues
        /// without redirection; any other mode is sent to the database backup step whatever
        /// targetStep is.
        /// </summary>
        public static async Task<StepRedirectionInfo> LeaveSummaryStep(WizardStepExecutionContext<LegacyServerProvisioningModel> ctx, WizardStepDescriptor targetStep)
        {
            var stateData = ctx.CurrentlyActiveWizardStepViewModel.GetStateData().CastTo<SummaryStateData>();
            var model = ctx.WizardStateData;
            model.UpdateModel(stateData);

            if (model.ProvisioningMode == ProvisioningMode.FirstInstallation)
            {
                return new StepRedirectionInfo(false, new Response { Succeeded = true });
            }

            // The controller's response for the backup step becomes the result of this leave,
            // marked as redirected.
            var response = await ctx.WizardStepController.ContinueExecutionWithStep(WizardStepKeys.DatabaseBackup);

            return new StepRedirectionInfo(true, response);
        }

        /// <summary>
        /// Loads the supplied state data into the active view model without any job or
        /// notification.
        /// </summary>
        public static async Task<Response> EnterStep(WizardStepExecutionContext<LegacyServerProvisioningModel> ctx, Func<IStateData> acquireStateData, WizardStepDescriptor sourceStepDescriptor)
        {
            Assertion.NotNull(acquireStateData, () => acquireStateData);

            ctx.CurrentlyActiveWizardStepViewModel.SetStateData(acquireStateData());

            return await Task.FromResult(new Response { Succeeded = true });
        }

        /// <summary>
        /// Saves the demo data choice into the model and never redirects.
        /// </summary>
        public static async Task<StepRedirectionInfo> LeaveImportDemoDataStep(WizardStepExecutionContext<LegacyServerProvisioningModel> ctx, WizardStepDescriptor targetStep)
        {
            var stateData = ctx.CurrentlyActiveWizardStepViewModel.GetStateData().CastTo<ImportDemoDataStateData>();
            ctx.WizardStateData.UpdateModel(stateData);
            return await Task.FromResult(new StepRedirectionInfo(false, new Response { Succeeded = true }));
        }

        /// <summary>
        /// Going back to Welcome skips validation and only saves the state. Any other target first
        /// validates the database server. In that path the model is updated only by
        /// ContinueLeavingWhenDatabaseServerValidationDone when validation succeeds, not here.
        /// </summary>
        public static async Task<StepRedirectionInfo> LeaveDatabaseStep(WizardStepExecutionContext<LegacyServerProvisioningModel> ctx, WizardStepDescriptor targetStep)
        {
            var currentStateData = ctx.CurrentlyActiveWizardStepViewModel.GetStateData().CastTo<DatabaseStateData>();
            var model = ctx.WizardStateData;

            if (targetStep.Key != WizardStepKeys.Welcome)
            {
                // A port is sent only for a host that IsOnLocalHost does not accept. For a local
                // name portToUse is null; for another name with DbServerPort 1433 it is 1433.
                var portToUse = !NetworkHostHandler.IsOnLocalHost(currentStateData.DbServerName) 
                    ? (int?)currentStateData.DbServerPort 
                    : null;

                // Describes the master database on the named host with a fixed instance name.
                // Credentials come from the state data, either integrated security or the seed
                // user name and password.
                DatabaseDescriptor masterDatabaseDescriptor = new SqlServerDatabaseDescriptorBuilder()
                    .WithServerHostName(currentStateData.DbServerName)
                    .WithServerInstanceName("SIDEXIS_SQL")
                    .WithServerPort(portToUse)
                    .WithMasterDatabaseName()
                    .WithUseIntegratedSecurity(currentStateData.UseIntegratedSecurityCredentials)
                    .WithUserName(currentStateData.SeedUserName)
                    .WithPassword(currentStateData.SeedPassword).Build();

                // Unlike the descriptor, the request carries DbServerPort unconditionally. It also
                // carries the authorization users, the target package and version ids, whether
                // this is a first installation, and the server job id.
                var response = await AsyncJobManager.ExecuteTransitionStepAsync(
                    ctx.TransitionStepProvider.ProvideTransitionStep(
                    Keys.TransitionStepKey.Database,
                    () => new DatabaseServerValidationRequest(
                            currentStateData,
                            targetStep,
                            masterDatabaseDescriptor,
                            currentStateData.DbServerPort,
                            currentStateData.AuthorizationUserList,
                            model.VersionInfo.TargetVersionDescriptor.PackageId,
                            model.VersionInfo.TargetVersionDescriptor.VersionId,
                            model.ProvisioningMode == ProvisioningMode.FirstInstallation,
                            model.ServerJobId),
                        jsd => ctx.WizardLocalizedInfoProvider.NotifyWhenTransitionStepStarting(jsd, ctx.CurrentlyActiveWizardStepViewModel),
                        (jsd, rsp) => ContinueLeavingWhenDatabaseServerValidationDone(ctx, jsd, rsp)));

                // A failed validation keeps the wizard on this step and returns the error
                // descriptor.
                if (!response.Succeeded)
                {
                    return new StepRedirectionInfo(
                        isWizardStepRedirected: false,
                        new Response
                        {
                            Succeeded = response.Succeeded,
                            ErrorDescriptor = response.ErrorDescriptor,
                        });
                }

                // Reads the step key from the request echoed back in the transition result. Only
                // MediaShare triggers a redirect here.
                var isMigrationMediaShareFallbackRequired = response.GetResult().Request.WizardStep.Key == WizardStepKeys.MediaShare;

                if (isMigrationMediaShareFallbackRequired)
                {
                    // The media share step's response becomes the result, marked as redirected.
                    var mediaShareResponse = await ctx.WizardStepController.ContinueExecutionWithStep(WizardStepKeys.MediaShare);
                    return new StepRedirectionInfo(true, mediaShareResponse);
                }

                // Any other key reports success without redirection.
                return new StepRedirectionInfo(false, new Response { Succeeded = true });
            }

            // Reached only when the target is Welcome.
            model.UpdateModel(currentStateData);
            return await Task.FromResult(new StepRedirectionInfo(false, new Response { Succeeded = true }));
        }

        /// <summary>
        /// Completion callback for database validation. User-facing messages are collected in
        /// errorMessages and attached to the response passed to the done notification in finally,
        /// on every path.
        /// </summary>
        private static void ContinueLeavingWhenDatabaseServerValidationDone(WizardStepExecutionContext<LegacyServerProvisioningModel> ctx, JobStepDescriptor stepDescriptor, IResponse<TransitionResponseData> stepResponse)
        {
            var errorMessages = new List<string>();
            var wvm = ctx.CurrentlyActiveWizardStepViewModel;

            try
            {
                Assertion.NotNull(stepResponse, () => stepResponse);

                // A missing result ends early; the done notification still runs, with no messages
                // added.
                if (stepResponse.GetResult() == null)
                {
                    return;
                }

                var responseData = stepResponse.GetTransitionResponseData<DatabaseServerValidationResponseData>();

                // The response data is asserted before any of its fields are read.
                responseData.Assert();

                if (!stepResponse.Succeeded)
                {
                    // On failure the model is not changed; only error messages are produced.
                    ReportDatabaseServerValidationErrorResult(stepResponse, responseData, errorMessages);
                }
                else
                {
                    // The state data travelling inside the request is cast back and stored in the
                    // model only on success.
                    var preRequisitesCurrentStateData = responseData.Request.StateData.CastTo<DatabaseStateData>();
                    ctx.WizardStateData.UpdateModel(preRequisitesCurrentStateData);
                }
            }
            finally
            {
                ctx.WizardLocalizedInfoProvider.NotifyWhenTransitionStepDone(stepDescriptor, wvm, stepResponse.AppendError(errorMessages));
            }
        }

        /// <summary>
        /// Checks failure causes in a fixed priority order and reports only the first that holds.
        /// Each message is appended both to the response and to the user list. For example, an
        /// unreachable server that also lists unknown accounts yields only the unreachable message.
        /// If no condition holds, nothing is added.
        /// </summary>
        private static void ReportDatabaseServerValidationErrorResult(
            IResponse<TransitionResponseData> stepResponse,
            DatabaseServerValidationResponseData responseData,
            ICollection<string> userErrorMessages)
        {
            if (!responseData.IsSqlServerReachable)
            {
                string errorMessage = Resources.StepDatabaseServerErrorUnreachableServer;
                stepResponse.AppendError(errorMessage);
                userErrorMessages.Add(errorMessage);
                return;
            }

            // A non-blank invalid name means the instance found differs from the expected one.
            if (!string.IsNullOrWhiteSpace(responseData.InvalidInstanceName))
            {
                // The format arguments are the expected name first, then the invalid one.
                string errorMessage = string.Format(
                    Resources.StepDatabaseServerErrorInvalidInstanceName,
                    responseData.ExpectedInstanceName,
                    responseData.InvalidInstanceName);
                stepResponse.AppendError(errorMessage);
                userErrorMessages.Add(errorMessage);
                return;
            }

            if (!responseData.SpecifiedUserIsSysAdmin)
            {
                // The message depends on whether the check used integrated security or the
                // specified user.
                string errorMessage = responseData.IntegratedSecurityUsed
                    ? Resources.StepDatabaseServerErrorCurrentWindowsUserHasNoDbSysadminRights
                    : Resources.StepDatabaseServerErrorSpecifiedUserHasNoDbSysadminRights;
                stepResponse.AppendError(errorMessage);
                userErrorMessages.Add(errorMessage);
                return;
            }

            if (responseData.InvalidUserAccounts.Any())
            {
                // The unknown accounts are joined with commas inside quotes; accounts a and b give
                // the resource text followed by 'a,b'.
                string errorMessage = Resources.StepDatabaseServerErrorUnknownAccounts + " '" + string.Join(",", responseData.InvalidUserAccounts) + "'";
                stepResponse.AppendError(errorMessage);
                userErrorMessages.Add(errorMessage);
                return;
            }

            if (responseData.TargetDatabaseAlreadyContainsProvisioningJobDescriptors.Any())
            {
                // Each conflicting job descriptor becomes one line showing its Id, Version and
                // DbServer, and the lines are joined with newlines into the format argument.
                string errorMessage = string.Format(Resources.StepDatabaseServerErrorTargetDatabaseAlreadyInUseByOtherSidexisInstallation,
                    string.Join(Environment.NewLine, responseData.TargetDatabaseAlreadyContainsProvisioningJobDescriptors
                    .Select(x => $"ID={x.Id} - Version={x.Version} - Server={x.DbServer}")));
                stepResponse.AppendError(errorMessage);
                userErrorMessages.Add(errorMessage);
                return;
            }
        }

        /// <summary>
        /// Validation runs only when the wizard arrives from the database backup step. In that case
        /// the view model is filled by ContinueEnteringWhenMediaShareValidationDone. From any other
        /// source the state is loaded directly.
        /// </summary>
        public static async Task<Response> EnterMediaShareStep(WizardStepExecutionContext<LegacyServerProvisioningModel> ctx, Func<IStateData> acquireStateData, WizardStepDescriptor sourceStepDescriptor)
        {
            Assertion.NotNull(acquireStateData, () => acquireStateData);

            if (sourceStepDescriptor.Key == WizardStepKeys.DatabaseBackup)
            {
                var currentStateData = acquireStateData().CastTo<MediaShareStateData>();

                // Both the normal and the secure share are validated, each with the same required
                // free disk space from the model and its option derived from its UNC path.
                var response = await AsyncJobManager.ExecuteTransitionStepAsync(
                    ctx.TransitionStepProvider.ProvideTransitionStep(
                    Keys.TransitionStepKey.MediaShare,
                    () => new MediaShareValidationRequest(
                        currentStateData,
                        sourceStepDescriptor,
                        new MediaShareValidationRequestItem(
                            MediaShareOptionConverter.ToMediaShareOption(currentStateData.MediaShare.UncPath),
                            currentStateData.MediaShare,
                            ctx.WizardStateData.MediaShareRequiredFreeDiskSpace),
                        new MediaShareValidationRequestItem(
                            MediaShareOptionConverter.ToMediaShareOption(currentStateData.SecureMediaShare.UncPath),
                            currentStateData.SecureMediaShare,
                            ctx.WizardStateData.MediaShareRequiredFreeDiskSpace),
                        ctx.WizardStateData.MediaShareFolderValidationInfo),
                        jsd => ctx.WizardLocalizedInfoProvider.NotifyWhenTransitionStepStarting(jsd, ctx.CurrentlyActiveWizardStepViewModel),
                        (jsd, rsp) => ContinueEnteringWhenMediaShareValidationDone(ctx, jsd, rsp)));

                // As with the welcome step, only the success flag and error descriptor are
                // returned.
                return new Response { Succeeded = response.Succeeded, ErrorDescriptor = response.ErrorDescriptor };
            }

            ctx.CurrentlyActiveWizardStepViewModel.SetStateData(acquireStateData());

            return await Task.FromResult(new Response { Succeeded = true });
        }

        /// <summary>
        /// Completion callback for media share validation on entry. A failed job changes nothing. A
        /// completed one always puts the returned state into the view model, but writes it to the
        /// model only when IsValid is true.
        /// </summary>
        public static void ContinueEnteringWhenMediaShareValidationDone(WizardStepExecutionContext<LegacyServerProvisioningModel> ctx, JobStepDescriptor stepDescriptor, IResponse<TransitionResponseData> response)
        {
            try
            {
                Assertion.NotNull(response, () => response);

                if (!response.Succeeded)
                {
                    return;
                }

                var responseData = response.GetTransitionResponseData<MediaShareValidationResponseData>();
                responseData.Assert();

                var preRequisitesCurrentStateData = responseData.Request.StateData.CastTo<MediaShareStateData>();
                // Done before the validity check, so an invalid result is still shown in the view
                // model.
                ctx.CurrentlyActiveWizardStepViewModel.SetStateData(preRequisitesCurrentStateData);

                if (!responseData.IsValid)
                {
                    return;
                }

                ctx.WizardStateData.UpdateModel(preRequisitesCurrentStateData);
            }
            finally
            {
                // Sent on every path, including early returns.
                ctx.WizardLocalizedInfoProvider.NotifyWhenTransitionStepDone(stepDescriptor, ctx.CurrentlyActiveWizardStepViewModel, response);
            }
        }

        /// <summary>
        /// Going back to Database skips validation and saves the state. Other targets validate both
        /// shares, then branch on the step key echoed in the result. CerecWarning goes to the
        /// CerecWarning step only when a CEREC folder was found in XgMigration mode, otherwise to
        /// DatabaseBackup. Database goes to Database, and any other key continues without
        /// redirection.
        /// </summary>
        public static async Task<StepRedirectionInfo> LeaveMediaShareStep(WizardStepExecutionContext<LegacyServerProvisioningModel> ctx, WizardStepDescriptor targetStep)
        {
            var currentStateData = ctx.CurrentlyActiveWizardStepViewModel.GetStateData().CastTo<MediaShareStateData>();
            var wizardStateData = ctx.WizardStateData;

            if (targetStep.Key != WizardStepKeys.Database)
            {
                var response = await AsyncJobManager.ExecuteTransitionStepAsync(
                    ctx.TransitionStepProvider.ProvideTransitionStep(
                    Keys.TransitionStepKey.MediaShare,
                    () => new MediaShareValidationRequest(
                        currentStateData,
                        targetStep,
                        new MediaShareValidationRequestItem(
                            MediaShareOptionConverter.ToMediaShareOption(currentStateData.MediaShare.UncPath),
                            currentStateData.MediaShare,
                            ctx.WizardStateData.MediaShareRequiredFreeDiskSpace),
                        new MediaShareValidationRequestItem(
                            MediaShareOptionConverter.ToMediaShareOption(currentStateData.SecureMediaShare.UncPath),
                            currentStateData.SecureMediaShare,
                            ctx.WizardStateData.MediaShareRequiredFreeDiskSpace),
                        ctx.WizardStateData.MediaShareFolderValidationInfo),
                        jsd => ctx.WizardLocalizedInfoProvider.NotifyWhenTransitionStepStarting(jsd, ctx.CurrentlyActiveWizardStepViewModel),
                        (jsd, rsp) => ContinueLeavingWhenMediaShareValidationDone(ctx, jsd, rsp)));

                // A failed validation keeps the wizard on this step.
                if (!response.Succeeded)
                {
                    return new StepRedirectionInfo(
                        isWizardStepRedirected: false,
                        new Response
                        {
                            Succeeded = response.Succeeded,
                            ErrorDescriptor = response.ErrorDescriptor,
                        });
                }

                var isFallbackToMigrationStepRequired = response.GetResult().Request.WizardStep.Key == WizardStepKeys.CerecWarning;

                if (isFallbackToMigrationStepRequired)
                {
                    // CerecFolderFound is written only by
                    // ContinueLeavingWhenMediaShareValidationDone, and only for a valid result.
                    if (wizardStateData.CerecFolderFound && wizardStateData.ProvisioningMode == ProvisioningMode.XgMigration)
                    {
                        var cerecMigrationResponse = await ctx.WizardStepController.ContinueExecutionWithStep(WizardStepKeys.CerecWarning);
                        return new StepRedirectionInfo(true, cerecMigrationResponse);
                    }
                    else
                    {
                        var databaseBackupResponse = await ctx.WizardStepController.ContinueExecutionWithStep(WizardStepKeys.DatabaseBackup);
                        return new StepRedirectionInfo(true, databaseBackupResponse);
                    }
                }
                else
                {
                    var isFallbackToDatabaseStep = response.GetResult().Request.WizardStep.Key == WizardStepKeys.Database;

                    if (isFallbackToDatabaseStep)
                    {
                        var databaseResponse = await ctx.WizardStepController.ContinueExecutionWithStep(WizardStepKeys.Database);
                        return new StepRedirectionInfo(true, databaseResponse);
                    }
                    else
                    {
                        return new StepRedirectionInfo(false, new Response { Succeeded = true });
                    }
                }
            }

            // Reached only when the target is Database.
            ctx.WizardStateData.UpdateModel(currentStateData);
            return await Task.FromResult(new StepRedirectionInfo(false, new Response { Succeeded = true }));
        }

        /// <summary>
        /// Completion callback for media share validation on leave. An invalid result only
        /// refreshes the view model. A valid result records CerecFolderFound and then saves the
        /// state into the model.
        /// </summary>
        private static void ContinueLeavingWhenMediaShareValidationDone(WizardStepExecutionContext<LegacyServerProvisioningModel> ctx, JobStepDescriptor stepDescriptor, IResponse<TransitionResponseData> stepResponse)
        {
            try
            {
                Assertion.NotNull(stepResponse, () => stepResponse);

                if (!stepResponse.Succeeded)
                {
                    return;
                }

                var responseData = stepResponse.GetTransitionResponseData<MediaShareValidationResponseData>();
                responseData.Assert();

                var preRequisitesCurrentStateData = responseData.Request.StateData.CastTo<MediaShareStateData>();

                if (!responseData.IsValid)
                {
                    ctx.CurrentlyActiveWizardStepViewModel.SetStateData(preRequisitesCurrentStateData);
                    return;
                }

                var wizardStateData = ctx.WizardStateData;

                // Set before UpdateModel so the model holds the folder flag from this validation.
                wizardStateData.CerecFolderFound = responseData.CerecFolderFound;

                wizardStateData.UpdateModel(preRequisitesCurrentStateData);
            }
            finally
            {
                ctx.WizardLocalizedInfoProvider.NotifyWhenTransitionStepDone(stepDescriptor, ctx.CurrentlyActiveWizardStepViewModel, stepResponse);
            }
        }

        /// <summary>
        /// Always saves the backup state first. When not a first installation, a move toward
        /// ImportDemoData is sent to Summary instead. In any mode, a move toward CerecWarning is
        /// sent to MediaShare instead. The checks run in this order, and any other target continues
        /// without redirection.
        /// </summary>
        public static async Task<StepRedirectionInfo> LeaveDatabaseBackupStep(WizardStepExecutionContext<LegacyServerProvisioningModel> ctx, WizardStepDescriptor targetStep)
        {
            var stateData = ctx.CurrentlyActiveWizardStepViewModel.GetStateData().CastTo<DatabaseBackupStateData>();
            var model = ctx.WizardStateData;
            model.UpdateModel(stateData);

            if (model.ProvisioningMode != ProvisioningMode.FirstInstallation && targetStep.Key == WizardStepKeys.ImportDemoData)
            {
                var response = await ctx.WizardStepController.ContinueExecutionWithStep(WizardStepKeys.Summary);
                return new StepRedirectionInfo(true, response);
            }

            if (targetStep.Key == WizardStepKeys.CerecWarning)
            {
                var response = await ctx.WizardStepController.ContinueExecutionWithStep(WizardStepKeys.MediaShare);
                return new StepRedirectionInfo(true, response);
            }

            return await Task.FromResult(new StepRedirectionInfo(false, new Response { Succeeded = true }));
        }
    }
}
