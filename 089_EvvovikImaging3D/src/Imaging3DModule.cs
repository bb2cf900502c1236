/*
 * Wires a 3D examination workspace into the host application as a loadable module. The constructor
 * picks a presentation configuration. Initialization then registers view models, the workspace and
 * its toolbar with the container, and makes the workspace known under the key "Examination3D" to a
 * sorter, the open-media control and workspace navigation. It also registers five view-switching
 * command widgets. Startup comes later: it attaches an icon to the same key and runs the toolbar
 * action kept from initialization, so OnInitialization must run before OnStartUp.
 */
namespace Evvovik.Imaging3D
{
	using Contracts;
	using Layouts;
	using LayoutProviders;
	using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
	using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
	using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
	using VelnoLin.Business.Model.Contracts.Configuration;
	using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
	using VelnoLin.Shell.Widgets;
	using VelnoLin.Shell.Widgets.Contracts;
	using VelnoLin.Shell.Widgets.Extensions;
	using VelnoLin.Tools.Extensions;
	using VelnoLin.Tools.Extensions.Container.Contracts;
	using VelnoLin.Tools.Extensions.Modularity;
	using VelnoLin.Tools.Extensions.Modularity.Contracts;
	using Properties = Evvovik.Imaging3D.Resources.Properties.Resources;
	using Evvovik.Sidexis.Business.Common.Configuration;
	using Evvovik.Sidexis.Business.Common.Contracts;
	using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
	using Evvovik.Sidexis.Common.Resources.Properties;
	using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;
	using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation;
	using Evvovik.Sidexis.Presentation.Common.Widget;
	using System;
	using Workspace;

	/// <summary>
	/// The module loads after "Evvovik.Filters" and "Sidexis3GApp". LoadOrder 100000 sets its place
	/// among the other modules.
	/// </summary>
	[OwsModule(ModuleName = "Evvovik.Imaging3D", LoadOrder = 100000, DependsOn = new[] { "Evvovik.Filters", "Sidexis3GApp" }, IsLegacy = false)]
	public class Imaging3DModule : OwsModuleBase
	{
		// Fixed pack URI of the module's XAML resource dictionary, handed out unchanged by
		// ModuleResourceDictionaryUri.
		private readonly Uri _moduleResourceUri = new Uri("pack://application:,,,/Evvovik.Imaging3DModule;component/Resources/ModuleResourceDictionary.xaml");
		private PresentationConfiguration _configuration;
		// Set only in OnInitialization from the toolbar registration and consumed in OnStartUp,
		// which carries the toolbar setup across the two phases.
		private Action<IOwsContainer> _startupImaging3DToolBar;

		public Imaging3DModule(IOwsCategorizedConfiguration configuration)
		{
			// Station-specific settings win, then global ones, and a default-constructed
			// configuration is the last resort, so _configuration is never null after
			// construction.
			_configuration = configuration.LoadStationSpecificConfigurationFor<PresentationConfiguration>() ?? configuration.LoadGlobalConfigurationFor<PresentationConfiguration>() ?? new PresentationConfiguration();
		}

		public override Uri ModuleResourceDictionaryUri
		{
			get { return _moduleResourceUri; }
		}

