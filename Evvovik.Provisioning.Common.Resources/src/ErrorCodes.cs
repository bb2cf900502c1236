namespace Evvovik.Provisioning.Common.Resources
{
    /// <summary>
    /// The component code of the provisioning's error descriptors.
    /// </summary>
    public static class ModuleName
    {
        public const int Provisioning = 100;
    }

    /// <summary>
    /// The error codes of the provisioning's error descriptors; each names the message resource that tells the user.
    /// </summary>
    public static class ResourceId
    {
        public const int OperationNotSupported = 1;
        public const int RequestFailed = 2;
        public const int MigrationNotRequired = 3;
        public const int UnableToUpdate = 4;
        public const int ModelUpdateFailed = 5;
    }
}
