/*
 * Registers the 3D examination workspace with the host application. It maps its services, views
 * and view models in the container, then announces the "Examination3D" workspace type to workspace
 * sorting, the open-media control, media workspace navigation and the workspace manager, and adds
 * its toolbar and five view-switching command widgets. The configuration is loaded once in the
 * constructor and used only to pick one tooltip. OnInitialization stores a toolbar startup action
 * that OnStartUp runs after it registers the session icon, so OnInitialization has to run first
 * for the toolbar to start.
 */
namespace Evvovik.Presentation.Imaging3D;

using System;
using System.Windows;
using VelnoLin.Tools.Extensions;
using Business.Imaging3D;
using Business.Imaging3D.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Imaging3D.Resources.Properties;
using Evvovik.Presentation.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Layouts;
using Evvovik.Sidexis.Business.Common.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Common.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation;
using Evvovik.Sidexis.Presentation.Common.Widget;
using Resources = Evvovik.Imaging3D.Resources.Properties.Resources;
using Imaging3DUIResources = Evvovik.Imaging3D.Resources.Properties.UIResources;
using UIResources = Evvovik.Sidexis.Common.Resources.Properties.UIResources;

/// <summary>
/// The module is named "Presentation.Imaging3D" and lists two module names it depends on; the load
/// order and legacy flag are passed to the host's module loader through this attribute.
/// </summary>
[OwsModule(ModuleName = "Presentation.Imaging3D", DependsOn = ["Evvovik.Filters", "Presentation.Sidexis3GApp"], LoadOrder = 100000, IsLegacy = false)]
public class Imaging3DModule : OwsModuleBase
{
    private readonly Uri _moduleResourceUri = new Uri("pack://application:,,,/Evvovik.Presentation.Imaging3DModule;component/Resources/ModuleResourceDictionary.xaml");
    private readonly PresentationConfiguration _configuration;
    /// <summary>
    /// Set only in OnInitialization from the toolbar registration, and passed to InvokeIfNotNull in
    /// OnStartUp.
    /// </summary>
    private Action<IOwsContainer>? _startupImaging3DToolBar;

    /// <summary>
    /// Initializes a new instance of the <see cref="Imaging3DModule"/> class.
    /// </summary>
    /// <param name="configuration">The configuration of the application.</param>
    public Imaging3DModule(IOwsCategorizedConfiguration configuration)
    {
        // Station-specific settings win; if none are stored, the global settings are used, and if
        // those are also missing a default PresentationConfiguration is created.
        this._configuration = configuration.LoadStationSpecificConfigurationFor<PresentationConfiguration>() ?? configuration.LoadGlobalConfigurationFor<PresentationConfiguration>() ?? new PresentationConfiguration();
    }

    /// <inheritdoc/>
    public override Uri ModuleResourceDictionaryUri => this._moduleResourceUri;

