using Evvovik.Api.RawDataEraser.V2;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace Evvovik.RawDataEraser.ServiceImplementation.Internal.V2
{
    /// <summary>
    /// Wraps each located namespace in a new facade on every call; results are not cached.
    /// </summary>
    internal class NamespaceLocatorFacade : INamespaceLocatorFacade
    {
        private readonly INamespaceLocator _namespaceLocator;

        public INamespaceFacade GetNamespaceFor(string name)
        {
            // Fails if _namespaceLocator was never assigned, since no constructor here sets it.
            return new NamespaceFacade(_namespaceLocator.GetNamespaceFor(name));
        }
    }
}
