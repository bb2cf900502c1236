namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// A view that is told when the layout manager registers and unregisters it.
    /// </summary>
    public interface IRegistrationAware
    {
        void OnRegistered();

        /// <param name="saveConfiguration">Whether the view should store its configuration.</param>
        void OnUnregistered(bool saveConfiguration);
    }
}
