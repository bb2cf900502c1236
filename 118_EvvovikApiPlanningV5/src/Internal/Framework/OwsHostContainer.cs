using Evvovik.Api.Planning.V5.Configuration;

namespace Evvovik.Api.Planning.V5.Internal.Framework
{
    /// <summary>
    /// An extension module with the host it configures itself on.
    /// </summary>
    internal class OwsHostContainer
    {
        internal OwsHostContainer(OwsExtensionHost host, IApiClientModule clientModule)
        {
            Host = host;
            ClientModule = clientModule;
        }

        internal OwsExtensionHost Host { get; private set; }
        internal IApiClientModule ClientModule { get; private set; }
    }
}
