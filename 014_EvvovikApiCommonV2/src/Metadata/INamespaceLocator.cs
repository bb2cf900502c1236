namespace Evvovik.Api.Common.V2.Metadata
{
    /// <summary>
    /// Both methods can throw PluginErrorException if access is denied. GetNamespaceFor also
    /// returns null when no namespace with that name is defined, so check for null even after
    /// NamespaceIsDefinedFor has returned true.
    /// </summary>
    public interface INamespaceLocator
    {
        /// <summary>
        /// Queries if a namespace exists that can be retrieved via <see cref="GetNamespaceFor"/>.
        /// </summary>
        /// <param name="name">The name of the namespace.</param>
        /// <returns>True if a namespace with the supplied name exists.</returns>
        /// <exception cref="PluginErrorException">If the caller is not allowed to access this namespace.</exception>
        bool NamespaceIsDefinedFor(string name);

        /// <summary>
        /// Retrieves the namespace for the name if it exists.
        /// </summary>
        /// <param name="name">The name of the namespace.</param>
        /// <returns>Null if no namespace was defined for the name, otherwise the namespace instance is returned.</returns>
        /// <exception cref="PluginErrorException">If the caller is not allowed to access this namespace.</exception>
        INamespace GetNamespaceFor(string name);
    }
}
