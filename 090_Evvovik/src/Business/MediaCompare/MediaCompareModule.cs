/*
 * Module that plugs the compare workspace, registered under the key "CompareDesk", into the
 * application's container and shell. OnInitialization registers the model, view, view model and
 * toolbar types, and also the workspace icon. The toolbar registration returns a deferred action,
 * which is kept in a field and invoked in OnStartUp. OnPostInitialization resolves the workspace
 * manager and several registrars, then registers a model prototype, a sort hint, and entries in
 * the open-media control and in workspace navigation, all under the same key. Afterwards it tears
 * down the three registrars it resolved into locals.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.MediaCompare.Resources.Properties;
using Evvovik.Presentation.MediaCompare;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation;
using Evvovik.Sidexis.Presentation.Common.Widget;
using System;
using System.Linq;

namespace Evvovik.Business.MediaCompare
{
    /// <summary>
    /// The module declares a dependency on "Sidexis3GApp" and a load order value of 100000.
    /// </summary>
    [OwsModule(ModuleName = "MediaCompare", DependsOn = new[] { "Sidexis3GApp" }, IsLegacy = false, LoadOrder = 100000)]
    public class MediaCompareModule : OwsModuleBase
    {
        public override Uri ModuleResourceDictionaryUri
        {
            get { return new Uri("pack://application:,,,/Evvovik.MediaCompareModule;component/Resources/ModuleResourceDictionary.xaml"); }
        }

        #region Module Methods
        public override void OnInitialization(IOwsContainer container)
        {
            container.Register<MediaCompareModel>();
            container.Register<Presentation.MediaCompare.MediaCompareView>();
            container.Register<Presentation.MediaCompare.MediaCompareViewModel>();
            // RegisterToolbar returns an action instead of finishing the registration at once, and
            // that action is only invoked in OnStartUp.
            _startupMediaCompareToolBar = container.RegisterToolbar<IToolbarView, MediaCompareToolbarVisibilityController, MediaCompareWidgetCollectPolicy>(Resources.Title_Toolbar);
            container.Register<IToolbarView, ToolbarView>();
            container.Resolve<IMediaSessionIconRegistrar>().RegisterIconForWorkspaceType("CompareDesk", new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconCompare.png", UriKind.Absolute));
        }

        private Action<IOwsContainer> _startupMediaCompareToolBar;

        public override void OnStartUp(IOwsContainer container)
        {
            // The null-conditional call skips the toolbar step when OnInitialization did not store
            // an action.
            _startupMediaCompareToolBar?.Invoke(container);
        }

        public override void OnPostInitialization(IOwsContainer container)
        {
            var mediaWorkspaceManager = container.Resolve<IMediaWorkspaceManager>();
            var sorterRegistrar = container.Resolve<IOrderHintBasedMediaWorkspaceSorterRegistrar>();
            var openMediaRegistrar = container.Resolve<IOpenMediaRegistrar>();

            // The resolved MediaCompareModel instance is handed to the workspace manager as a
            // prototype for this workspace type.
            mediaWorkspaceManager.RegisterPrototype(container.Resolve<MediaCompareModel>());
            // The order hint counts the IVolumeContainer items in the media list: exactly two
            // volumes give 150, while one or three volumes, or none, give 300.
            sorterRegistrar.RegisterWorkspaceType("CompareDesk", mediaList => mediaList.OfType<IVolumeContainer>().Count() == 2 ? 150 : 300);
            openMediaRegistrar.RegisterWorkspaceInOpenMediaControl(
                "CompareDesk",
                OpenMediaCategories.Exam,
                Resources.FriendlyTypeName,
                ModuleResources.IconCompareDesk,
                "UIControls_IconCompare",
                Resources.Tooltip_EnabledViewInCompare,
                Resources.Tooltip_DisabledViewInCompare,
                Resources.FriendlyTypeNameWithHyphen
                );

            // The navigation entry reuses the key, category, display name and icons of the
            // open-media registration so that both show this workspace the same way.
            container.Resolve<IMediaWorkspaceNavigationRegistrar>().RegisterWorkspaceForMediaWorkspaceNavigation("CompareDesk",
                                                                    OpenMediaCategories.Exam,
                                                                    Resources.FriendlyTypeName,
                                                                    ModuleResources.IconCompareDesk,
                                                                    "UIControls_IconCompare");

            // Only the three services resolved into locals above are passed to Teardown once
            // registration is done.
            container.Teardown(mediaWorkspaceManager);
            container.Teardown(sorterRegistrar);
            container.Teardown(openMediaRegistrar);
        }
        #endregion
    }
}
