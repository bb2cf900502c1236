using System.Globalization;
using System.Resources;

namespace Evvovik.Provisioning.Common.Resources.Properties
{
    /// <summary>
    /// The provisioning texts, read from Resources.resx for the current UI culture.
    /// </summary>
    public class Resources
    {
        private static ResourceManager _resourceManager;

        internal Resources()
        {
        }

        public static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("Evvovik.Provisioning.Common.Resources.Properties.Resources", typeof(Resources).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string Certificates => ResourceManager.GetString("Certificates", Culture);

        public static string MessageLanmanServerParameterInvalid => ResourceManager.GetString("MessageLanmanServerParameterInvalid", Culture);

        public static string MessageRebootRequired => ResourceManager.GetString("MessageRebootRequired", Culture);

        public static string MessageRetrieveClientPrerequisitesCompleteServerProvisioningFirst => ResourceManager.GetString("MessageRetrieveClientPrerequisitesCompleteServerProvisioningFirst", Culture);

        public static string MessageRetrieveClientPrerequisitesRunClientSetupFirst => ResourceManager.GetString("MessageRetrieveClientPrerequisitesRunClientSetupFirst", Culture);

        public static string MessageRetrieveClientPrerequisitesRunMigrateWizardFirst => ResourceManager.GetString("MessageRetrieveClientPrerequisitesRunMigrateWizardFirst", Culture);

        public static string MessageRetrieveClientPrerequisitesWizardCannotRun => ResourceManager.GetString("MessageRetrieveClientPrerequisitesWizardCannotRun", Culture);

        public static string MessageRetrievePrerequisitesDetermineS4Failed => ResourceManager.GetString("MessageRetrievePrerequisitesDetermineS4Failed", Culture);

        public static string MessageRetrievePrerequisitesDetermineXgFailed => ResourceManager.GetString("MessageRetrievePrerequisitesDetermineXgFailed", Culture);

        public static string MessageRetrievePrerequisitesNoClientProvisioningRecord => ResourceManager.GetString("MessageRetrievePrerequisitesNoClientProvisioningRecord", Culture);

        public static string MessageRetrievePrerequisitesNoServerProvisioningRecord => ResourceManager.GetString("MessageRetrievePrerequisitesNoServerProvisioningRecord", Culture);

        public static string MessageRetrievePrerequisitesUnsupportedDatabaseSystem => ResourceManager.GetString("MessageRetrievePrerequisitesUnsupportedDatabaseSystem", Culture);

        public static string MessageRetrievePrerequisitesUnsupportedPreviousVersion => ResourceManager.GetString("MessageRetrievePrerequisitesUnsupportedPreviousVersion", Culture);

        public static string MessageRetrieveServerPrerequisitesRunServerSetupFirst => ResourceManager.GetString("MessageRetrieveServerPrerequisitesRunServerSetupFirst", Culture);

        public static string MessageRetrieveServerPrerequisitesWizardCannotRun => ResourceManager.GetString("MessageRetrieveServerPrerequisitesWizardCannotRun", Culture);

        public static string Properties => ResourceManager.GetString("Properties", Culture);

        public static string ProvisioningStepAdjustDuplicatePatientsCommandDescription => ResourceManager.GetString("ProvisioningStepAdjustDuplicatePatientsCommandDescription", Culture);

        public static string ProvisioningStepAdjustS4ServerFirewallRulesDescription => ResourceManager.GetString("ProvisioningStepAdjustS4ServerFirewallRulesDescription", Culture);

        public static string ProvisioningStepAdjustSqlServerFirewallRulesDescription => ResourceManager.GetString("ProvisioningStepAdjustSqlServerFirewallRulesDescription", Culture);

        public static string ProvisioningStepApplicationServicesUrlReservationDescription => ResourceManager.GetString("ProvisioningStepApplicationServicesUrlReservationDescription", Culture);

        public static string ProvisioningStepClientComRegistrationDescription => ResourceManager.GetString("ProvisioningStepClientComRegistrationDescription", Culture);

        public static string ProvisioningStepClientComUnregistrationDescription => ResourceManager.GetString("ProvisioningStepClientComUnregistrationDescription", Culture);

        public static string ProvisioningStepClientConfigurationFileDescription => ResourceManager.GetString("ProvisioningStepClientConfigurationFileDescription", Culture);

        public static string ProvisioningStepComRegistrationDescription => ResourceManager.GetString("ProvisioningStepComRegistrationDescription", Culture);

        public static string ProvisioningStepComUnregistrationDescription => ResourceManager.GetString("ProvisioningStepComUnregistrationDescription", Culture);

        public static string ProvisioningStepConfigurationFileDescription => ResourceManager.GetString("ProvisioningStepConfigurationFileDescription", Culture);

        public static string ProvisioningStepCreateDatabaseDescription => ResourceManager.GetString("ProvisioningStepCreateDatabaseDescription", Culture);

        public static string ProvisioningStepCreateLegacyDatabaseDescription => ResourceManager.GetString("ProvisioningStepCreateLegacyDatabaseDescription", Culture);

        public static string ProvisioningStepCreateOrReplaceSqlServerBackupShareDescription => ResourceManager.GetString("ProvisioningStepCreateOrReplaceSqlServerBackupShareDescription", Culture);

        public static string ProvisioningStepCreateS4DatabaseDescription => ResourceManager.GetString("ProvisioningStepCreateS4DatabaseDescription", Culture);

        public static string ProvisioningStepDBMigrationDescription => ResourceManager.GetString("ProvisioningStepDBMigrationDescription", Culture);

        public static string ProvisioningStepDbCleanupDescription => ResourceManager.GetString("ProvisioningStepDbCleanupDescription", Culture);

        public static string ProvisioningStepDbMaintenanceDescription => ResourceManager.GetString("ProvisioningStepDbMaintenanceDescription", Culture);

        public static string ProvisioningStepDeleteApplicationServicesUrlReservationDescription => ResourceManager.GetString("ProvisioningStepDeleteApplicationServicesUrlReservationDescription", Culture);

        public static string ProvisioningStepDeleteClientJobDataDescription => ResourceManager.GetString("ProvisioningStepDeleteClientJobDataDescription", Culture);

        public static string ProvisioningStepDeleteFirewallDescription => ResourceManager.GetString("ProvisioningStepDeleteFirewallDescription", Culture);

        public static string ProvisioningStepDeleteOdbcDatasourceDescription => ResourceManager.GetString("ProvisioningStepDeleteOdbcDatasourceDescription", Culture);

        public static string ProvisioningStepDeleteS4ServerFirewallDescription => ResourceManager.GetString("ProvisioningStepDeleteS4ServerFirewallDescription", Culture);

        public static string ProvisioningStepDeleteSecuredAppServicesUrlReservationDescription => ResourceManager.GetString("ProvisioningStepDeleteSecuredAppServicesUrlReservationDescription", Culture);

        public static string ProvisioningStepDeleteServerJobDataDescription => ResourceManager.GetString("ProvisioningStepDeleteServerJobDataDescription", Culture);

        public static string ProvisioningStepDeleteSqlServerBackupDescription => ResourceManager.GetString("ProvisioningStepDeleteSqlServerBackupDescription", Culture);

        public static string ProvisioningStepDeleteSqlServerBackupShareDescription => ResourceManager.GetString("ProvisioningStepDeleteSqlServerBackupShareDescription", Culture);

        public static string ProvisioningStepDeleteSqlServerFirewallDescription => ResourceManager.GetString("ProvisioningStepDeleteSqlServerFirewallDescription", Culture);

        public static string ProvisioningStepDeleteWindowsServiceDescription => ResourceManager.GetString("ProvisioningStepDeleteWindowsServiceDescription", Culture);

        public static string ProvisioningStepDeleteWindowsUserDescription => ResourceManager.GetString("ProvisioningStepDeleteWindowsUserDescription", Culture);

        public static string ProvisioningStepDeployViewerSetupDescription => ResourceManager.GetString("ProvisioningStepDeployViewerSetupDescription", Culture);

        public static string ProvisioningStepDoneErrorFormatPattern => ResourceManager.GetString("ProvisioningStepDoneErrorFormatPattern", Culture);

        public static string ProvisioningStepDoneSuccessFormatPattern => ResourceManager.GetString("ProvisioningStepDoneSuccessFormatPattern", Culture);

        public static string ProvisioningStepFirewallDescription => ResourceManager.GetString("ProvisioningStepFirewallDescription", Culture);

        public static string ProvisioningStepGeneratePreviewsDescription => ResourceManager.GetString("ProvisioningStepGeneratePreviewsDescription", Culture);

        public static string ProvisioningStepHibernateAdminConfigurationDescription => ResourceManager.GetString("ProvisioningStepHibernateAdminConfigurationDescription", Culture);

        public static string ProvisioningStepHibernateConfigurationDescription => ResourceManager.GetString("ProvisioningStepHibernateConfigurationDescription", Culture);

        public static string ProvisioningStepHibernateUserConfigurationDescription => ResourceManager.GetString("ProvisioningStepHibernateUserConfigurationDescription", Culture);

        public static string ProvisioningStepImportDemoDataDescription => ResourceManager.GetString("ProvisioningStepImportDemoDataDescription", Culture);

        public static string ProvisioningStepInstallCertificateDescription => ResourceManager.GetString("ProvisioningStepInstallCertificateDescription", Culture);

        public static string ProvisioningStepLegacyConfigurationFileDescription => ResourceManager.GetString("ProvisioningStepLegacyConfigurationFileDescription", Culture);

        public static string ProvisioningStepLegacyFolderPermissionDescription => ResourceManager.GetString("ProvisioningStepLegacyFolderPermissionDescription", Culture);

        public static string ProvisioningStepLocalSqlServerInstanceTcpPortAdjustmentDescription => ResourceManager.GetString("ProvisioningStepLocalSqlServerInstanceTcpPortAdjustmentDescription", Culture);

        public static string ProvisioningStepMediaShareDescription => ResourceManager.GetString("ProvisioningStepMediaShareDescription", Culture);

        public static string ProvisioningStepOdbcDatasourceDescription => ResourceManager.GetString("ProvisioningStepOdbcDatasourceDescription", Culture);

        public static string ProvisioningStepPersistClientJobDataDescription => ResourceManager.GetString("ProvisioningStepPersistClientJobDataDescription", Culture);

        public static string ProvisioningStepPersistMigrationStartetDescription => ResourceManager.GetString("ProvisioningStepPersistMigrationStartetDescription", Culture);

        public static string ProvisioningStepPersistMigrationStatusDescription => ResourceManager.GetString("ProvisioningStepPersistMigrationStatusDescription", Culture);

        public static string ProvisioningStepPersistServerJobDataDescription => ResourceManager.GetString("ProvisioningStepPersistServerJobDataDescription", Culture);

        public static string ProvisioningStepPopulateDatabaseDescription => ResourceManager.GetString("ProvisioningStepPopulateDatabaseDescription", Culture);

        public static string ProvisioningStepPopulateLegacyDatabaseDescription => ResourceManager.GetString("ProvisioningStepPopulateLegacyDatabaseDescription", Culture);

        public static string ProvisioningStepPopulateMediaShareDescription => ResourceManager.GetString("ProvisioningStepPopulateMediaShareDescription", Culture);

        public static string ProvisioningStepRabbitMQClientConfigurationDescription => ResourceManager.GetString("ProvisioningStepRabbitMQClientConfigurationDescription", Culture);

        public static string ProvisioningStepRabbitMQServerConfigurationDescription => ResourceManager.GetString("ProvisioningStepRabbitMQServerConfigurationDescription", Culture);

        public static string ProvisioningStepRegisterLegacyClientStationDescription => ResourceManager.GetString("ProvisioningStepRegisterLegacyClientStationDescription", Culture);

        public static string ProvisioningStepRegisterLegacyServerStationDescription => ResourceManager.GetString("ProvisioningStepRegisterLegacyServerStationDescription", Culture);

        public static string ProvisioningStepRegisterLegacyStationDescription => ResourceManager.GetString("ProvisioningStepRegisterLegacyStationDescription", Culture);

        public static string ProvisioningStepRestartWindowsServiceDescription => ResourceManager.GetString("ProvisioningStepRestartWindowsServiceDescription", Culture);

        public static string ProvisioningStepRestoreLegacyFolderDescription => ResourceManager.GetString("ProvisioningStepRestoreLegacyFolderDescription", Culture);

        public static string ProvisioningStepRunDicomRmDescription => ResourceManager.GetString("ProvisioningStepRunDicomRmDescription", Culture);

        public static string ProvisioningStepRunWrapAndGoMsiDescription => ResourceManager.GetString("ProvisioningStepRunWrapAndGoMsiDescription", Culture);

        public static string ProvisioningStepS4AdminUserConfiguration => ResourceManager.GetString("ProvisioningStepS4AdminUserConfiguration", Culture);

        public static string ProvisioningStepSaveRegistrationDescription => ResourceManager.GetString("ProvisioningStepSaveRegistrationDescription", Culture);

        public static string ProvisioningStepServerCleanupDescription => ResourceManager.GetString("ProvisioningStepServerCleanupDescription", Culture);

        public static string ProvisioningStepServerComRegistrationDescription => ResourceManager.GetString("ProvisioningStepServerComRegistrationDescription", Culture);

        public static string ProvisioningStepServerComUnregistrationDescription => ResourceManager.GetString("ProvisioningStepServerComUnregistrationDescription", Culture);

        public static string ProvisioningStepServerConfigurationFileDescription => ResourceManager.GetString("ProvisioningStepServerConfigurationFileDescription", Culture);

        public static string ProvisioningStepSidexisFolderPermisionDescription => ResourceManager.GetString("ProvisioningStepSidexisFolderPermisionDescription", Culture);

        public static string ProvisioningStepSqlServerBackupDescription => ResourceManager.GetString("ProvisioningStepSqlServerBackupDescription", Culture);

        public static string ProvisioningStepSqlServerLoginAdjustmentDescription => ResourceManager.GetString("ProvisioningStepSqlServerLoginAdjustmentDescription", Culture);

        public static string ProvisioningStepSqlServerSaLoginAdjustmentDescription => ResourceManager.GetString("ProvisioningStepSqlServerSaLoginAdjustmentDescription", Culture);

        public static string ProvisioningStepStartExistingLocalSidexisSqlInstanceDescription => ResourceManager.GetString("ProvisioningStepStartExistingLocalSidexisSqlInstanceDescription", Culture);

        public static string ProvisioningStepStartingFormatPattern => ResourceManager.GetString("ProvisioningStepStartingFormatPattern", Culture);

        public static string ProvisioningStepStopWindowsServiceDescription => ResourceManager.GetString("ProvisioningStepStopWindowsServiceDescription", Culture);

        public static string ProvisioningStepUninstallCertificateDescription => ResourceManager.GetString("ProvisioningStepUninstallCertificateDescription", Culture);

        public static string ProvisioningStepUnregisterLegacyClientStationDescription => ResourceManager.GetString("ProvisioningStepUnregisterLegacyClientStationDescription", Culture);

        public static string ProvisioningStepUnregisterLegacyServerStationDescription => ResourceManager.GetString("ProvisioningStepUnregisterLegacyServerStationDescription", Culture);

        public static string ProvisioningStepUnregisterLegacyStationDescription => ResourceManager.GetString("ProvisioningStepUnregisterLegacyStationDescription", Culture);

        public static string ProvisioningStepWindowsServiceDescription => ResourceManager.GetString("ProvisioningStepWindowsServiceDescription", Culture);

        public static string ProvisioningStepWindowsUserDescription => ResourceManager.GetString("ProvisioningStepWindowsUserDescription", Culture);

        public static string ProvisioningStepWriteDeploymentShareRegistryValueDescription => ResourceManager.GetString("ProvisioningStepWriteDeploymentShareRegistryValueDescription", Culture);

        public static string ProvisioningStepWriteServiceDiscoveryFileDescription => ResourceManager.GetString("ProvisioningStepWriteServiceDiscoveryFileDescription", Culture);

        public static string ProvisioningStepXgClientConfigurationMigrationDescription => ResourceManager.GetString("ProvisioningStepXgClientConfigurationMigrationDescription", Culture);

        public static string ProvisioningStepXgServerConfigurationMigrationDescription => ResourceManager.GetString("ProvisioningStepXgServerConfigurationMigrationDescription", Culture);

        public static string ProvisioningStepXgVirtualizationDescription => ResourceManager.GetString("ProvisioningStepXgVirtualizationDescription", Culture);

        public static string StepDatabaseBackupDescription => ResourceManager.GetString("StepDatabaseBackupDescription", Culture);

        public static string StepDatabaseServerErrorCurrentWindowsUserHasNoDbSysadminRights => ResourceManager.GetString("StepDatabaseServerErrorCurrentWindowsUserHasNoDbSysadminRights", Culture);

        public static string StepDatabaseServerErrorDuplicateNewUserName => ResourceManager.GetString("StepDatabaseServerErrorDuplicateNewUserName", Culture);

        public static string StepDatabaseServerErrorIPAdressNotAllowed => ResourceManager.GetString("StepDatabaseServerErrorIPAdressNotAllowed", Culture);

        public static string StepDatabaseServerErrorInvalidInstanceName => ResourceManager.GetString("StepDatabaseServerErrorInvalidInstanceName", Culture);

        public static string StepDatabaseServerErrorInvalidNewUserName => ResourceManager.GetString("StepDatabaseServerErrorInvalidNewUserName", Culture);

        public static string StepDatabaseServerErrorInvalidSeedPassword => ResourceManager.GetString("StepDatabaseServerErrorInvalidSeedPassword", Culture);

        public static string StepDatabaseServerErrorInvalidSeedUserName => ResourceManager.GetString("StepDatabaseServerErrorInvalidSeedUserName", Culture);

        public static string StepDatabaseServerErrorInvalidServerName => ResourceManager.GetString("StepDatabaseServerErrorInvalidServerName", Culture);

        public static string StepDatabaseServerErrorInvalidServerPort => ResourceManager.GetString("StepDatabaseServerErrorInvalidServerPort", Culture);

        public static string StepDatabaseServerErrorLocalNotAllowed => ResourceManager.GetString("StepDatabaseServerErrorLocalNotAllowed", Culture);

        public static string StepDatabaseServerErrorNoServerName => ResourceManager.GetString("StepDatabaseServerErrorNoServerName", Culture);

        public static string StepDatabaseServerErrorSpecifiedUserHasNoDbSysadminRights => ResourceManager.GetString("StepDatabaseServerErrorSpecifiedUserHasNoDbSysadminRights", Culture);

        public static string StepDatabaseServerErrorTargetDatabaseAlreadyInUseByOtherSidexisInstallation => ResourceManager.GetString("StepDatabaseServerErrorTargetDatabaseAlreadyInUseByOtherSidexisInstallation", Culture);

        public static string StepDatabaseServerErrorUnknownAccounts => ResourceManager.GetString("StepDatabaseServerErrorUnknownAccounts", Culture);

        public static string StepDatabaseServerErrorUnreachableServer => ResourceManager.GetString("StepDatabaseServerErrorUnreachableServer", Culture);

        public static string StepMediaShareErrorAlreadyInUse => ResourceManager.GetString("StepMediaShareErrorAlreadyInUse", Culture);

        public static string StepMediaShareErrorCannotResolveLocalPathFromUncPath => ResourceManager.GetString("StepMediaShareErrorCannotResolveLocalPathFromUncPath", Culture);

        public static string StepMediaShareErrorExistingSecureMediaShareHasMissingMandatoryData => ResourceManager.GetString("StepMediaShareErrorExistingSecureMediaShareHasMissingMandatoryData", Culture);

        public static string StepMediaShareErrorFolderRequired => ResourceManager.GetString("StepMediaShareErrorFolderRequired", Culture);

        public static string StepMediaShareErrorFreeSpaceLow => ResourceManager.GetString("StepMediaShareErrorFreeSpaceLow", Culture);

        public static string StepMediaShareErrorGetFreeSpaceFailed => ResourceManager.GetString("StepMediaShareErrorGetFreeSpaceFailed", Culture);

        public static string StepMediaShareErrorInternalError => ResourceManager.GetString("StepMediaShareErrorInternalError", Culture);

        public static string StepMediaShareErrorInvalidServerName => ResourceManager.GetString("StepMediaShareErrorInvalidServerName", Culture);

        public static string StepMediaShareErrorLocalPathIsRelative => ResourceManager.GetString("StepMediaShareErrorLocalPathIsRelative", Culture);

        public static string StepMediaShareErrorNotAccessible => ResourceManager.GetString("StepMediaShareErrorNotAccessible", Culture);

        public static string StepMediaShareErrorNotFixedDrive => ResourceManager.GetString("StepMediaShareErrorNotFixedDrive", Culture);

        public static string StepMediaShareErrorNotSpecified => ResourceManager.GetString("StepMediaShareErrorNotSpecified", Culture);

        public static string StepMediaShareErrorPublicAndSecureMediaSharesMustNotPointToTheSameLocation => ResourceManager.GetString("StepMediaShareErrorPublicAndSecureMediaSharesMustNotPointToTheSameLocation", Culture);

        public static string StepMediaShareErrorPublicMediaShareMustNotContainSecurityRelevantData => ResourceManager.GetString("StepMediaShareErrorPublicMediaShareMustNotContainSecurityRelevantData", Culture);

        public static string StepMediaShareErrorRemoteServerNameIsInvalid => ResourceManager.GetString("StepMediaShareErrorRemoteServerNameIsInvalid", Culture);

        public static string StepMediaShareErrorRemoteServerNotSpecified => ResourceManager.GetString("StepMediaShareErrorRemoteServerNotSpecified", Culture);

        public static string StepMediaShareErrorShareNameNotSpecified => ResourceManager.GetString("StepMediaShareErrorShareNameNotSpecified", Culture);

        public static string StepMediaShareLocalPathLabel => ResourceManager.GetString("StepMediaShareLocalPathLabel", Culture);

        public static string StepMediaShareMigrationPathLabel => ResourceManager.GetString("StepMediaShareMigrationPathLabel", Culture);

        public static string StepMediaShareRemotePathLabel => ResourceManager.GetString("StepMediaShareRemotePathLabel", Culture);

        public static string TransitionStepDatabaseServerValidationDescription => ResourceManager.GetString("TransitionStepDatabaseServerValidationDescription", Culture);

        public static string TransitionStepMediaShareValidationDescription => ResourceManager.GetString("TransitionStepMediaShareValidationDescription", Culture);

        public static string TransitionStepRetrieveClientPrerequisitesDescription => ResourceManager.GetString("TransitionStepRetrieveClientPrerequisitesDescription", Culture);

        public static string TransitionStepRetrieveClientUnprovisioningPrerequisitesDescription => ResourceManager.GetString("TransitionStepRetrieveClientUnprovisioningPrerequisitesDescription", Culture);

        public static string TransitionStepRetrieveServerPrerequisitesDescription => ResourceManager.GetString("TransitionStepRetrieveServerPrerequisitesDescription", Culture);

        public static string TransitionStepRetrieveServerUnprovisioningPrerequisitesDescription => ResourceManager.GetString("TransitionStepRetrieveServerUnprovisioningPrerequisitesDescription", Culture);

        public static string Txt_AttentionLocalSaWillBeChangedAutomatically => ResourceManager.GetString("Txt_AttentionLocalSaWillBeChangedAutomatically", Culture);

        public static string Txt_CannotOverwriteAdvancedConfig => ResourceManager.GetString("Txt_CannotOverwriteAdvancedConfig", Culture);

        public static string Txt_ErrorDuringExistingSqlInstanceValidation => ResourceManager.GetString("Txt_ErrorDuringExistingSqlInstanceValidation", Culture);

        public static string Txt_ErrorDuringRemoteShareValidation => ResourceManager.GetString("Txt_ErrorDuringRemoteShareValidation", Culture);

        public static string Txt_ErrorFileDoesNotExist => ResourceManager.GetString("Txt_ErrorFileDoesNotExist", Culture);

        public static string Txt_ErrorSqlDbUserIsNotSysAdmin => ResourceManager.GetString("Txt_ErrorSqlDbUserIsNotSysAdmin", Culture);

        public static string Txt_ErrorUnexpectedSqlBackupXgDatabase => ResourceManager.GetString("Txt_ErrorUnexpectedSqlBackupXgDatabase", Culture);

        public static string Txt_ErrorWrongSqlBackupFileType => ResourceManager.GetString("Txt_ErrorWrongSqlBackupFileType", Culture);

        public static string Txt_ErrorWrongXGSqlBackupVersion => ResourceManager.GetString("Txt_ErrorWrongXGSqlBackupVersion", Culture);

        public static string Txt_InvalidLocalSeedCredentials => ResourceManager.GetString("Txt_InvalidLocalSeedCredentials", Culture);

        public static string Txt_InvalidRemoteSeedCredentials => ResourceManager.GetString("Txt_InvalidRemoteSeedCredentials", Culture);

        public static string Txt_LocalSaWillBeChangedAutomatically => ResourceManager.GetString("Txt_LocalSaWillBeChangedAutomatically", Culture);

        public static string Txt_MandatoryFileDoesNotExist => ResourceManager.GetString("Txt_MandatoryFileDoesNotExist", Culture);

        public static string Txt_OldSaStandardPasswordIsNotAllowed => ResourceManager.GetString("Txt_OldSaStandardPasswordIsNotAllowed", Culture);

        public static string Txt_PasswordMinLengthViolation => ResourceManager.GetString("Txt_PasswordMinLengthViolation", Culture);

        public static string Txt_PleaseChangeSaPwdOnRemoteSqlServer => ResourceManager.GetString("Txt_PleaseChangeSaPwdOnRemoteSqlServer", Culture);

        public static string Txt_PleaseEnsureS4SHasAccess => ResourceManager.GetString("Txt_PleaseEnsureS4SHasAccess", Culture);

        public static string Txt_PleaseSpecifyAValidLocalBackupShareFolder => ResourceManager.GetString("Txt_PleaseSpecifyAValidLocalBackupShareFolder", Culture);

        public static string Txt_PleaseSpecifyAValidLocalBackupShareSubFolder => ResourceManager.GetString("Txt_PleaseSpecifyAValidLocalBackupShareSubFolder", Culture);

        public static string Txt_PleaseSpecifyAValidRemoteBackupShareFolder => ResourceManager.GetString("Txt_PleaseSpecifyAValidRemoteBackupShareFolder", Culture);

        public static string Txt_PleaseSpecifyAValidRemoteSqlServerName => ResourceManager.GetString("Txt_PleaseSpecifyAValidRemoteSqlServerName", Culture);

        public static string Txt_RemoteMediaShare => ResourceManager.GetString("Txt_RemoteMediaShare", Culture);

        public static string Txt_RemoteSecureMediaShare => ResourceManager.GetString("Txt_RemoteSecureMediaShare", Culture);

        public static string Txt_RemoteSqlBackupShare => ResourceManager.GetString("Txt_RemoteSqlBackupShare", Culture);

        public static string Txt_ShareDoesNotExist => ResourceManager.GetString("Txt_ShareDoesNotExist", Culture);

        public static string Txt_SqlInstancePortUsedByOtherInstance => ResourceManager.GetString("Txt_SqlInstancePortUsedByOtherInstance", Culture);

        public static string Txt_SqlInstancePortUsedByOtherProcess => ResourceManager.GetString("Txt_SqlInstancePortUsedByOtherProcess", Culture);

        public static string Txt_Wrong_ErlangVersion_Installed => ResourceManager.GetString("Txt_Wrong_ErlangVersion_Installed", Culture);

        public static string Txt_Wrong_RabbitMq_Version_Installed => ResourceManager.GetString("Txt_Wrong_RabbitMq_Version_Installed", Culture);
    }
}
