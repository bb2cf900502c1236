/*
 * Builds view models by resolving them from the container, either directly or through a
 * container-supplied factory delegate that takes one argument.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using System;

namespace Evvovik.Exposure.Client
{
    internal class LocalLayoutManager
    {
        private readonly IOwsContainer _container;

        public LocalLayoutManager(IOwsContainer container)
        {
            _container = container;
        }

        public TViewModel BuildViewModel<TViewModel>()
        {
            return _container.Resolve<TViewModel>();
        }

        public TViewModel BuildViewModel<TArg, TViewModel>(TArg arg)
        {
            // Resolves a Func<TArg, TViewModel> factory and invokes it with arg to create the view
            // model.
            return _container.Resolve<Func<TArg, TViewModel>>().Invoke(arg);
        }
    }
}