		public override void OnInitialization(IOwsContainer container)
		{
			container.Register<Imaging3DLayoutProviderFactory>();
			container.Register<Imaging3DLayoutViewModelFactory>();
			container.Register<IInspectableMediaFrameVolPanoramaViewModel, InspectableMediaFrameVolPanoramaViewModel>();
			container.Register<IPanoramaInspectorViewModel, PanoramaInspectorViewModel>();
			container.Register<IImaging3DWorkspace, Workspace.Imaging3DWorkspace>();
			container.Register<ISidexisMediaFrameSliceViewModel, SidexisMediaFrameSliceViewModel>();
			container.Register<ISidexisMediaFrameVol3DViewModel, SidexisMediaFrameVol3DViewModel>();
			container.Register<Imaging3DWorkspaceViewModel>();

			// Resolved once and captured by the sorter lambda below, so every later sort call uses
			// this same media manager instance.
			var mediaManager = container.Resolve<VelnoLin.Business.MediaManagement.Contracts.IMediaManager>();

			var workspaceSorterRegistrar = container.Resolve<IOrderHintBasedMediaWorkspaceSorterRegistrar>();
			// The string "Examination3D" is the key shared by this sorter entry, both registrar
			// calls and the icon in OnStartUp; renaming it in one place alone would break the link
			// between them. For each media summary the hint is 100 when TryRetrieveVolumeDirectly
			// finds a volume and 210 when it returns null.
			workspaceSorterRegistrar.RegisterWorkspaceType(
				"Examination3D",
				mediaSummary => Imaging3DWorkspace.TryRetrieveVolumeDirectly(mediaManager, mediaSummary) != null
					? 100
					: 210);

			// Overload resolution picks the open-media variant here and the navigation variant on
			// the next line, so the workspace shows up in both places.
			RegisterImaging3dModuleInWithCategory(container.Resolve<IOpenMediaRegistrar>());
			RegisterImaging3dModuleInWithCategory(container.Resolve<IMediaWorkspaceNavigationRegistrar>());

			var workspaceManager = container.Resolve<VelnoLin.Business.MediaManagement.Contracts.MediaSession.IMediaWorkspaceManager>();
			var workspace = container.Resolve<IImaging3DWorkspace>();

			// The workspace instance resolved just above is handed to the workspace manager as a
			// prototype.
			workspaceManager.RegisterPrototype(workspace);

			// The returned action is not run now; it is stored and invoked in OnStartUp.
			_startupImaging3DToolBar = container.RegisterToolbar<IToolbarView, Imaging3DToolbarVisibilityController, Evvovik.Imaging3D.Workspace.Imaging3DWidgetCollectPolicy>(Properties.Title_Toolbar);

			// Registered after the RegisterToolbar call, which names IToolbarView as a type
			// argument.
			container.Register<IToolbarView, ToolbarView>();

			var cephProjectionType = _configuration.CephProjectionType;
			// Any configured projection other than Ap falls back to the PA label.
			var propertyAp = cephProjectionType == CephProjectionType.Ap ? MFTypeResources.Label_Ceph_Frontal_AP : MFTypeResources.Label_Ceph_Frontal_PA;
			var propertyAp2 = Properties.Tooltip_DisabledChangeViewToApPaWidget;
			var apPaDiscloseTooltip = string.Format(propertyAp2, propertyAp);

			// All five view widgets share the same categories and the foreground flag, and go into
			// "DefaultGroup"; they differ only in icon and tooltips.
			container.RegisterCommandWidget<Widgets.ChangeViewToGalaxisWidget>(
				RegistrationCategory: ToolbarRegistrationCategory.All,
				WidgetCategory: WidgetCategories.Presentation,
				Icon: UIResources.Icon_3DView,
				DisclosureIcon: null,
				Tooltip: Properties.Tooltip_EnabledChangeViewToGalaxisWidget,
				TooltipOnDisabled: Properties.Tooltip_DisabledChangeViewToGalaxisWidget,
				isForeground: true,
				preferredToolbarGroupName: "DefaultGroup");

			container.RegisterCommandWidget<Widgets.ChangeViewToApPaWidget>(
				RegistrationCategory: ToolbarRegistrationCategory.All,
				WidgetCategory: WidgetCategories.Presentation,
				Icon: UIResources.Icon_CephAPView,
				DisclosureIcon: null,
				Tooltip: Properties.Tooltip_EnabledChangeViewToApPaWidget,
				TooltipOnDisabled: apPaDiscloseTooltip,
				isForeground: true,
				preferredToolbarGroupName: "DefaultGroup");

			container.RegisterCommandWidget<Widgets.ChangeViewToLateralWidget>(
				RegistrationCategory: ToolbarRegistrationCategory.All,
				WidgetCategory: WidgetCategories.Presentation,
				Icon: UIResources.Icon_CephLateralView,
				DisclosureIcon: null,
				Tooltip: Properties.Tooltip_EnabledChangeViewToLateralWidget,
				TooltipOnDisabled: Properties.Tooltip_DisabledChangeViewToLateralWidget,
				isForeground: true,
				preferredToolbarGroupName: "DefaultGroup");

			container.RegisterCommandWidget<Widgets.ChangeViewToMprWidget>(
				RegistrationCategory: ToolbarRegistrationCategory.All,
				WidgetCategory: WidgetCategories.Presentation,
				Icon: UIResources.Icon_MprView,
				DisclosureIcon: null,
				Tooltip: Properties.Tooltip_EnabledChangeViewToMprWidget,
				TooltipOnDisabled: Properties.Tooltip_DisabledChangeViewToMprWidget,
				isForeground: true,
				preferredToolbarGroupName: "DefaultGroup");

			container.RegisterCommandWidget<Widgets.ChangeViewToEndoWidget>(
				RegistrationCategory: ToolbarRegistrationCategory.All,
				WidgetCategory: WidgetCategories.Presentation,
				Icon: UIResources.Icon_EndoView,
				DisclosureIcon: null,
				Tooltip: Properties.Tooltip_EnabledChangeViewToEndoWidget,
				TooltipOnDisabled: Properties.Tooltip_DisabledChangeViewToEndoWidget,
				isForeground: true,
				preferredToolbarGroupName: "DefaultGroup");

			// Runs only after the workspace, sorter registrar and workspace manager have been used
			// above.
			container.Teardown(workspace);
			container.Teardown(workspaceSorterRegistrar);
			container.Teardown(workspaceManager);
		}

