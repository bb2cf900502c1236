/*
 * Registers this module's services with a dependency container and connects them to the render
 * service, in two phases. OnPreInitialize registers the snippet repository factory, the viewset
 * renderer and the scan renderer factory. OnPostInitialize then resolves the render service and
 * gives it that scan renderer factory, so OnPreInitialize must run first.
 */
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Extensions.Rendering.Contracts;
using Evvovik.Exposure.Common.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Indication;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

#nullable enable

namespace Evvovik.Exposure.Common
{
    public class CommonModuleHelper
    {
        private CommonModuleHelper()
        {
        }

        public static void OnPreInitialize(IOwsContainer container)
        {
            container.Register<ISnippetRepositoryFactory, SnippetRepositoryFactory>();
            container.Register<IViewsetRenderer, ViewsetRenderer>();
            container.Register<ViewsetScanRendererFactory>();
        }

        public static void OnPostInitialize(IOwsContainer container)
        {
            // The render service is cast to its registrar interface, so an implementation without
            // IRenderServiceRegistrar makes this throw InvalidCastException.
            var renderService = container.Resolve<IRenderService>();
            var viewsetScanRendererFactory = container.Resolve<ViewsetScanRendererFactory>();

            ((IRenderServiceRegistrar) renderService).RegisterRendererFactory(viewsetScanRendererFactory);
        }
    }
}
