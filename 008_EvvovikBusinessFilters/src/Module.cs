/*
 * Sets up the view-filter feature when the module loads. Initialization registers seven filter
 * types under their type names, then six filter factories, then eight toolbar widgets. At startup
 * the module resolves a median filter through the filter locator and runs it once over a pinned
 * four-byte grey image, writing the result back into the same buffer. The OwsModule attribute
 * gives the module's name and load order to the module system.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Filters.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;
using System;
using System.Runtime.InteropServices;

namespace Evvovik.Business.Filters
{
    /// <inheritdoc />
    [OwsModule(ModuleName = "Business.Filters", IsLegacy = false, LoadOrder = 100000)]
    public class Module : OwsModuleBase
    {
        #region Overrides of OwsModuleBase

        /// <summary>
        /// Filters and factories are registered before the widgets, and each widget later creates
        /// one of the filters registered here.
        /// </summary>
        public override void OnInitialization(IOwsContainer container)
        {
            RegisterFilter(container);
            RegisterFilterFactories(container);
            RegisterWidgets(container);
        }

        /// <summary>
        /// Runs the base startup first. It then applies a median filter once to a tiny image, and
        /// the pixel output of that run is never read.
        /// </summary>
        public override void OnStartUp(IOwsContainer container)
        {
            base.OnStartUp(container);
            // Four bytes are one row of four Gray8 pixels, which matches Width 4, Height 1 and
            // Stride 4 below.
            var data = new byte[4];
            var pinnedData = default(GCHandle);
            try
            {
                // Pinning keeps the array in one place in memory so the raw address given to
                // FilterData2D stays valid while the filter runs.
                pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);

                // The locator is asked for a filter matching default median parameters, and the
                // result is used without a null check.
                var filter = container.Resolve<IFilterLocator>().TryGetViewFilterInstance(new MedianFilterParameters());
                var tempFilter = new FilterData2D
                {
                    Data = pinnedData.AddrOfPinnedObject(),
                    Format = PixelColorFormat.Gray8,
                    Height = 1,
                    MaxGrayValue = byte.MaxValue,
                    Stride = 4,
                    Width = 4
                };


                // The same descriptor is used as input and output, so the filter writes its result
                // over its own source buffer.
                filter.SetInput(tempFilter);
                filter.SetOutput(tempFilter);

                filter.Apply();
            }
            finally
            {
                // Frees the pin whether Resolve, SetInput or Apply threw or not. The IsAllocated
                // check skips the free when Alloc itself failed and the handle is still at its
                // default value.
                if (pinnedData.IsAllocated)
                    pinnedData.Free();
            }
        }

        /// <summary>
        /// Each filter is registered against IOwsViewFilter under its own type name. The names
        /// differ, so the seven registrations can sit side by side under one interface.
        /// </summary>
        private static void RegisterFilter(IOwsContainer container)
        {
            container.Register<IOwsViewFilter, CLAHEFilter>(nameof(CLAHEFilter));
            container.Register<IOwsViewFilter, DAKFilter>(nameof(DAKFilter));
            container.Register<IOwsViewFilter, LowPassFilter>(nameof(LowPassFilter));
            container.Register<IOwsViewFilter, MedianFilter>(nameof(MedianFilter));
            container.Register<IOwsViewFilter, ReliefFilter>(nameof(ReliefFilter));
            container.Register<IOwsViewFilter, UnsharpFilter>(nameof(UnsharpFilter));
            container.Register<IOwsViewFilter, InversionFilter>(nameof(InversionFilter));
        }

        /// <summary>
        /// All six factories share one service interface. A new random GUID per call gives each one
        /// a distinct registration name, so a factory has to be found through its interface rather
        /// than by a known key.
        /// </summary>
        private static void RegisterFilterFactories(IOwsContainer container)
        {
            container.Register<IOwsFilterFactory<IOwsViewFilter>, UnsharpFilterFactory>(Guid.NewGuid().ToString());
            container.Register<IOwsFilterFactory<IOwsViewFilter>, MedianFilterFactory>(Guid.NewGuid().ToString());
            container.Register<IOwsFilterFactory<IOwsViewFilter>, CLAHEFilterFactory>(Guid.NewGuid().ToString());
            container.Register<IOwsFilterFactory<IOwsViewFilter>, ReliefFilterFactory>(Guid.NewGuid().ToString());
            container.Register<IOwsFilterFactory<IOwsViewFilter>, LowPassFilterFactory>(Guid.NewGuid().ToString());
            container.Register<IOwsFilterFactory<IOwsViewFilter>, InversionFilterFactory>(Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Registers eight widgets, all for every examination workspace and in the ViewFilter
        /// category with group "AnalysisGroupFilter". Each one gets an icon, a string key, and
        /// separate enabled and disabled tooltips. Seven are plain command widgets and pseudo
        /// colours is registered as a toggle.
        /// </summary>
        private static void RegisterWidgets(IOwsContainer container)
        {
            container.RegisterCommandWidget<ResetFilterCommandWidget>(
                ToolbarRegistrationCategory.AllExaminationWorkspaces,
                WidgetCategories.ViewFilter,
                WidgetIcons.Icon_ResetFilterCommandWidget,
                "UIControls_IconResetFilter",
                WidgetResources.ToolTip_EnabledResetFilterCommandWidget,
                WidgetResources.ToolTip_NoFilterApplied_DisabledResetFilterCommandWidget,
                "AnalysisGroupFilter");

            container.RegisterCommandWidget<ReliefCommandWidget>(
                ToolbarRegistrationCategory.AllExaminationWorkspaces,
                WidgetCategories.ViewFilter,
                WidgetIcons.Icon_ReliefCommandWidget,
                "UIControls_IconReliefFilter",
                WidgetResources.ToolTip_EnabledReliefCommandWidget,
                WidgetResources.ToolTip_DisabledReliefCommandWidget,
                "AnalysisGroupFilter");

            container.RegisterCommandWidget<SharpenCommandWidget>(
                ToolbarRegistrationCategory.AllExaminationWorkspaces,
                WidgetCategories.ViewFilter,
                WidgetIcons.Icon_SharpenCommandWidget,
                "UIControls_IconSharpenFilter",
                WidgetResources.ToolTip_EnabledSharpenCommandWidget,
                WidgetResources.ToolTip_DisabledSharpenCommandWidget,
                "AnalysisGroupFilter");

            container.RegisterCommandWidget<NoiseReductionCommandWidget>(
                ToolbarRegistrationCategory.AllExaminationWorkspaces,
                WidgetCategories.ViewFilter,
                WidgetIcons.Icon_NoiseReductionCommandWidget,
                "UIControls_IconNoiseReductionFilter",
                WidgetResources.ToolTip_EnabledNoiseReductionCommandWidget,
                WidgetResources.ToolTip_DisabledNoiseReductionCommandWidget,
                "AnalysisGroupFilter");

            container.RegisterCommandWidget<OptimizationContrastCommandWidget>(
                ToolbarRegistrationCategory.AllExaminationWorkspaces,
                WidgetCategories.ViewFilter,
                WidgetIcons.Icon_OptimizationContrastCommandWidget,
                "UIControls_IconOptimizationContrastFilter",
                WidgetResources.ToolTip_EnabledOptimizationContrastCommandWidget,
                WidgetResources.ToolTip_DisabledOptimizationContrastCommandWidget,
                "AnalysisGroupFilter");

            // The low-pass widget uses the Gaussian blur icon and the "UIControls_IconBlurFilter"
            // key.
            container.RegisterCommandWidget<LowpassFilterCommandWidget>(
                ToolbarRegistrationCategory.AllExaminationWorkspaces,
                WidgetCategories.ViewFilter,
                WidgetIcons.Icon_GaussianBlurCommandWidget,
                "UIControls_IconBlurFilter",
                WidgetResources.ToolTip_EnabledLowpassCommandWidget,
                WidgetResources.ToolTip_DisabledLowpassCommandWidget,
                "AnalysisGroupFilter");

            container.RegisterCommandWidget<InversionFilterCommandWidget>(
                ToolbarRegistrationCategory.AllExaminationWorkspaces,
                WidgetCategories.ViewFilter,
                WidgetIcons.Icon_InversionCommandWidget,
                "UIControls_IconInversionFilter",
                WidgetResources.ToolTip_EnabledInversionCommandWidget,
                WidgetResources.ToolTip_DisabledInversionCommandWidget,
                "AnalysisGroupFilter");

            // Registered as a toggle, so the widget can show an on/off state through IsChecked.
            container.RegisterToggleCommandWidget<PseudoColorsFilterCommandWidget>(
                ToolbarRegistrationCategory.AllExaminationWorkspaces,
                WidgetCategories.ViewFilter,
                WidgetIcons.Icon_PseudoColorsCommandWidget,
                "UIControls_IconPseudoColorsFilter",
                WidgetResources.ToolTip_EnabledPseudoColorsCommandWidget,
                WidgetResources.ToolTip_DisabledPseudoColorsCommandWidget,
                "AnalysisGroupFilter");
        }
        #endregion Overrides of OwsModuleBase
    }
}
