/*
 * Plugs the light desk workspace into the host in three stages that the host runs in order.
 * OnPreInitialization registers the displayer, layout templates, workspace model and view types
 * with the container. OnInitialization registers the toolbar and side-panel widgets and the light
 * desk toolbar. OnStartUp resolves host registrars and records the "Lightdesk" workspace type with
 * each of them. The toolbar setup returned during initialization is kept in a field and only run
 * at startup, so OnInitialization must come before OnStartUp.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Shell.Resources.Properties;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.MediaDisplay;
using Evvovik.MediaDisplay.MediaTemplate;
using Evvovik.MediaDisplay.Model;
using Evvovik.MediaDisplay.Widgets;
using Evvovik.MediaDisplay.Widgets.ChangeMediaFrameTypeWidget;
using Evvovik.MediaDisplay.Widgets.ObjectBrowser.Widget;
using Evvovik.MediaDisplay.Widgets.OpenMediaWidget;
using Evvovik.Presentation.Exposure;
using Evvovik.Presentation.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Common.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation;
using Evvovik.Sidexis.Presentation.Common.Widget;

namespace Evvovik.MediaDisplay
{
	/// <summary>
	/// The host reads this attribute: it names the module, makes it depend on
	/// "Business.Sidexis3GApp", and gives it load order 4.
	/// </summary>
	[OwsModule(ModuleName = "Evvovik.MediaDisplay", DependsOn = new string[]
	{
		"Business.Sidexis3GApp"
	}, IsLegacy = false, LoadOrder = 4)]
	public class MediaDisplayModule : OwsModuleBase
	{
		// Set once in the constructor and returned unchanged by ModuleResourceDictionaryUri.
		private readonly Uri _moduleResourceUri;

		// Holds the deferred toolbar setup from RegisterToolbar between OnInitialization and
		// OnStartUp.
		private Action<IOwsContainer> _startupLightDeskToolBar;

		public override void OnPreInitialization(IOwsContainer container)
		{
			container.Register<IMediaDisplayer, MediaDisplayer>(Array.Empty<OwsInjectionMember>());
			// Named registration under "LightdeskLayoutableFrameAdapter", so it sits beside any
			// other ILayoutableFrameAdapter without replacing it.
			container.Register<ILayoutableFrameAdapter, LightdeskLayoutableFrameAdapter>("LightdeskLayoutableFrameAdapter", Array.Empty<OwsInjectionMember>());
			container.Register<LightDeskWorkspaceViewModel>(Array.Empty<OwsInjectionMember>());
			// The model creates its view through the layout manager by these roles.
			container.Register<ILightDeskWorkspaceViewModel, LightDeskWorkspaceViewModel>(Array.Empty<OwsInjectionMember>());
			container.Register<ILightDeskWorkspaceView, LightDeskWorkspaceView>(Array.Empty<OwsInjectionMember>());
			container.Register<LightDeskMediaFrameViewModel>(Array.Empty<OwsInjectionMember>());
			// A single MediaFrameHelper instance is shared by every component that resolves it.
			container.RegisterSingletonInstance<MediaFrameHelper>(Array.Empty<OwsInjectionMember>());
			container.Fluent(delegate(IContainerConfiguration c)
			{
				c.RegisterType<ViewsetLayoutTemplate>();
			});
			container.Fluent(delegate(IContainerConfiguration c)
			{
				c.RegisterType<StackLayoutTemplate>().Singleton();
			});
			// The constructor arguments are the ILoggerService type and true, so the container
			// builds this singleton from the logger plus a true flag.
			container.RegisterSingletonInstance<ZoneLayoutTemplate>(new OwsInjectionMember[]
			{
				new OwsInjectionConstructor(new object[]
				{
					typeof(ILoggerService),
					true
				})
			});
			// Registers ZoneLayoutTemplate again, as a singleton under the
			// ILightDeskLayoutTemplate role, so callers asking for that role get a zone layout
			// template.
			container.Fluent(delegate(IContainerConfiguration c)
			{
				c.RegisterType<ZoneLayoutTemplate>().SetRole<ILightDeskLayoutTemplate>().Singleton();
			});
			container.Fluent(delegate(IContainerConfiguration c)
			{
				// One registration serves three roles: the concrete class,
				// ILightDeskWorkspaceModel and ILightDeskWorkspacePublicModel. OnStartUp resolves
				// it by the concrete type.
				c.RegisterType<LightDeskWorkspaceModel>().SetRole<LightDeskWorkspaceModel>().SetRole<ILightDeskWorkspaceModel>().SetRole<ILightDeskWorkspacePublicModel>();
			});
		}

		public override void OnInitialization(IOwsContainer container)
		{
			container.RegisterToggleCommandWidget<AutoLayoutCommandWidget>(ToolbarRegistrationCategory.LightDesk, WidgetCategories.MenuTree, Resources.Properties.ModuleResources.Icon_AutoLayoutCommandWidget, "UIControls_IconAutoLayout", Resources.Properties.Resources.ToolTip_EnableAutoLayoutCommandWidget, Resources.Properties.Resources.ToolTip_DisabledAutoLayoutCommandWidget, "DefaultGroup");
			container.Register<IMultiSelectHandler, MultiSelectHandler>(Array.Empty<OwsInjectionMember>());
			// This widget is listed under two categories, so it appears in both the light desk and
			// media compare toolbars.
			container.RegisterCommandWidget<ChangeMediaFrameTypeWidget, ChangeMediaFrameTypeWidgetViewFactory>(new List<IRegistrationCategory>
			{
				ToolbarRegistrationCategory.LightDesk,
				ToolbarRegistrationCategory.MediaCompare
			}, WidgetCategories.Toolbar, UIResources.Icon_AxialSliceView, null, Resources.Properties.Resources.ToolTip_EnabledChangeMediaFrameTypeWidgetCommandWidget, Resources.Properties.Resources.ToolTip_DisabledChangeMediaFrameTypeWidgetCommandWidget, "DefaultGroup");
			container.RegisterToggleCommandWidget<TogglePositionGuideWidget>(ToolbarRegistrationCategory.All, WidgetCategories.Toolbar, Resources.Properties.ModuleResources.Icon_TogglePositionGuideWidget, null, Resources.Properties.Resources.ToolTip_EnabledTogglePositionGuideWidget, Resources.Properties.Resources.ToolTip_DisabledTogglePositionGuideWidget, "DefaultGroup");
			container.RegisterWidget<ObjectBrowserWidget, ObjectBrowserWidgetViewFactory>(ToolbarRegistrationCategory.All, WidgetCategories.SidePanel, WidgetPresentationSize.Medium);
			container.Register<ViewCachingStrategy>(Array.Empty<OwsInjectionMember>());
			container.RegisterWidget<OpenMediaWidget, OpenMediaWidgetViewFactory>(ToolbarRegistrationCategory.All, WidgetCategories.FirstLevelPopup, WidgetPresentationSize.Medium);
			container.Register<OpenMediaWidgetView>(Array.Empty<OwsInjectionMember>());
			container.Register<OpenMediaWidgetViewModel>(Array.Empty<OwsInjectionMember>());
			// Registers OpenMediaModelToWidgetAdapter under the IOpenMediaModelAdapter role, so
			// consumers of that role get this adapter.
			container.Fluent(delegate(IContainerConfiguration c)
			{
				c.RegisterType<OpenMediaModelToWidgetAdapter>().SetRole<IOpenMediaModelAdapter>();
			});
			// RegisterToolbar does not build the toolbar now. It returns a delegate that OnStartUp
			// invokes after every module has registered its types.
			this._startupLightDeskToolBar = container.RegisterToolbar<IToolbarView, LightDeskToolbarVisibilityController, LightDeskWidgetCollectPolicy>(Resources.Properties.Resources.Title_Toolbar);
			// IToolbarView, the view type named in the toolbar above, is mapped to ToolbarView
			// here. It only has to be registered before the delegate runs at startup.
			container.Register<IToolbarView, ToolbarView>(Array.Empty<OwsInjectionMember>());
		}

		public override void OnStartUp(IOwsContainer container)
		{
			// Each registrar below is resolved, given the "Lightdesk" key, then released with
			// Teardown. The key must match in all four registrations, because it ties the icon,
			// open-media entry, navigation entry and sort hint to one workspace type.
			IMediaSessionIconRegistrar mediaSessionIconRegistrar = container.Resolve<IMediaSessionIconRegistrar>();
			mediaSessionIconRegistrar.RegisterIconForWorkspaceType("Lightdesk", new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconLightdesk.png", UriKind.Absolute));
			IOpenMediaRegistrar openMediaRegistrar = container.Resolve<IOpenMediaRegistrar>();
			openMediaRegistrar.RegisterWorkspaceInOpenMediaControl("Lightdesk", OpenMediaCategories.Exam, Resources.Properties.Resources.LightDeskFriendlyTypeName, Resources.Properties.ModuleResources.IconLightDesk, "UIControls_IconLightdesk", WidgetResources.ToolTip_EnabledViewInLightBox, WidgetResources.ToolTip_DisabledViewInLightBox, Resources.Properties.Resources.LightDeskFriendlyTypeNameWithHyphen);
			// Teardown hands the registrar back to the container once its single registration call
			// is done.
			container.Teardown(openMediaRegistrar);
			IMediaWorkspaceNavigationRegistrar mediaWorkspaceNavigationRegistrar = container.Resolve<IMediaWorkspaceNavigationRegistrar>();
			mediaWorkspaceNavigationRegistrar.RegisterWorkspaceForMediaWorkspaceNavigation("Lightdesk", OpenMediaCategories.Exam, Resources.Properties.Resources.LightDeskFriendlyTypeName, Resources.Properties.ModuleResources.IconLightDesk, "UIControls_IconLightdesk");
			container.Teardown(mediaWorkspaceNavigationRegistrar);
			IOrderHintBasedMediaWorkspaceSorterRegistrar orderHintBasedMediaWorkspaceSorterRegistrar = container.Resolve<IOrderHintBasedMediaWorkspaceSorterRegistrar>();
			// The sort hint ignores the media passed in. A list of three exams, or an empty list,
			// both give 200.
			orderHintBasedMediaWorkspaceSorterRegistrar.RegisterWorkspaceType("Lightdesk", (IEnumerable<IMediaSummaryContainer> media) => 200);
			container.Teardown(orderHintBasedMediaWorkspaceSorterRegistrar);
			// The model is registered as a prototype with the workspace manager, not used
			// directly. If Resolve yields null, that step is skipped.
			LightDeskWorkspaceModel lightDeskWorkspaceModel = container.Resolve<LightDeskWorkspaceModel>();
			if (lightDeskWorkspaceModel != null)
			{
				IMediaWorkspaceManager mediaWorkspaceManager = container.Resolve<IMediaWorkspaceManager>();
				mediaWorkspaceManager.RegisterPrototype(lightDeskWorkspaceModel);
				container.Teardown(mediaWorkspaceManager);
			}
			// Runs the toolbar setup stored by OnInitialization, now that the registrars are
			// resolved and the workspace is registered.
			this._startupLightDeskToolBar.InvokeIfNotNull(container);
		}

		public MediaDisplayModule()
		{
			// Absolute pack URI into this module's assembly, naming the resource dictionary that
			// the host loads through ModuleResourceDictionaryUri.
			this._moduleResourceUri = new Uri("pack://application:,,,/Evvovik.MediaDisplayModule;component/Resources/ModuleResourceDictionary.xaml");
		}

		public override Uri ModuleResourceDictionaryUri
		{
			get
			{
				return this._moduleResourceUri;
			}
		}
	}
}
