namespace Evvovik.Business.Provisioning.WizardSteps
{
    /// <summary>
    /// Step keys. These keys do not need to be the same as the type (or type of view model). In theory you could use your own keys. 
    /// </summary>
    public static class WizardStepKeys
    {
        /// <summary>
        /// <see cref="Summary"/>
        /// </summary>
        public static string Summary => nameof(Summary);

        /// <summary>
        /// <see cref="Welcome"/>
        /// </summary>
        public static string Welcome => nameof(Welcome);

        /// <summary>
        /// <see cref="CerecWarning"/>
        /// </summary>
        public static string CerecWarning => nameof(CerecWarning);

        /// <summary>
        /// <see cref="Database"/>
        /// </summary>
        public static string Database => nameof(Database);

        /// <summary>
        /// <see cref="MediaShare"/>
        /// </summary>
        public static string MediaShare => nameof(MediaShare);

        /// <summary>
        ///<see cref="DatabaseBackup"/>
        /// </summary>
        public static string DatabaseBackup => nameof(DatabaseBackup);

        /// <summary>
        /// <see cref="WindowsService"/>
        /// </summary>
        public static string WindowsService => nameof(WindowsService);

        /// <summary>
        /// <see cref="ImportDemoData"/>
        /// </summary>
        public static string ImportDemoData => nameof(ImportDemoData);
    }
}
