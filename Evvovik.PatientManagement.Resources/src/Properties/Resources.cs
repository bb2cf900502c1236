namespace Evvovik.PatientManagement.Resources.Properties
{
    /// <summary>
    ///   Strongly-typed access to the patient management strings of Resources.resx.
    /// </summary>
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Evvovik.PatientManagement.Resources.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AllImages
        {
            get { return ResourceManager.GetString("AllImages", resourceCulture); }
        }

        public static string DefaultMessage
        {
            get { return ResourceManager.GetString("DefaultMessage", resourceCulture); }
        }

        public static string DefaultMessageTitle
        {
            get { return ResourceManager.GetString("DefaultMessageTitle", resourceCulture); }
        }

        public static string DeviceForShortcutNotReadyMessage
        {
            get { return ResourceManager.GetString("DeviceForShortcutNotReadyMessage", resourceCulture); }
        }

        public static string DeviceForShortcutUnavailableMessage
        {
            get { return ResourceManager.GetString("DeviceForShortcutUnavailableMessage", resourceCulture); }
        }

        public static string DoubleEntry
        {
            get { return ResourceManager.GetString("DoubleEntry", resourceCulture); }
        }

        public static string DoubleEntryCardID
        {
            get { return ResourceManager.GetString("DoubleEntryCardID", resourceCulture); }
        }

        public static string DuplicatePatientExceptionMessage
        {
            get { return ResourceManager.GetString("DuplicatePatientExceptionMessage", resourceCulture); }
        }

        public static string EmptyField
        {
            get { return ResourceManager.GetString("EmptyField", resourceCulture); }
        }

        public static string ExposureWorkspaceNavigationCommandTitle
        {
            get { return ResourceManager.GetString("ExposureWorkspaceNavigationCommandTitle", resourceCulture); }
        }

        public static string GFAWarningCardId
        {
            get { return ResourceManager.GetString("GFAWarningCardId", resourceCulture); }
        }

        public static string HelpTitle
        {
            get { return ResourceManager.GetString("HelpTitle", resourceCulture); }
        }

        public static string HipaaCategoryName
        {
            get { return ResourceManager.GetString("HipaaCategoryName", resourceCulture); }
        }

        public static string IDS_DocManDemographicError_CardIdEmpty
        {
            get { return ResourceManager.GetString("IDS_DocManDemographicError_CardIdEmpty", resourceCulture); }
        }

        public static string IDS_DocManDemographicError_FirstNameEmpty
        {
            get { return ResourceManager.GetString("IDS_DocManDemographicError_FirstNameEmpty", resourceCulture); }
        }

        public static string IDS_DocManDemographicError_LastNameEmpty
        {
            get { return ResourceManager.GetString("IDS_DocManDemographicError_LastNameEmpty", resourceCulture); }
        }

        public static string IDS_DocmanDemographicErrBirthdateEmpty
        {
            get { return ResourceManager.GetString("IDS_DocmanDemographicErrBirthdateEmpty", resourceCulture); }
        }

        public static string IDS_DocmanDemographicErrCardIdInUse
        {
            get { return ResourceManager.GetString("IDS_DocmanDemographicErrCardIdInUse", resourceCulture); }
        }

        public static string IDS_DocmanDemographicErrorDuplicatedPatient
        {
            get { return ResourceManager.GetString("IDS_DocmanDemographicErrorDuplicatedPatient", resourceCulture); }
        }

        public static string InfoMessagePatientCannotBeDeregisteredOnDeletion
        {
            get { return ResourceManager.GetString("InfoMessagePatientCannotBeDeregisteredOnDeletion", resourceCulture); }
        }

        public static string InfoMessageTitle
        {
            get { return ResourceManager.GetString("InfoMessageTitle", resourceCulture); }
        }

        public static string InvalidCardIdWithoutSpecialCharacters
        {
            get { return ResourceManager.GetString("InvalidCardIdWithoutSpecialCharacters", resourceCulture); }
        }

        public static string InvalidDate
        {
            get { return ResourceManager.GetString("InvalidDate", resourceCulture); }
        }

        public static string InvalidEntry
        {
            get { return ResourceManager.GetString("InvalidEntry", resourceCulture); }
        }

        public static string LockFailedInfoMessageInformOnRetry
        {
            get { return ResourceManager.GetString("LockFailedInfoMessageInformOnRetry", resourceCulture); }
        }

        public static string LockFailedInfoMessageNoExecutionDueToPatientBeingLocked
        {
            get { return ResourceManager.GetString("LockFailedInfoMessageNoExecutionDueToPatientBeingLocked", resourceCulture); }
        }

        public static string LockFailedInfoMessageNoPatient
        {
            get { return ResourceManager.GetString("LockFailedInfoMessageNoPatient", resourceCulture); }
        }

        public static string MoveMediaPasswordInfoMessage
        {
            get { return ResourceManager.GetString("MoveMediaPasswordInfoMessage", resourceCulture); }
        }

        public static string MoveMediaPasswordQuestion
        {
            get { return ResourceManager.GetString("MoveMediaPasswordQuestion", resourceCulture); }
        }

        public static string MoveMediaPasswordTitle
        {
            get { return ResourceManager.GetString("MoveMediaPasswordTitle", resourceCulture); }
        }

        public static string NoElementExceptPatientImageSelected
        {
            get { return ResourceManager.GetString("NoElementExceptPatientImageSelected", resourceCulture); }
        }

        public static string NoPatientExceptionMessage
        {
            get { return ResourceManager.GetString("NoPatientExceptionMessage", resourceCulture); }
        }

        public static string PatientDeletionNotPossibleTooltip
        {
            get { return ResourceManager.GetString("PatientDeletionNotPossibleTooltip", resourceCulture); }
        }

        public static string PatientEditedAtAnotherStation
        {
            get { return ResourceManager.GetString("PatientEditedAtAnotherStation", resourceCulture); }
        }

        public static string PatientNotFound
        {
            get { return ResourceManager.GetString("PatientNotFound", resourceCulture); }
        }

        public static string PatientSettingsTitle
        {
            get { return ResourceManager.GetString("PatientSettingsTitle", resourceCulture); }
        }

        public static string PatientWithSameDataAlreadyExists
        {
            get { return ResourceManager.GetString("PatientWithSameDataAlreadyExists", resourceCulture); }
        }

        public static string SaveExceptionMessage
        {
            get { return ResourceManager.GetString("SaveExceptionMessage", resourceCulture); }
        }

        public static string Station
        {
            get { return ResourceManager.GetString("Station", resourceCulture); }
        }

        public static string Stations
        {
            get { return ResourceManager.GetString("Stations", resourceCulture); }
        }

        public static string TemplateForShortcutUnavailableMessage
        {
            get { return ResourceManager.GetString("TemplateForShortcutUnavailableMessage", resourceCulture); }
        }

        public static string TimelineNavigationCommandTitle
        {
            get { return ResourceManager.GetString("TimelineNavigationCommandTitle", resourceCulture); }
        }

        public static string UnableToSavePatient
        {
            get { return ResourceManager.GetString("UnableToSavePatient", resourceCulture); }
        }

        public static string WarningMessageOnError
        {
            get { return ResourceManager.GetString("WarningMessageOnError", resourceCulture); }
        }

        public static string WarningMessageTitle
        {
            get { return ResourceManager.GetString("WarningMessageTitle", resourceCulture); }
        }
    }
}
