namespace VelnoLin.Tools.Extensions.Debugging.Contracts
{
    /// <summary>
    /// Keeps track of instances for diagnosis (e.g. instances that must be gone once another patient is registered).
    /// </summary>
    public interface IDebugRegistrar
    {
        /// <summary>
        /// Registers <paramref name="instance"/> under <paramref name="name"/> (empty for none).
        /// </summary>
        /// <param name="mustBeDestroyedWhenPatientIsRegistered">Whether the instance is expected to be released when a
        /// patient is registered; one still alive then is reported.</param>
        void Register(object instance, string name, bool mustBeDestroyedWhenPatientIsRegistered);
    }
}
