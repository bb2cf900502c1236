namespace Evvovik.Api.Common.V2
{
    /// <summary>
    /// Represents a registration of a component.
    /// </summary>
    public interface IComponentRegistration
    {
        /// <summary>
        /// Tells the <see cref="IServiceRegistrar"/> to register the component as singleton.
        /// </summary>
        IComponentRegistration Singleton();

        /// <summary>
        /// Tells the <see cref="IServiceRegistrar"/> to register the component per request.
        /// </summary>
        IComponentRegistration PerRequest();
        
        /// <summary>
        /// Registers the component as implementation of T.
        /// </summary>
        /// <typeparam name="T">The type to register as.</typeparam>
        IComponentRegistration As<T>(); 
    }
}
