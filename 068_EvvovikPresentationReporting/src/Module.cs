/*
 * Registers the reporting and printing services, print widgets and the print-preview toolbar with
 * the container across the three module lifecycle phases. OnPreInitialization only maps interfaces
 * to implementations, including the report builder rules and print actions. OnInitialization
 * registers the toolbar and every widget, and keeps the toolbar's startup delegate in a field.
 * OnStartUp runs that delegate and then resolves two services so their instances are created at
 * startup. OnInitialization must run before OnStartUp, because the delegate field is set only
 * there.
 */
using System;
using System.Collections.Generic;
using Evvovik.Business.Reporting;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Business.Reporting.Toolbar;
using Evvovik.Business.Reporting.Widgets;
using Evvovik.Presentation.Reporting.Contracts;
using Evvovik.Presentation.Reporting.Widgets;
using Evvovik.Reporting.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Reporting;
using Evvovik.Sidexis.Presentation.Common.Widget;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.RuleEvaluation;
using VelnoLin.Tools.Extensions;
using WidgetResources = VelnoLin.Shell.Resources.Properties.WidgetResources;

namespace Evvovik.Presentation.Reporting
{
  [OwsModule(
    ModuleName = "Presentation.Reporting",
    LoadOrder = 100000,
    IsLegacy = false)]
  public class Module : OwsModuleBase
  {
    /// <summary>
    /// Built once per module instance and handed out unchanged by ModuleResourceDictionaryUri.
    /// </summary>
    private readonly Uri _moduleResourceUri = new Uri(
      "pack://application:,,,/Evvovik.Presentation.ReportingModule;component/Resources/ModuleResourceDictionary.xaml");

    /// <summary>
    /// Holds the delegate returned by RegisterToolbar in OnInitialization. It stays null until
    /// then, and OnStartUp passes it the container.
    /// </summary>
    private System.Action<IOwsContainer> _startupPrintMediaToolBar;

    public override Uri ModuleResourceDictionaryUri
    {
      get { return _moduleResourceUri; }
    }

    /// <summary>
    /// Only registers mappings here. Nothing is resolved, so the order of these calls does not
    /// depend on one service already existing.
    /// </summary>
    public override void OnPreInitialization(IOwsContainer container)
    {
      //Printing
      container.Register<IPrintMediaView, PrintMediaView>();
      container.Register<IPrintMediaViewModel, PrintMediaViewModel>();

      container.Register<IReportTemplateProvider, ReportTemplateProvider>();
      container.Register<IPrintWorkflow, PreviewPrintWorkflow>();

      // The rule collection resolves as an array. Each rule below is registered under a freshly
      // generated GUID name, so the two registrations have different keys and neither replaces the
      // other.
      container.Register<IEnumerable<IReportBuilderRule>, IReportBuilderRule[]>();
      // Each rule pairs a model type with the report builder for it. Here a single media frame
      // model goes to the single-image builder, and a media workspace model goes to the workspace
      // builder.
      container.Register<IReportBuilderRule, ReportBuilderRule<IMediaFrameModel, MediaFrameSingleImageReportBuilder>>(
        Guid.NewGuid().ToString());
      container.Register<IReportBuilderRule, ReportBuilderRule<IMediaWorkspaceModel, MediaWorkspaceReportBuilder>>(
        Guid.NewGuid().ToString());

      // Evaluates the registered report builder rules against a Type.
      container.Register<IRuleEvaluator<IReportBuilderRule, Type>,
        RuleEvaluator<IReportBuilderRule, Type>>();

      container.RegisterPrintAction<StandardImagePrintAction>();
      container.RegisterPrintAction<StandardWorkspacePrintAction>();
    }

