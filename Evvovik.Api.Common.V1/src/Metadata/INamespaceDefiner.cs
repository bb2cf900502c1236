namespace Evvovik.Api.Common.V1.Metadata
{
    /// <summary>
    /// Defines metadata namespaces for add-ons of the first API version.
    /// </summary>
    public interface INamespaceDefiner : Evvovik.Api.Common.V2.Metadata.INamespaceDefiner
    {
    }
}
