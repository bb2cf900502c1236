/*
 * Carries a list of extension types and an installed flag; only the constructor sets them, because
 * the private setters block assignment from outside the class.
 */
using System;
using System.Collections.Generic;


namespace Evvovik.Api.Planning.V5.Internal.Framework
{
    internal class DiscoverApiV5ExtensionsResult
    {
        internal DiscoverApiV5ExtensionsResult(List<Type> apiExtensions, bool isExtensionInstalled)
        {
            ApiExtensions = apiExtensions;
            IsApiExtensionInstalled = isExtensionInstalled;
        }

        internal List<Type> ApiExtensions { get; private set; }
        internal bool IsApiExtensionInstalled { get; private set; }
    }
}
