/*
 * Registers a set of image view filters, their factories and the toolbar command widgets that go
 * with them, then runs one median filter pass when the module starts. OnInitialization hands the
 * container to three static helpers. Filters are keyed by type name, factories by fresh GUID
 * strings, and widgets by type with icon, resource and tooltip data. OnStartUp resolves an
 * IFilterLocator from the container, gets a median filter for default MedianFilterParameters, and
 * applies it in place to a pinned four-byte grayscale buffer. UnsharpFilterFactory builds an
 * UnsharpFilter only from matching parameters.
 */
using System;
using System.Runtime.InteropServices;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Filters.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts;

namespace Evvovik.Business.Filters
{
    /// <summary>
    /// Concrete type that is used by OWS to locate and load a module
    /// </summary>
    [OwsModule(ModuleName = "Evvovik.Filters", IsLegacy = false, LoadOrder = 100000)]
    public class Module : OwsModuleBase
    {
        /// <summary>
        /// Describes the exported objects by that module
        /// </summary>
        public override void OnInitialization(IOwsContainer container)
        {
            RegisterFilter(container);
            RegisterFilterFactories(container);
            RegisterWidgets(container);
        }

        /// <summary>
        /// Calls the base startup first, then applies the median filter once to a zero-filled 4 by
        /// 1 Gray8 image whose memory is pinned so its address stays fixed while the filter reads
        /// and writes it.
        /// </summary>
        public override void OnStartUp(IOwsContainer container)
        {
            base.OnStartUp(container);

            // Four bytes cover Width 4 times Height 1 at one byte per Gray8 pixel. A new array is
            // all zeros.
            byte[] firstDataArray = new byte[4];
            // Starts unallocated so the finally block can tell whether Alloc ran before anything
            // threw.
            GCHandle firstPinnedArray = default(GCHandle);
            try
            {
                firstPinnedArray = GCHandle.Alloc(firstDataArray, GCHandleType.Pinned);
                // The parameters object selects the median filter, and the instance it returns is
                // used directly below.
                IOwsViewFilter applyFilter = container.Resolve<IFilterLocator>().TryGetViewFilterInstance(new MedianFilterParameters());

                FilterData2D filterIn = new FilterData2D();
                // This pointer is valid only while the handle is allocated, so the filter must be
                // applied before the finally block frees it.
                filterIn.Data = firstPinnedArray.AddrOfPinnedObject();
                filterIn.Format = PixelColorFormat.Gray8;
                filterIn.Height = 1;
                filterIn.MaxGrayValue = 0xFF;
                // Stride 4 equals Width 4 times one byte, so rows have no padding and the single
                // row spans exactly the 4-byte array.
                filterIn.Stride = 4;
                filterIn.Width = 4;

                // The output describes the same pinned buffer, so the filter writes its result
                // over its own input.
                FilterData2D filterOut = filterIn;

                // Input and output are set before Apply runs.
                applyFilter.SetInput(filterIn);
                applyFilter.SetOutput(filterOut);
                applyFilter.Apply();
            }
            finally
            {
                // Skips Free when Alloc threw. Otherwise it releases the pin so the garbage
                // collector may move or reclaim the array.
                if (firstPinnedArray.IsAllocated)
                    firstPinnedArray.Free();
            }
        }

        /// <summary>
        /// Each filter is registered as IOwsViewFilter under its type name as key.
        /// typeof(LowPassFilter).Name gives the same string that nameof would. DAKFilter has no
        /// matching factory in RegisterFilterFactories.
        /// </summary>
        private static void RegisterFilter(IOwsContainer container)
        {
            container.Register<IOwsViewFilter, CLAHEFilter>(nameof(CLAHEFilter));
            container.Register<IOwsViewFilter, DAKFilter>(nameof(DAKFilter));
            container.Register<IOwsViewFilter, LowPassFilter>(typeof(LowPassFilter).Name);
            container.Register<IOwsViewFilter, MedianFilter>(nameof(MedianFilter));
            container.Register<IOwsViewFilter, ReliefFilter>(nameof(ReliefFilter));
            container.Register<IOwsViewFilter, UnsharpFilter>(nameof(UnsharpFilter));
            container.Register<IOwsViewFilter, InversionFilter>(nameof(InversionFilter));
        }

