/*
 * Turns a namespace name into a facade by looking it up through the wrapped locator.
 */
using Evvovik.Api.RawDataEraser.V2;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace Evvovik.RawDataEraser.ServiceImplementation.Internal.V2
{
    internal class NamespaceLocatorFacade : INamespaceLocatorFacade
    {
        private readonly INamespaceLocator _namespaceLocator;

        public NamespaceLocatorFacade(INamespaceLocator namespaceLocator)
        {
            _namespaceLocator = namespaceLocator;
        }

        public INamespaceFacade GetNamespaceFor(string name)
        {
            // Each call wraps a new NamespaceFacade and nothing is cached, so two calls give
            // distinct wrappers.
            return new NamespaceFacade(_namespaceLocator.GetNamespaceFor(name));
        }
    }
}
