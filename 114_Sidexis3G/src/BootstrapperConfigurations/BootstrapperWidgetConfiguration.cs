/*
 * Registers the shell's toolbar widgets with the container when the bootstrapper runs this
 * configuration. One rotate-and-mirror widget, built from a model and a view factory, is limited
 * to the light desk and media compare toolbars. A row of command and toggle widgets for
 * brightness, contrast, clipping, measurement, drawing and text goes to LeftBottom on every
 * toolbar, split into AnalysisGroup1 and AnalysisGroup2. A frame info widget goes to RightTop.
 * Each registration is a separate container call, and none uses the result of another.
 */
using System.Collections.Generic;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Shell.Widgets.Widget;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.Widget;

namespace Sidexis3G.BootstrapperConfigurations
{
    /// <summary>
    /// The attribute ties this configuration to the Shell application layer, the same layer whose
    /// requirement GetConfiguration passes when it collects mappings.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Shell)]
    public class BootstrapperWidgetConfiguration : OwsBootstrapperConfigurationBase
    {
        #region Methods
        
        /// <summary>
        /// Each command and toggle registration passes its arguments in one order: toolbar
        /// categories, placement, icon, a string key, enabled tooltip, disabled tooltip, group
        /// name. This holds for all of them except the final RegisterWidget call.
        /// </summary>
        public override void ConfigureContainer(IOwsContainer container)
        {
            // This is the only registration that names its toolbar categories in an explicit list
            // instead of ToolbarRegistrationCategory.All. It is also the only one that loads its
            // icon from a pack URI rather than a resource property, and the only one in
            // "DefaultGroup". The view factory is generic over the same model type, so the two
            // type arguments must change together.
            container.RegisterCommandWidget<RotateAndMirrorWidgetModel, RotateAndMirrorWidgetViewFactory<RotateAndMirrorWidgetModel>>(
                new List<IRegistrationCategory>() {ToolbarRegistrationCategory.LightDesk, ToolbarRegistrationCategory.MediaCompare},
                WidgetCategories.LeftTop,
                "pack://application:,,,/VelnoLin.Resources;component/Icons/IconRotationAndMirroring.png",
                "UIControls_IconRotate_Free",
                VelnoLin.Resources.Properties.BasicResources.FrameRotationAndMirroringTooltip,
                VelnoLin.Resources.Properties.BasicResources.FrameRotationAndMirroringDisabledTooltip, 
                "DefaultGroup");
            // This call starts AnalysisGroup1 and passes null where the other registrations pass a
            // string key, so that slot is optional for toggle widgets at least.
            container.RegisterToggleCommandWidget<ToggleDensityMeasurementCommandWidget>(
                ToolbarRegistrationCategory.All,
                WidgetCategories.LeftBottom,
                VelnoLin.Shell.Resources.Properties.WidgetIcons.Icon_DensityMeasurement,
                null,
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledToggleDensityMeasurementCommandWidget,
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledToggleDensityMeasurementCommandWidget,
                "AnalysisGroup1");
            // This is the only plain command widget in the LeftBottom groups; the rest register
            // through RegisterToggleCommandWidget.
            container.RegisterCommandWidget<ResetBrightnessContrastCommandWidget>
                (ToolbarRegistrationCategory.All,
                WidgetCategories.LeftBottom,
                VelnoLin.Shell.Resources.Properties.WidgetIcons.Icon_ResetBrightnessContrastCommandWidget,
                "UIControls_IconContrast_Reset",
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledResetBrightnessContrastCommandWidget,
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledResetBrightnessContrastCommandWidget,
                "AnalysisGroup1");
            container.RegisterToggleCommandWidget<ToggleAdjustmentModeCommandWidget>
                (ToolbarRegistrationCategory.All,
                WidgetCategories.LeftBottom,
                VelnoLin.Shell.Resources.Properties.WidgetIcons.Icon_ToggleAdjustmentModeCommandWidget,
                "UIControls_IconContrast_Brightness",
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledToggleAdjustmentModeCommandWidget,
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledToggleAdjustmentModeCommandWidget,
                "AnalysisGroup1");
            // Clipping3D is the last widget that names AnalysisGroup1. A new widget for that group
            // takes the same final argument.
            container.RegisterToggleCommandWidget<ToggleClipping3DCommandWidget>(
                ToolbarRegistrationCategory.All,
                WidgetCategories.LeftBottom,
                VelnoLin.Shell.Resources.Properties.WidgetIcons.Icon_ToggleClipping3DCommandWidget,
                "UIControls_IconClipping3D",
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledToggleClipping3DCommandWidget,
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledToggleClipping3DCommandWidget,
                "AnalysisGroup1");
            
            // AnalysisGroup2 begins here. Reference measurement, free-line drawing, distance,
            // angle and free text all pass that group name.
            container.RegisterToggleCommandWidget<ToggleReferenceMeasurementCommandWidget>(
                ToolbarRegistrationCategory.All, 
                WidgetCategories.LeftBottom,
                VelnoLin.Shell.Resources.Properties.WidgetIcons.Icon_ToggleReferenceMeasurementCommandWidget,
                "UIControls_IconMeasurementReference",
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledToggleReferenceMeasurementCommandWidget,
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledToggleReferenceMeasurementCommandWidget,
                "AnalysisGroup2");
            
            container.RegisterToggleCommandWidget<ToggleFreeLineDrawingCommandWidget>(
                ToolbarRegistrationCategory.All,
                WidgetCategories.LeftBottom,
                VelnoLin.Shell.Resources.Properties.WidgetIcons.Icon_ToggleFreeLineDrawingCommandWidget,
                "UIControls_IconFreeLineDrawing",
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledToggleFreeLineDrawingCommandWidget,
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledToggleFreeLineDrawingCommandWidget, 
                "AnalysisGroup2");
            
            container.RegisterToggleCommandWidget<ToggleDistanceMeasurementCommandWidget>(
                ToolbarRegistrationCategory.All,
                WidgetCategories.LeftBottom,
                VelnoLin.Shell.Resources.Properties.WidgetIcons.Icon_ToggleDistanceMeasurementCommandWidget,
                "UIControls_IconMeasurement",
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledToggleDistanceMeasurementCommandWidget,
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledToggleDistanceMeasurementCommandWidget,  
                "AnalysisGroup2");
            container.RegisterToggleCommandWidget<ToggleAngleMeasurementCommandWidget>
                (ToolbarRegistrationCategory.All,
                WidgetCategories.LeftBottom,
                VelnoLin.Shell.Resources.Properties.WidgetIcons.Icon_ToggleAngleMeasurementCommandWidget,
                "UIControls_IconMeasurementAngle",
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledToggleAngleMeasurementCommandWidget,
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledToggleAngleMeasurementCommandWidget,
                "AnalysisGroup2");
            // The icon argument is null here, while every other LeftBottom widget passes a
            // WidgetIcons resource. This widget therefore supplies only the string key and the
            // tooltips.
            container.RegisterToggleCommandWidget<ToggleFreeTextCommandWidget>
                (ToolbarRegistrationCategory.All, WidgetCategories.LeftBottom,
                null, 
                "UIControls_IconTextAnnotation",
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledToggleFreeTextCommandWidget,
                VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledToggleFreeTextCommandWidget,
                "AnalysisGroup2");
            // This widget is registered with a view factory and a WidgetPresentationSize. It takes
            // no icon, key, tooltips or group, unlike the command widgets above.
            container.RegisterWidget<MediaFrameInfoWidget, MediaFrameInfoWidgetViewFactory>
                (ToolbarRegistrationCategory.All,
                WidgetCategories.RightTop,
                WidgetPresentationSize.Middle);
        }
        #endregion
    }
}
