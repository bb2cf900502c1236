namespace Evvovik.Api.Common.V2.Metadata
{
    /// <summary>
    /// To define a namespace, use this interface, e.g., to define the following metadata: 
    /// <code>
    /// var namespaceBuilder = namespaceDefiner.DefineNamespaceFor("Finding");
    /// namespaceBuilder.DefineTypedMetadata(typeof(IMedia), typeof(FindingsMetadata), MetadataTargetKeys.Media, typeof(FindingsMetadata).FullName);
    /// </code>
    /// </summary>
    public interface INamespaceDefiner
    {
        /// <summary>
        /// Defines a metadata namespace.
        /// </summary>
        /// <param name="name">The name of the metadata namespace to be defined.</param>
        /// <returns>An instance of type <see cref="INamespaceBuilder"/>.</returns>
        INamespaceBuilder DefineNamespaceFor(string name);
    }
}
