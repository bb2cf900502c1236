/*
 * Wires the reporting module into the host container in three phases. OnPreInitialization
 * registers the report template provider, the preview print workflow, the report builder rules
 * with their evaluator, and two print actions. OnInitialization registers the print toolbar, its
 * view and model, and the print, zoom, fit, printer and anonymization widgets. OnStartUp runs the
 * toolbar startup delegate that OnInitialization captured, then resolves the print model and the
 * report service. OnInitialization therefore has to run before OnStartUp, or the toolbar startup
 * step is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Reporting.Widgets;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Shell.Widgets;
using Evvovik.Sidexis.Business.Common.Reporting;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.RuleEvaluation;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using VelnoLin.Tools.Extensions.Container;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.Widget;
using Evvovik.Reporting.Toolbar;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace Evvovik.Reporting
{
    [OwsModule(ModuleName = "Evvovik.Reporting", DependsOn = new[] { "Sidexis3GApp" }, IsLegacy = false, LoadOrder = 100000)]
    public class Module : OwsModuleBase
    {
        // Holds the delegate returned by RegisterToolbar in OnInitialization until OnStartUp runs
        // it. It stays null if OnInitialization never ran, which is why the call site uses a
        // null-conditional invoke.
        private Action<IOwsContainer> _startupPrintMediaToolBar;

        public override Uri ModuleResourceDictionaryUri => new Uri("pack://application:,,,/Evvovik.ReportingModule;component/Resources/ModuleResourceDictionary.xaml");

        public override void OnPreInitialization(IOwsContainer container)
        {
            container.Register<IReportTemplateProvider, ReportTemplateProvider>();
            container.Register<IPrintWorkflow, PreviewPrintWorkflow>();
            // Maps the rule sequence to an array type, so a consumer can ask for every
            // IReportBuilderRule at once. The two rules below are that sequence's members.
            container.Register<IEnumerable<IReportBuilderRule>, IReportBuilderRule[]>();
            // Each rule is registered under a freshly generated GUID name, so the two
            // registrations never share a key. Each rule pairs a model type (here a single media
            // frame, next a media workspace) with the report builder used for it.
            container.Register<IReportBuilderRule, ReportBuilderRule<IMediaFrameModel, MediaFrameSingleImageReportBuilder>>(Guid.NewGuid().ToString());
            container.Register<IReportBuilderRule, ReportBuilderRule<IMediaWorkspaceModel, MediaWorkspaceReportBuilder>>(Guid.NewGuid().ToString());
            // The evaluator is typed over IReportBuilderRule and Type, matching rules whose
            // generic model argument is a Type.
            container.Register<IRuleEvaluator<IReportBuilderRule, Type>, RuleEvaluator<IReportBuilderRule, Type>>();
            // Registers the print actions for a single image and for a whole workspace. They line
            // up with the two report builder rules above.
            container.RegisterPrintAction<StandardImagePrintAction>();
            container.RegisterPrintAction<StandardWorkspacePrintAction>();
        }

        public override void OnInitialization(IOwsContainer container)
        {
            // Registers the print toolbar with its visibility controller, widget collect policy
            // and localized title. The returned delegate is kept rather than run now, and is
            // invoked in OnStartUp.
            _startupPrintMediaToolBar = container.RegisterToolbar<IToolbarView, PrintMediaToolbarVisibilityController, PrintMediaWidgetCollectPolicy>(Resources.Properties.Resources.Label_ToolbarTitle);
            container.Register<IToolbarView, ToolbarView>();
            container.Register<PrintMediaModel>();
            // Both print widgets go into every toolbar category under the print destination group.
            // Each gets a pack-URI icon, a UI key string, and separate tooltips for the enabled
            // and disabled states.
            container.RegisterCommandWidget<ImagePrintWidget, PrintWidgetViewFactory<ImagePrintWidget>>(
              ToolbarRegistrationCategory.All, WidgetCategories.PrintDestination,
              @"pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconPrint.png",
             "UIControls_IconPrinter", VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledSingleImagePrintCommandWidget, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledSingleImagePrintCommandWidget);
            container.RegisterCommandWidget<WorkspacePrintWidget, PrintWidgetViewFactory<WorkspacePrintWidget>>(
                ToolbarRegistrationCategory.All, WidgetCategories.PrintDestination,
                @"pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconMultiplePrint.png",
               "UIControls_IconMultiplePrint",
               VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledMultipleImagePrintCommandWidget, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledMultipleImagePrintCommandWidget);

            // The zoom and fit widgets are registered only for the print preview toolbar, in the
            // style group. Each one only selects a PrintPreviewAction value.
            container.RegisterCommandWidget<ZoomInWidget>(ToolbarRegistrationCategory.PrintPreview, WidgetCategories.Style,
                Resources.Properties.UIResources.Icon_ZoomInWidget,
                ToolTip: Resources.Properties.Resources.ToolTip_EnabledZoomInWidget, DisabledToolTip: Resources.Properties.Resources.ToolTip_DisabledZoomInWidget);
            container.RegisterCommandWidget<ZoomOutWidget>(ToolbarRegistrationCategory.PrintPreview, WidgetCategories.Style,
                Resources.Properties.UIResources.Icon_ZoomOutWidget,
                ToolTip: Resources.Properties.Resources.ToolTip_EnabledZoomOutWidget, DisabledToolTip: Resources.Properties.Resources.ToolTip_DisabledZoomOutWidget);
            container.RegisterCommandWidget<FitToWholePageWidget>(ToolbarRegistrationCategory.PrintPreview, WidgetCategories.Style,
                Resources.Properties.UIResources.Icon_ShowFitWholePage,
                ToolTip: Resources.Properties.Resources.ToolTip_EnabledFitToWholePageWidget, DisabledToolTip: Resources.Properties.Resources.ToolTip_DisabledFitToWholePageWidget);
            container.RegisterCommandWidget<FitToWidthWidget>(ToolbarRegistrationCategory.PrintPreview, WidgetCategories.Style,
                Resources.Properties.UIResources.Icon_ShowFitToWidth,
                ToolTip: Resources.Properties.Resources.ToolTip_EnabledFitToWidthWidget, DisabledToolTip: Resources.Properties.Resources.ToolTip_DisabledFitToWidthWidget);
            container.RegisterCommandWidget<ShowActualSizeWidget>(ToolbarRegistrationCategory.PrintPreview, WidgetCategories.Style,
                Resources.Properties.UIResources.Icon_ShowActualSize,
                ToolTip: Resources.Properties.Resources.ToolTip_EnabledShowActualSizeWidget, DisabledToolTip: Resources.Properties.Resources.ToolTip_DisabledShowActualSizeWidget);

            // Printer selection and printer settings get their own view factories and large
            // presentation size. Both are limited to the print preview toolbar.
            container.RegisterWidget<PrinterSelectionWidget, PrinterSelectionWidgetViewFactory>(ToolbarRegistrationCategory.PrintPreview, Resources.Properties.Resources.PrintingToolbar_PrinterCategoryDisplayName, WidgetPresentationSize.Large);
            container.RegisterWidget<PrinterSettingsWidget, PrinterSettingsWidgetViewFactory>(ToolbarRegistrationCategory.PrintPreview, Resources.Properties.Resources.PrintingToolbar_PrinterSettingsCategoryDisplayName, WidgetPresentationSize.Large);

            // The anonymization toggle reuses the printer settings display name as its category.
            // It therefore appears in the same group as the settings widget registered above.
            container.RegisterToggleCommandWidget<AnonymizedPatientInfoWidget>(ToolbarRegistrationCategory.PrintPreview, Resources.Properties.Resources.PrintingToolbar_PrinterSettingsCategoryDisplayName,
                Resources.Properties.UIResources.Icon_AnonymizedPatientInfoWidget,
                ToolTip: Resources.Properties.Resources.ToolTip_EnabledAnonymizedPatientInfoWidget, DisabledToolTip: Resources.Properties.Resources.ToolTip_DisabledAnonymizedPatientInfoWidget);
        }

        public override void OnStartUp(IOwsContainer container)
        {
            // Finishes the toolbar registration started in OnInitialization. It does nothing if
            // the delegate was never assigned.
            _startupPrintMediaToolBar?.Invoke(container);
            // Resolved only so the print model is created at startup. The returned instance is
            // discarded.
            container.Resolve<PrintMediaModel>();

            //init needed managers
            container.Resolve<IReportService>();
        }
    }
}
