/*
 * Wires the compare workspace into the application in two phases: pre-initialization maps
 * IMediaCompareModel to MediaCompareModel in the container, and post-initialization, which depends
 * on that mapping, resolves the model and registers it as a workspace prototype.
 * Post-initialization then registers the "CompareDesk" key with the workspace sorter, the
 * open-media control and workspace navigation, so that key must be the same in all three calls.
 * The three services resolved at the start of post-initialization are torn down at its end.
 */
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.MediaCompare.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation;
using Evvovik.Business.MediaCompare.Contracts;
using IMediaCompareModel = Evvovik.Business.MediaCompare.Contracts.IMediaCompareModel;
using System.Linq;

namespace Evvovik.Business.MediaCompare
{
	[OwsModule(ModuleName = "Business.MediaCompare", IsLegacy = false, LoadOrder = (uint)100000)]
	public class MediaCompareModule : VelnoLin.Tools.Extensions.Modularity.OwsModuleBase
	{
        public override void OnPreInitialization(IOwsContainer container)
        {
			// The empty injection-member array registers the mapping with no extra injection
			// configuration; it must be in place before post-initialization resolves the
			// interface.
			container.Register<IMediaCompareModel, MediaCompareModel>(new OwsInjectionMember[0]);
        }

        public override void OnPostInitialization( VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container )
        {	
            IMediaWorkspaceManager mediaWorkspaceManager = container.Resolve<IMediaWorkspaceManager>();
            IOrderHintBasedMediaWorkspaceSorterRegistrar orderHintBasedMediaWorkspaceSorterRegistrar = container.Resolve<IOrderHintBasedMediaWorkspaceSorterRegistrar>();
            IOpenMediaRegistrar openMediaRegistrar = container.Resolve<IOpenMediaRegistrar>();

			// The explicit cast throws InvalidCastException if the resolved model does not also
			// implement IMediaWorkspacePrototype.
			mediaWorkspaceManager.RegisterPrototype( (IMediaWorkspacePrototype)container.Resolve<IMediaCompareModel>() );

            orderHintBasedMediaWorkspaceSorterRegistrar.RegisterWorkspaceType("CompareDesk", (media) =>
            {
                // Counts only the media items that are volume containers: exactly two yields an
                // order hint of 150, and any other count (0, 1, 3, ...) yields 300. For example,
                // two volumes plus one image give 150.
                return media.OfType<VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IVolumeContainer>().Count() == 2 ? 150 : 300;
            });

            // Registers the workspace under the Exam category, with separate tooltips for its
            // enabled and disabled states.
            openMediaRegistrar.RegisterWorkspaceInOpenMediaControl( "CompareDesk", OpenMediaCategories.Exam,    Evvovik.MediaCompare.Resources.Properties.Resources.FriendlyTypeName,
                                                                                                                   Evvovik.MediaCompare.Resources.Properties.ModuleResources.IconCompareDesk,
                                                                                                                   "UIControls_IconCompare",
                                                                      Evvovik.MediaCompare.Resources.Properties.Resources.Tooltip_EnabledViewInCompare, 
                                                                      Evvovik.MediaCompare.Resources.Properties.Resources.Tooltip_DisabledViewInCompare,
                                                                      Evvovik.MediaCompare.Resources.Properties.Resources.FriendlyTypeNameWithHyphen );

            // Resolved inline, so this registrar is not one of the instances passed to Teardown
            // below; it reuses the name, category, icon and icon key of the open-media entry.
            container.Resolve<IMediaWorkspaceNavigationRegistrar>().RegisterWorkspaceForMediaWorkspaceNavigation( "CompareDesk", OpenMediaCategories.Exam,
                                                                          Evvovik.MediaCompare.Resources.Properties.Resources.FriendlyTypeName,
                                                                          Evvovik.MediaCompare.Resources.Properties.ModuleResources.IconCompareDesk,
                                                                          "UIControls_IconCompare" );
            

			// this preserves the tear-downs after the module has been initialized fully as model and ViewModel are teardown able after binding detach 
			container.Teardown( mediaWorkspaceManager );
			container.Teardown( orderHintBasedMediaWorkspaceSorterRegistrar );
			container.Teardown( openMediaRegistrar );
        }

        /// <summary>
        /// Empty: all setup for this module happens in the two initialization phases.
        /// </summary>
        public override void OnStartUp( IOwsContainer container )
        {
        }
    }
}
