namespace Evvovik.Api.Common.V1.Metadata
{
    /// <summary>
    /// Finds metadata namespaces for add-ons of the first API version.
    /// </summary>
    public interface INamespaceLocator : Evvovik.Api.Common.V2.Metadata.INamespaceLocator
    {
    }
}
