namespace Evvovik.Api.Common.V2.Shell
{
    /// <summary>
    /// Provides help information that is used by <see cref="IShellService.ShowDialog"/>.
    /// </summary>
    public sealed class HelpInfo
    {
        /// <summary>
        /// Creates the help info that shows no help.
        /// </summary>
        /// <returns>An instance of the <see cref="HelpInfo"/> class.</returns>
        public static HelpInfo DontShowHelp()
        {
            // Both factories go through the private constructor, so HelpFileName is the only
            // signal; null means no help.
            return new HelpInfo();
        }

        /// <summary>
        /// Creates the help info, if the help file name is not null the help will be shown.
        /// </summary>
        /// <param name="helpFileName">The help file name if not null the help is shown, otherwise no help is available.</param>
        /// <returns>An instance of the <see cref="HelpInfo"/> class.</returns>
        public static HelpInfo ShowHelp(string helpFileName)
        {
            return new HelpInfo(helpFileName);
        }

        /// <summary>
        /// The constructor is private so instances come only from DontShowHelp and ShowHelp;
        /// ShowHelp(null) equals DontShowHelp.
        /// </summary>
        private HelpInfo(string helpFileName = null)
        {
            HelpFileName = helpFileName;
        }

        /// <summary>
        /// The help file to be shown, if <code>null</code> then no help is shown.
        /// </summary>
        /// <value>
        /// The name of the  help file.
        /// </value>
        public string HelpFileName { get; private set; }
    }
}