    /// <inheritdoc />
    public override void OnInitialization(IOwsContainer container)
    {
        container.Register<IImaging3DLayoutProviderFactory, Imaging3DLayoutProviderFactory>();
        container.Register<IImaging3DLayoutViewModelFactory, Imaging3DLayoutViewModelFactory>();
        container.Register<IInspectableMediaFrameVolPanoramaViewModel, InspectableMediaFrameVolPanoramaViewModel>();
        container.Register<IPanoramaInspectorViewModel, PanoramaInspectorViewModel>();

        container.Register<IImaging3DWorkspace, Imaging3DWorkspace>();

        container.Register<ISidexisMediaFrameSliceViewModel, SidexisMediaFrameSliceViewModel>();
        container.Register<ISidexisMediaFrameVol3DViewModel, SidexisMediaFrameVol3DViewModel>();

        container.Register<IImaging3DWorkspaceView, Imaging3DWorkspaceView>();
        container.Register<IImaging3DWorkspaceViewModel, Imaging3DWorkspaceViewModel>();

        // The media manager is captured by the ranking lambda below, so it is used each time a
        // media summary is ranked, not only during initialization.
        var mediaManager = container.Resolve<VelnoLin.Business.MediaManagement.Contracts.IMediaManager>();
        var workspaceSelectionOrderRegistrar = container.Resolve<VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection.IOrderHintBasedMediaWorkspaceSorterRegistrar>();
        // The order hint for "Examination3D" is 100 when TryRetrieveVolumeDirectly returns a
        // volume for the media summary and 210 when it returns null.
        workspaceSelectionOrderRegistrar.RegisterWorkspaceType(
            "Examination3D",
            mediaSummary => Imaging3DWorkspace.TryRetrieveVolumeDirectly(mediaManager, mediaSummary) != null ? 100 : 210);

        // The same "Examination3D" key is used for sorting, open media, navigation and the session
        // icon in OnStartUp; keep every occurrence identical so they refer to one workspace type.
        var openMediaRegistrar = container.Resolve<IOpenMediaRegistrar>();
        openMediaRegistrar.RegisterWorkspaceInOpenMediaControl(
            "Examination3D",
            OpenMediaCategories.Exam,
            Resources.ExaminationDeskFriendlyTypeName,
            Imaging3DUIResources.Icon3DExaminationDesk,
            "UIControls_Icon3DExamination",
            Resources.Tooltip_EnabledViewIn3DExamination,
            Resources.Tooltip_DisabledViewIn3DExamination,
            Resources.ExaminationDeskFriendlyTypeNameWithHyphen);

        var mediaWorkspaceNavigationRegistrar = container.Resolve<IMediaWorkspaceNavigationRegistrar>();
        mediaWorkspaceNavigationRegistrar.RegisterWorkspaceForMediaWorkspaceNavigation(
            "Examination3D",
            OpenMediaCategories.Exam,
            Resources.ExaminationDeskFriendlyTypeName,
            Imaging3DUIResources.Icon3DExaminationDesk,
            "UIControls_Icon3DExamination");

        var mediaWorkspaceManager = container.Resolve<IMediaWorkspaceManager>();
        // Resolving the interface registered above yields an Imaging3DWorkspace, which serves as
        // the prototype for the workspace manager.
        var imaging3DPrototype = container.Resolve<IImaging3DWorkspace>();

        // The explicit cast throws InvalidCastException if the resolved workspace does not
        // implement IMediaWorkspacePrototype.
        mediaWorkspaceManager.RegisterPrototype((IMediaWorkspacePrototype)imaging3DPrototype);

        // RegisterToolbar returns an action rather than starting the toolbar now; it is kept until
        // OnStartUp.
        this._startupImaging3DToolBar = container.RegisterToolbar<IToolbarView, Imaging3DToolbarVisibilityController, Imaging3DWidgetCollectPolicy>(Resources.Title_Toolbar);
        container.Register<IToolbarView, ToolbarView>();

        // The disabled tooltip is filled with the AP label when CephProjectionType is AP and with
        // the PA label for any other value.
        var disabledChangeViewToApPaTooltip = string.Format(Resources.Tooltip_DisabledChangeViewToApPaWidget, this._configuration.CephProjectionType == CephProjectionType.AP ? MFTypeResources.Label_Ceph_Frontal_AP : MFTypeResources.Label_Ceph_Frontal_PA);

        // The five widgets share category, widget category, the null argument, the true flag and
        // the "DefaultGroup" group; they differ only in icon and tooltips, and only the AP/PA
        // widget uses the computed disabled tooltip.
        container.RegisterCommandWidget<ChangeViewToGalaxisWidget>(ToolbarRegistrationCategory.All, WidgetCategories.Categorized, UIResources.Icon_3DView, null, Resources.Tooltip_EnabledChangeViewToGalaxisWidget, Resources.Tooltip_DisabledChangeViewToGalaxisWidget, true, "DefaultGroup");
        container.RegisterCommandWidget<ChangeViewToApPaWidget>(ToolbarRegistrationCategory.All, WidgetCategories.Categorized, UIResources.Icon_CephAPView, null, Resources.Tooltip_EnabledChangeViewToApPaWidget, disabledChangeViewToApPaTooltip, true, "DefaultGroup");
        container.RegisterCommandWidget<ChangeViewToLateralWidget>(ToolbarRegistrationCategory.All, WidgetCategories.Categorized, UIResources.Icon_CephLateralView, null, Resources.Tooltip_EnabledChangeViewToLateralWidget, Resources.Tooltip_DisabledChangeViewToLateralWidget, true, "DefaultGroup");
        container.RegisterCommandWidget<ChangeViewToMprWidget>(ToolbarRegistrationCategory.All, WidgetCategories.Categorized, UIResources.Icon_MprView, null, Resources.Tooltip_EnabledChangeViewToMprWidget, Resources.Tooltip_DisabledChangeViewToMprWidget, true, "DefaultGroup");
        container.RegisterCommandWidget<ChangeViewToEndoWidget>(ToolbarRegistrationCategory.All, WidgetCategories.Categorized, UIResources.Icon_EndoView, null, Resources.Tooltip_EnabledChangeViewToEndoWidget, Resources.Tooltip_DisabledChangeViewToEndoWidget, true, "DefaultGroup");

        // The prototype, the sorter registrar and the workspace manager resolved above are passed
        // to Teardown once their registrations are done.
        container.Teardown(imaging3DPrototype);
        container.Teardown(workspaceSelectionOrderRegistrar);
        container.Teardown(mediaWorkspaceManager);
    }

    /// <inheritdoc />
    public override void OnStartUp(IOwsContainer container)
    {
        // The icon for "Examination3D" sessions is registered at startup as an absolute pack URI
        // into the common resources assembly.
        var sessionIconRegistrar = container.Resolve<IMediaSessionIconRegistrar>();
        sessionIconRegistrar.RegisterIconForWorkspaceType("Examination3D", new Uri(@"pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Icon3DExamination.png", UriKind.Absolute));

        // Runs the toolbar startup action saved during initialization, now with the startup
        // container.
        this._startupImaging3DToolBar.InvokeIfNotNull(container);
    }
}
