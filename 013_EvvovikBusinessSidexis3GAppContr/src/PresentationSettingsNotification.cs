namespace Evvovik.Business.Sidexis3GApp.Contracts
{
    /// <summary>
    /// Provides all neccessary information of a presentation change
    /// </summary>
    public class PresentationSettingsNotification
    {
        /// <summary>
        /// Carries no data yet, so receiving it is itself the signal that presentation settings
        /// changed.
        /// </summary>
        public PresentationSettingsNotification()
        {

        }
    }
}
