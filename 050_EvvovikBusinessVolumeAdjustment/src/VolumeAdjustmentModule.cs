/*
 * Module entry point. After initialization it registers the volume adjustment screen model factory
 * as a singleton in the container. It also adds a command widget that opens the panorama curve
 * editor to the main side popup, with its icon, enabled and disabled tooltips, and group.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.VolumeAdjustment.Contracts;
using Evvovik.Business.VolumeAdjustment.Widgets;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.VolumeAdjustment.Resources.Properties;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Extensions;

// ReSharper disable once CheckNamespace
namespace Evvovik.Business.VolumeAdjustment
{
    [OwsModule(ModuleName = "Business.VolumeAdjustment", IsLegacy = false, LoadOrder = 100000)]
    public class VolumeAdjustmentModule : OwsModuleBase
    {
        public override void OnPostInitialization(IOwsContainer container)
        {
            // As a singleton, every consumer that resolves the factory interface gets the same
            // factory, and that factory creates a new screen model on each call.
            container.RegisterSingletonInstance<IVolumeAdjustmentScreenModelFactory, VolumeAdjustmentScreenModelFactory>();

            container.RegisterCommandWidget<OpenPanoramaRegionEditorCommandWidget>(
                ToolbarRegistrationCategory.All,
                WidgetCategories.MainSidePopup,
                ModuleResources.Icon_OpenPanoramaCurveEditorCommandWidget,
                "UIControls_IconPanoramaCurve",
                Resources.ToolTip_EnabledOpenPanoramaCurveEditorCommandWidget,
                Resources.ToolTip_DisabledOpenPanoramaCurveEditorCommandWidget,
                "DefaultGroup");
        }
    }
}
