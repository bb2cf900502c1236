namespace VelnoLin.Tools.Extensions.Debugging
{
    /// <summary>
    /// Lets an instance register itself for diagnosis with the application's debug manager.
    /// </summary>
    public static class DebugExtensions
    {
        /// <summary>
        /// Registers <paramref name="instance"/> with the debug manager the application created (nothing is
        /// registered before one exists).
        /// </summary>
        public static void RegisterForDebug(this object instance, string name = "", bool mustBeDestroyedWhenPatientIsRegistered = false)
        {
            DebugManager.Current?.Register(instance, name, mustBeDestroyedWhenPatientIsRegistered);
        }
    }
}
