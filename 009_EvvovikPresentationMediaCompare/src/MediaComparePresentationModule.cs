/*
 * Registers the media compare view, view model and toolbar with the container during
 * initialization, and runs the toolbar step later at startup. Initialization stores the delegate
 * returned by the toolbar registration in a field, and startup invokes it with the container. The
 * toolbar step therefore only happens if initialization ran first. Initialization also maps the
 * "CompareDesk" workspace type to a compare icon.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Presentation.Model;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.MediaCompare;
using Evvovik.MediaCompare.Resources.Properties;
using Evvovik.Presentation.MediaCompare.Contracts;
using Evvovik.Sidexis.Presentation.Common.Widget;
using System;
using System.Windows.Controls;

namespace Evvovik.Presentation.MediaCompare
{
    [OwsModule(ModuleName = "Presentation.MediaCompare", DependsOn = new[] { "Presentation.Sidexis3GApp", "Business.MediaCompare" }, IsLegacy = false, LoadOrder = 100000)]
    public class MediaComparePresentationModule : OwsModuleBase
    {
        // Assigned only in Initialize and stays null before that, which is why OnStartUp calls it
        // through a null-conditional invoke.
        private Action<IOwsContainer> _startupMediaCompareToolBar;
        private readonly Uri _moduleResourceUri = new Uri("pack://application:,,,/Evvovik.Presentation.MediaCompareModule;component/Resources/ModuleResourceDictionary.xaml");

        public override Uri ModuleResourceDictionaryUri => _moduleResourceUri;

        public override void OnInitialization(IOwsContainer container)
        {
            Initialize(container);
        }

        public override void OnStartUp(IOwsContainer container)
        {
            _startupMediaCompareToolBar?.Invoke(container);
        }

        #region Register
        
        private void Initialize(IOwsContainer container)
        {
            container.Register<IMediaCompareView, MediaCompareView>();
            container.Register<IMediaCompareViewModel, MediaCompareViewModel>();

            // The returned action is not run here; it is kept so that OnStartUp can invoke it
            // later with the container.
            _startupMediaCompareToolBar = container.RegisterToolbar<IToolbarView, MediaCompareToolbarVisibilityController, MediaCompareWidgetCollectPolicy>(Resources.Title_Toolbar);
            container.Register<IToolbarView, ToolbarView>();

            // The registrar is resolved during initialization, so it must already be registered in
            // the container by then.
            container.Resolve<IMediaSessionIconRegistrar>().RegisterIconForWorkspaceType("CompareDesk", new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconCompare.png", UriKind.Absolute));
        }
        
        #endregion
    }
}
