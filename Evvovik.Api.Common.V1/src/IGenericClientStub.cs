namespace Evvovik.Api.Common.V1
{
    /// <summary>
    /// Entry point of a client add-on of the first API version, found in the client's Modules folder. Its own
    /// contract (not the second version's), so an add-on is driven by the facade of the version it was built for.
    /// </summary>
    public interface IGenericClientStub
    {
        /// <summary>
        /// Lets the add-on register its components; they are applied once this returns.
        /// </summary>
        void RegisterComponents(IServiceRegistrar serviceRegistrar);

        /// <summary>
        /// Wires the add-on's components once every add-on has registered; called before <see cref="ActivateComponents"/>.
        /// </summary>
        void WireComponents(IServiceLocator serviceLocator);

        /// <summary>
        /// Activates the add-on's components once every add-on is wired.
        /// </summary>
        void ActivateComponents(IServiceLocator serviceLocator);
    }
}
