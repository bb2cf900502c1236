namespace Evvovik.Api.Common.V2
{
    /// <summary>
    /// Can be used to resolve types from an <see cref="IServiceRegistrar"/>.
    /// </summary>
    public interface IServiceLocator
    {
        /// <summary>
        /// Resolves an instance of the type T.
        /// </summary>
        /// <typeparam name="T">The type to resolve.</typeparam>
        /// <returns>An instance of type T.</returns>
        T Resolve<T>();
    }
}
