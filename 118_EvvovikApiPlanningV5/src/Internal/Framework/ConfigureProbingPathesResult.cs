/*
 * Pairs a list of host containers with a flag saying whether an API extension is installed, both
 * set once in the constructor and read through properties.
 */
using System.Collections.Generic;


namespace Evvovik.Api.Planning.V5.Internal.Framework
{
    internal class ConfigureProbingPathesResult
    {
        private readonly List<OwsHostContainer> hostContainerList;
        private readonly bool isApiExtensionInstalled;

        internal ConfigureProbingPathesResult(List<OwsHostContainer> hostContainerList, bool isApiExtensionInstalled)
        {
            this.hostContainerList = hostContainerList;
            this.isApiExtensionInstalled = isApiExtensionInstalled;
        }

        /// <summary>
        /// Hands back the same list object given to the constructor, so callers can still change
        /// its entries although the field is readonly.
        /// </summary>
        internal List<OwsHostContainer> HostContainerList => hostContainerList;

        internal bool IsApiExtensionInstalled => isApiExtensionInstalled;
    }
}
