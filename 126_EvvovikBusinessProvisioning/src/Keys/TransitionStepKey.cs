namespace Evvovik.Business.Provisioning.Keys
{
    /// <summary>
    /// Keys under which the checks between wizard pages are registered. Each key is its own property name via nameof.
    /// </summary>
    public static class TransitionStepKey
    {
        public static string Database
        {
            get { return nameof(Database); }
        }

        public static string MediaShare
        {
            get { return nameof(MediaShare); }
        }

        public static string RetrieveClientPrerequisites
        {
            get { return nameof(RetrieveClientPrerequisites); }
        }

        public static string RetrieveClientUnprovisioningPrerequisites
        {
            get { return nameof(RetrieveClientUnprovisioningPrerequisites); }
        }

        public static string RetrieveServerPrerequisites
        {
            get { return nameof(RetrieveServerPrerequisites); }
        }
    }
}