		public override void OnStartUp(IOwsContainer container)
		{
			// Links the "Examination3D" workspace type to an icon in the common resources
			// assembly, given as an absolute pack URI.
			container.Resolve<IMediaSessionIconRegistrar>().RegisterIconForWorkspaceType("Examination3D", new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Icon3DExamination.png", UriKind.Absolute));

			// This relies on OnInitialization having run first, because that is the only place the
			// toolbar action is assigned.
			_startupImaging3DToolBar.InvokeIfNotNull(container);
		}

		// Registers the workspace in the open-media control under the Exam category. It shares the
		// display name, icon and icon key with the navigation overload and adds enabled and
		// disabled tooltips and a hyphenated name.
		private static void RegisterImaging3dModuleInWithCategory(IOpenMediaRegistrar openMediaRegistry)
		{
			var workspaceDisplayString = Properties.ExaminationDeskFriendlyTypeName;
			var workspaceDisplayIcon = Evvovik.Imaging3D.Resources.Properties.UIResources.Icon3DExaminationDesk;
			var workspaceDisplayIconKey = "UIControls_Icon3DExamination";
			var workspaceDisplayToolTip = Properties.Tooltip_EnabledViewIn3DExamination;
			var workspaceDisplayToolTipOnDisabled = Properties.Tooltip_DisabledViewIn3DExamination;
			var workspaceDisplayWithHyphen = Properties.ExaminationDeskFriendlyTypeNameWithHyphen;

			openMediaRegistry.RegisterWorkspaceInOpenMediaControl("Examination3D", OpenMediaCategories.Exam, workspaceDisplayString, workspaceDisplayIcon, workspaceDisplayIconKey, workspaceDisplayToolTip, workspaceDisplayToolTipOnDisabled, workspaceDisplayWithHyphen);
		}

		// Registers the workspace for navigation with the same key, category, display name, icon
		// and icon key as the open-media overload, but without tooltips.
		private static void RegisterImaging3dModuleInWithCategory(IMediaWorkspaceNavigationRegistrar mediaWorkspaceNavigationRegistrar)
		{
			var workspaceDisplayString = Properties.ExaminationDeskFriendlyTypeName;
			var workspaceDisplayIcon = Evvovik.Imaging3D.Resources.Properties.UIResources.Icon3DExaminationDesk;
			var workspaceDisplayIconKey = "UIControls_Icon3DExamination";

			mediaWorkspaceNavigationRegistrar.RegisterWorkspaceForMediaWorkspaceNavigation("Examination3D", OpenMediaCategories.Exam, workspaceDisplayString, workspaceDisplayIcon, workspaceDisplayIconKey);
		}
	}
}