        /// <summary>
        /// Each factory gets a new GUID string as its key, so every registration under the shared
        /// service type is distinct and the keys change on every start. The factories' own Key
        /// properties are separate from these strings.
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
        /// Every widget goes to all examination workspaces in the same widget category and the
        /// "AnalysisGroupFilter" group. The arguments are its icon, a UI resource key, and tooltips
        /// for the enabled and disabled states. Pseudo colors is registered as a toggle widget, and
        /// the lowpass widget uses the Gaussian blur icon.
        /// </summary>
        private static void RegisterWidgets(IOwsContainer container)
        {
            container.RegisterCommandWidget<ResetFilterCommandWidget>(ToolbarRegistrationCategory.AllExaminationWorkspaces, VelnoLin.Shell.Widgets.Contracts.WidgetCategories.DentalCareMode, WidgetIcons.Icon_ResetFilterCommandWidget, "UIControls_IconResetFilter", WidgetResources.ToolTip_EnabledResetFilterCommandWidget, WidgetResources.ToolTip_NoFilterApplied_DisabledResetFilterCommandWidget, "AnalysisGroupFilter");
            container.RegisterCommandWidget<ReliefCommandWidget>(ToolbarRegistrationCategory.AllExaminationWorkspaces, VelnoLin.Shell.Widgets.Contracts.WidgetCategories.DentalCareMode, WidgetIcons.Icon_ReliefCommandWidget, "UIControls_IconReliefFilter", WidgetResources.ToolTip_EnabledReliefCommandWidget, WidgetResources.ToolTip_DisabledReliefCommandWidget, "AnalysisGroupFilter");
            container.RegisterCommandWidget<SharpenCommandWidget>(ToolbarRegistrationCategory.AllExaminationWorkspaces, VelnoLin.Shell.Widgets.Contracts.WidgetCategories.DentalCareMode, WidgetIcons.Icon_SharpenCommandWidget, "UIControls_IconSharpenFilter", WidgetResources.ToolTip_EnabledSharpenCommandWidget, WidgetResources.ToolTip_DisabledSharpenCommandWidget, "AnalysisGroupFilter");
            container.RegisterCommandWidget<NoiseReductionCommandWidget>(ToolbarRegistrationCategory.AllExaminationWorkspaces, VelnoLin.Shell.Widgets.Contracts.WidgetCategories.DentalCareMode, WidgetIcons.Icon_NoiseReductionCommandWidget, "UIControls_IconNoiseReductionFilter", WidgetResources.ToolTip_EnabledNoiseReductionCommandWidget, WidgetResources.ToolTip_DisabledNoiseReductionCommandWidget, "AnalysisGroupFilter");
            container.RegisterCommandWidget<OptimizationContrastCommandWidget>(ToolbarRegistrationCategory.AllExaminationWorkspaces, VelnoLin.Shell.Widgets.Contracts.WidgetCategories.DentalCareMode, WidgetIcons.Icon_OptimizationContrastCommandWidget, "UIControls_IconOptimizationContrastFilter", WidgetResources.ToolTip_EnabledOptimizationContrastCommandWidget, WidgetResources.ToolTip_DisabledOptimizationContrastCommandWidget, "AnalysisGroupFilter");
            container.RegisterCommandWidget<LowpassFilterCommandWidget>(ToolbarRegistrationCategory.AllExaminationWorkspaces, VelnoLin.Shell.Widgets.Contracts.WidgetCategories.DentalCareMode, WidgetIcons.Icon_GaussianBlurCommandWidget, "UIControls_IconBlurFilter", WidgetResources.ToolTip_EnabledLowpassCommandWidget, WidgetResources.ToolTip_DisabledLowpassCommandWidget, "AnalysisGroupFilter");
            container.RegisterCommandWidget<InversionFilterCommandWidget>(ToolbarRegistrationCategory.AllExaminationWorkspaces, VelnoLin.Shell.Widgets.Contracts.WidgetCategories.DentalCareMode, WidgetIcons.Icon_InversionCommandWidget, "UIControls_IconInversionFilter", WidgetResources.ToolTip_EnabledInversionCommandWidget, WidgetResources.ToolTip_DisabledInversionCommandWidget, "AnalysisGroupFilter");
            container.RegisterToggleCommandWidget<PseudoColorsFilterCommandWidget>(ToolbarRegistrationCategory.AllExaminationWorkspaces, VelnoLin.Shell.Widgets.Contracts.WidgetCategories.DentalCareMode, WidgetIcons.Icon_PseudoColorsCommandWidget, "UIControls_IconPseudoColorsFilter", WidgetResources.ToolTip_EnabledPseudoColorsCommandWidget, WidgetResources.ToolTip_DisabledPseudoColorsCommandWidget, "AnalysisGroupFilter");
        }
    }

    public class UnsharpFilterFactory : IOwsFilterFactory<IOwsViewFilter>
    {
        public string Name => nameof(UnsharpFilter);

        public string Key => Name;

        /// <summary>
        /// Name and Key both return "UnsharpFilter". A new filter comes back only when the handle
        /// is UnsharpFilterParameters. Any other type, or null, fails the pattern match and yields
        /// null.
        /// </summary>
        public IOwsViewFilter CreateFilter(IFilterHandle filterParameters)
        {
            if (filterParameters is UnsharpFilterParameters _unsharpfilterParameters)
                return new UnsharpFilter(_unsharpfilterParameters);

            return null;
        }
    }
}
