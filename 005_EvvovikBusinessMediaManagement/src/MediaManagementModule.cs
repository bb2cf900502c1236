/*
 * Registers the media-management singletons with the container across the module's three start-up
 * phases. Models and the layout manager are registered in pre-initialization, the visibility
 * controllers and the IMediaManagementModel mapping in initialization, and all three are resolved
 * in post-initialization.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Business.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.MediaManagement
{
    [OwsModule(ModuleName = "Business.MediaManagement", IsLegacy = false, LoadOrder = 5)]
    public class MediaManagementModule : OwsModuleBase
    {
        public override void OnPreInitialization(IOwsContainer container)
        {
            // MediaManagementModel is registered here for the workflow-step context and again in
            // OnInitialization for IMediaManagementModel.
            container.RegisterSingletonInstance<IMediaSelectionWorkflowStepContext, MediaManagementModel>();
            container.RegisterSingletonInstance<IMediaGalleryModel, MediaGalleryModel>();
            container.RegisterSingletonInstance<ISessionGalleryModel, SessionGalleryModel>();
            container.RegisterSingletonInstance<MediaManagementLayoutManager>();

        }

        public override void OnInitialization(IOwsContainer container)
        {
            container.RegisterSingletonInstance<IMediaGalleryVisibilityController, MediaGalleryVisibilityController>();
            container.RegisterSingletonInstance<ISessionGalleryVisibilityController, SessionGalleryVisibilityController>();
            container.RegisterAndResolveSingletonInstance(typeof(MediaManagementModel), typeof(IMediaManagementModel));
        }

        public override void OnPostInitialization(IOwsContainer container)
        {
            // The results are discarded; resolving only makes the container create these
            // singletons at start-up instead of on first use.
            container.Resolve<IMediaGalleryVisibilityController>();
            container.Resolve<ISessionGalleryVisibilityController>();
            container.Resolve<IMediaManagementModel>();
        }
    }
}
