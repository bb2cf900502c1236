namespace Evvovik.Sidexis.Business.Common.Contracts.Security
{
    /// <summary>
    /// Permissions. The format of the strings are "app.{minclass}.{function?}.{type}".
    /// </summary>
    public static class Permissions
    {
        /// <summary>
        /// Each value follows the pattern app.{minclass}.{function?}.{type} given above. For
        /// example, "app.environment.workstation.list" has minclass environment, function
        /// workstation and type list, while "app.media.read" has no function segment. MINIMAL
        /// ("app.minimal") carries only the minclass. All values are lower case and dot-separated.
        /// Because the members are const, the compiler copies each string into every assembly that
        /// uses it. Changing a value here therefore does not reach assemblies built earlier until
        /// they are rebuilt. Two constants with the same string could not be told apart once
        /// compared, so a new permission needs a new, distinct value rather than a reused one.
        /// </summary>
        public static class AppServices
        {
            /// <summary>
            /// Minimal permission which is required by most REST services.
            /// </summary>
            public const string MINIMAL = "app.minimal";

            /// <summary>
            /// Required to modify global data model descriptors.
            /// </summary>
            public const string DESCRIPTOR_MODIFY = "app.descriptor.modify";

            /// <summary>
            /// Permission to read a device registration.
            /// </summary>
            public const string DEVICEREGISTRATION_READ = "app.deviceregistration.read";

            /// <summary>
            /// Permission to list device registrations.
            /// </summary>
            public const string DEVICEREGISTRATION_LIST = "app.deviceregistration.list";

            /// <summary>
            /// Permission to create, update or migrate device registrations.
            /// </summary>
            public const string DEVICEREGISTRATION_MODIFY = "app.deviceregistration.modify";

            /// <summary>
            /// Permission to delete a device registrations.
            /// </summary>
            public const string DEVICEREGISTRATION_DELETE = "app.deviceregistration.delete";

            /// <summary>
            /// Permission to migrate device registrations.
            /// </summary>
            public const string DEVICEREGISTRATION_MIGRATE = "app.deviceregistration.migrate";

            /// <summary>
            /// Permission to read entities from other modules in GlobalSync case.
            /// </summary>
            public const string ENTITYSYNC_PARTICIPATE = "app.entitysync.participate";

            /// <summary>
            /// Permission to access the site information.
            /// </summary>
            public const string ENVIRONMENT_SITE_READ = "app.environment.site.read";

            /// <summary>
            /// Permission to access the list of workstations of a site.
            /// </summary>
            public const string ENVIRONMENT_WORKSTATION_LIST = "app.environment.workstation.list";

            /// <summary>
            /// Permission to read a media.
            /// </summary>
            public const string MEDIA_READ = "app.media.read";

            /// <summary>
            /// Permission to list media.
            /// </summary>
            public const string MEDIA_LIST = "app.media.list";

            /// <summary>
            /// Permission to create media.
            /// </summary>
            public const string MEDIA_CREATE = "app.media.create";

            /// <summary>
            /// Permission to attach/detach a media.
            /// </summary>
            public const string MEDIA_ATTACH = "app.media.attach";

            /// <summary>
            /// Permission to update media parameters (view labels).
            /// </summary>
            public const string MEDIA_UPDATE = "app.media.update";

            /// <summary>
            /// Permission to read media quality-check data (overlays, highlighted pixels).
            /// </summary>
            public const string MEDIA_QUALITYCHECK_READ = "app.media.qualitycheck.read";

            /// <summary>
            /// Permission to read a metadata model tree.
            /// </summary>
            public const string METADATA_READ = "app.metadata.read";

            /// <summary>
            /// Permission to store a metadata model tree.
            /// </summary>
            public const string METADATA_MODIFY = "app.metadata.modify";

            /// <summary>
            /// Permission to read an order.
            /// </summary>
            public const string ORDER_READ = "app.order.read";

            /// <summary>
            /// Permission to list orders.
            /// </summary>
            public const string ORDER_LIST = "app.order.list";

            /// <summary>
            /// Permission to create orders.
            /// </summary>
            public const string ORDER_CREATE = "app.order.create";

            /// <summary>
            /// Permission to update orders.
            /// </summary>
            public const string ORDER_UPDATE = "app.order.update";

            /// <summary>
            /// Permission to read analog X-ray packages.
            /// </summary>
            public const string PACKAGE_READ = "app.package.read";

            /// <summary>
            /// Permission to list analog X-ray packages.
            /// </summary>
            public const string PACKAGE_LIST = "app.package.list";

            /// <summary>
            /// Permission to create and update analog X-ray packages.
            /// </summary>
            public const string PACKAGE_MODIFY = "app.package.modify";

            /// <summary>
            /// Permission to delete analog X-ray packages.
            /// </summary>
            public const string PACKAGE_DELETE = "app.package.delete";

            /// <summary>
            /// Permission to read a patient.
            /// </summary>
            public const string PATIENT_READ = "app.patient.read";

            /// <summary>
            /// Permission to list patients.
            /// </summary>
            public const string PATIENT_LIST = "app.patient.list";

            /// <summary>
            /// Permission to create patients.
            /// </summary>
            public const string PATIENT_CREATE = "app.patient.create";

            /// <summary>
            /// Permission to update patients.
            /// </summary>
            public const string PATIENT_UPDATE = "app.patient.update";

            /// <summary>
            /// Permission to delete a patient.
            /// </summary>
            public const string PATIENT_DELETE = "app.patient.delete";

            /// <summary>
            /// Permission to create, update or retrieve personal data (e.g. user settings).
            /// </summary>
            public const string PRIVATESTORAGE_READ = "app.privatestorage.read";

            /// <summary>
            /// Permission to create, update or retrieve shared system data (e.g. global settings).
            /// </summary>
            public const string PRIVATESTORAGE_MODIFY = "app.privatestorage.modify";

            /// <summary>
            /// Permission to delete personal data.
            /// </summary>
            public const string PRIVATESTORAGE_DELETE = "app.privatestorage.delete";

            /// <summary>
            /// Permission to read a settings store.
            /// </summary>
            public const string SETTINGS_READ = "app.settings.read";

            /// <summary>
            /// Permission to change a settings store.
            /// </summary>
            public const string SETTINGS_MODIFY = "app.settings.modify";

            /// <summary>
            /// Permission to retrieve information about a user (e.g. displayname, guid).
            /// </summary>
            public const string USER_LIST = "app.user.list";

            /// <summary>
            /// Permission to retrieve information about a viewset.
            /// </summary>
            public const string VIEWSET_READ = "app.viewset.read";

            /// <summary>
            /// Permission to put viewsets.
            /// </summary>
            public const string VIEWSET_MODIFY = "app.viewset.modify";

            /// <summary>
            /// Permission to delete viewsets.
            /// </summary>
            public const string VIEWSET_DELETE = "app.viewset.delete";

            /// <summary>
            /// Permission to list viewset templates
            /// </summary>
            public const string VIEWSET_TEMPLATE_LIST = "app.viewset.template.list";

            /// <summary>
            /// Permission to manage quality-check hints/overlays (publish, remove, catalogue maintenance).
            /// </summary>
            public const string QUALITYCHECK_MANAGE = "app.qualitycheck.manage";

        }
    }
}
