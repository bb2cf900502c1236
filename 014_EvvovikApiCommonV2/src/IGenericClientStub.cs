namespace Evvovik.Api.Common.V2
{
    /// <summary>
    /// Represents a client which can be created via <see cref="IServerStub"/>.CreateClient.
    /// </summary>
    public interface IGenericClientStub
    {
        /// <summary>
        /// Lets the client register its components.
        /// </summary>
        /// <param name="serviceRegistrar">The <see cref="IServiceRegistrar"/>.</param>
        void RegisterComponents(IServiceRegistrar serviceRegistrar);

        /// <summary>
        /// Wires initialized components from the passed <see cref="IServiceLocator"/>.
        /// This method is called before <see cref="ActivateComponents"/>.
        /// </summary>
        /// <param name="serviceLocator">The <see cref="IServiceLocator"/>.</param>
        void WireComponents(IServiceLocator serviceLocator);

        /// <summary>
        /// Activates resolved components. This method is called after <see cref="WireComponents"/>.
        /// </summary>
        /// <param name="serviceLocator">The <see cref="IServiceLocator"/>.</param>
        void ActivateComponents(IServiceLocator serviceLocator);
    }
}