    /// <summary>
    /// Registers the toolbar, its view and model, and all widgets. The two print widgets use
    /// PrintWidgetViewFactory; the rest use either the default command-widget views or their own
    /// factories.
    /// </summary>
    public override void OnInitialization(IOwsContainer container)
    {
      //Printing
      _startupPrintMediaToolBar = container.RegisterToolbar<IToolbarView, PrintMediaToolbarVisibilityController, PrintMediaWidgetCollectPolicy>(
        Resources.Label_ToolbarTitle);

      container.Register<IToolbarView, ToolbarView>();

      container.Register<IPrintMediaModel, PrintMediaModel>();

      // The print command widgets are registered for every toolbar category. The zoom, printer and
      // anonymization widgets below are registered only for the PrintPreview category.
      container.RegisterCommandWidget<ImagePrintWidget, PrintWidgetViewFactory<ImagePrintWidget>>(
        ToolbarRegistrationCategory.All,
        WidgetCategories.Command,
        "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconPrint.png",
        "UIControls_IconPrinter",
        WidgetResources.ToolTip_EnabledSingleImagePrintCommandWidget,
        WidgetResources.ToolTip_DisabledSingleImagePrintCommandWidget,
        "DefaultGroup");

      container.RegisterCommandWidget<WorkspacePrintWidget, PrintWidgetViewFactory<WorkspacePrintWidget>>(
        ToolbarRegistrationCategory.All,
        WidgetCategories.Command,
        "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconMultiplePrint.png",
        "UIControls_IconMultiplePrint",
        WidgetResources.ToolTip_EnabledMultipleImagePrintCommandWidget,
        WidgetResources.ToolTip_DisabledMultipleImagePrintCommandWidget,
        "DefaultGroup");

      //PrintMedia Toolbar
      container.RegisterCommandWidget<ZoomInWidget>(
        ToolbarRegistrationCategory.PrintPreview,
        WidgetCategories.Zoom,
        UIResources.Icon_ZoomInWidget,
        null,
        Resources.ToolTip_EnabledZoomInWidget,
        Resources.ToolTip_DisabledZoomInWidget,
        "DefaultGroup");

      container.RegisterCommandWidget<ZoomOutWidget>(
        ToolbarRegistrationCategory.PrintPreview,
        WidgetCategories.Zoom,
        UIResources.Icon_ZoomOutWidget,
        null,
        Resources.ToolTip_EnabledZoomOutWidget,
        Resources.ToolTip_DisabledZoomOutWidget,
        "DefaultGroup");

      container.RegisterCommandWidget<FitToWholePageWidget>(
        ToolbarRegistrationCategory.PrintPreview,
        WidgetCategories.Zoom,
        UIResources.Icon_ShowFitWholePage,
        null,
        Resources.ToolTip_EnabledFitToWholePageWidget,
        Resources.ToolTip_DisabledFitToWholePageWidget,
        "DefaultGroup");

      container.RegisterCommandWidget<FitToWidthWidget>(
        ToolbarRegistrationCategory.PrintPreview,
        WidgetCategories.Zoom,
        UIResources.Icon_ShowFitToWidth,
        null,
        Resources.ToolTip_EnabledFitToWidthWidget,
        Resources.ToolTip_DisabledFitToWidthWidget,
        "DefaultGroup");

      container.RegisterCommandWidget<ShowActualSizeWidget>(
        ToolbarRegistrationCategory.PrintPreview,
        WidgetCategories.Zoom,
        UIResources.Icon_ShowActualSize,
        null,
        Resources.ToolTip_EnabledShowActualSizeWidget,
        Resources.ToolTip_DisabledShowActualSizeWidget,
        "DefaultGroup");

      // The printer selection and printer settings widgets use their own view factories and are
      // shown at large size.
      container.RegisterWidget<PrinterSelectionWidget, PrinterSelectionWidgetViewFactory>(
        ToolbarRegistrationCategory.PrintPreview,
        Resources.PrintingToolbar_PrinterCategoryDisplayName,
        WidgetPresentationSize.Large);

      container.RegisterWidget<PrinterSettingsWidget, PrinterSettingsWidgetViewFactory>(
        ToolbarRegistrationCategory.PrintPreview,
        Resources.PrintingToolbar_PrinterSettingsCategoryDisplayName,
        WidgetPresentationSize.Large);

      // A toggle command widget, grouped under the printer-settings category display name.
      container.RegisterToggleCommandWidget<AnonymizedPatientInfoWidget>(
        ToolbarRegistrationCategory.PrintPreview,
        Resources.PrintingToolbar_PrinterSettingsCategoryDisplayName,
        UIResources.Icon_AnonymizedPatientInfoWidget,
        null,
        Resources.ToolTip_EnabledAnonymizedPatientInfoWidget,
        Resources.ToolTip_DisabledAnonymizedPatientInfoWidget,
        "DefaultGroup");
    }

    /// <summary>
    /// Runs the toolbar startup delegate, then resolves the two services. The resolved instances
    /// are thrown away, so the calls matter only because they create the objects.
    /// </summary>
    public override void OnStartUp(IOwsContainer container)
    {
      //Printing
      _startupPrintMediaToolBar.InvokeIfNotNull(container);
      container.Resolve<IReportService>();

      container.Resolve<IPrintMediaModel>();
    }
  }
}
