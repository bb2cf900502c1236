using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    /// <summary>
    /// Checks the database server of the database page: reachable through the master database,
    /// the expected instance, sysadmin rights, the accounts to authorize, and that the target
    /// database is not used by another installation.
    /// </summary>
    public class DatabaseServerValidationRequest : TransitionRequest
    {
        public DatabaseServerValidationRequest(
            IStateData stateData,
            WizardStepDescriptor wizardStep,
            DatabaseDescriptor masterDatabaseDescriptor,
            int serverPort,
            IEnumerable<string> authorizationUserList,
            Guid packageId,
            Guid versionId,
            bool isFirstInstallation,
            Guid serverJobId)
            : base(stateData, wizardStep)
        {
            MasterDatabaseDescriptor = masterDatabaseDescriptor;
            ServerPort = serverPort;
            AuthorizationUserList = authorizationUserList?.ToList() ?? new List<string>();
            PackageId = packageId;
            VersionId = versionId;
            IsFirstInstallation = isFirstInstallation;
            ServerJobId = serverJobId;
        }

        public DatabaseDescriptor MasterDatabaseDescriptor { get; }

        public int ServerPort { get; }

        public List<string> AuthorizationUserList { get; }

        public Guid PackageId { get; }

        public Guid VersionId { get; }

        public bool IsFirstInstallation { get; }

        public Guid ServerJobId { get; }
    }

    /// <summary>
    /// The findings of a database server validation.
    /// </summary>
    public class DatabaseServerValidationResponseData : TransitionResponseData
    {
        public DatabaseServerValidationResponseData(ITransitionRequest request)
            : base(request)
        {
        }

        public bool IsSqlServerReachable { get; set; }

        public string ExpectedInstanceName { get; set; }

        /// <summary>
        /// The instance name found when it is not the expected one; empty otherwise.
        /// </summary>
        public string InvalidInstanceName { get; set; }

        public bool IntegratedSecurityUsed { get; set; }

        public bool SpecifiedUserIsSysAdmin { get; set; }

        public List<string> InvalidUserAccounts { get; set; } = new List<string>();

        public List<ProvisioningJobDescriptor> TargetDatabaseAlreadyContainsProvisioningJobDescriptors { get; set; } = new List<ProvisioningJobDescriptor>();
    }
}
