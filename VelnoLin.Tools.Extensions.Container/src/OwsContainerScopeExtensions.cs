using System;
using Unity;

namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    /// <summary>
    /// Scopes of the container: a child container whose scoped registrations (<c>Scoped()</c>) get one instance each,
    /// disposed with the scope.
    /// </summary>
    public static class OwsContainerScopeExtensions
    {
        public static IOwsContainer BeginScope(this IOwsContainer container)
        {
            if (!(container is OwsContainer owsContainer))
            {
                throw new NotSupportedException("Scopes are only supported by " + nameof(OwsContainer) + ".");
            }

            return new OwsContainer(owsContainer.UnityContainer.CreateChildContainer());
        }
    }
}
