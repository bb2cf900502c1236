/*
 * Registers the volume-adjustment view models and a shared panorama region editor capability with
 * the container, then the screen-model factory and a toolbar command widget that opens the
 * panorama editor. Registration is split between the initialization and post-initialization hooks,
 * so the factory and widget are added in the second hook.
 */
using System;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.VolumeAdjustment;
using Evvovik.Business.VolumeAdjustment.Widgets;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;

namespace Evvovik.Presentation.VolumeAdjustment
{
  [OwsModule(ModuleName = "VolumeAdjustment", LoadOrder = 100000, IsLegacy = false)]
  public class VolumeAdjustmentModule : OwsModuleBase
  {
    /// <summary>
    /// Pack URI that loads the module's XAML resource dictionary from the module's own assembly.
    /// </summary>
    public override Uri ModuleResourceDictionaryUri =>
      new Uri("pack://application:,,,/Evvovik.VolumeAdjustmentModule;component/Resources/ModuleResourceDictionary.xaml");

    public override void OnInitialization(IOwsContainer container)
    {
      container.Register<VolumeAdjustmentToolbarViewModel>();
      container.Register<PanoramaCurveEditorViewModel>();
      container.Register<TiltHeadViewModel>();
      // Registered as a singleton, so every resolver of the capability interface gets the same
      // instance.
      container.RegisterSingletonInstance<IPanoramaRegionEditorCapability, PanoramaRegionEditorCapability>();
    }

    public override void OnPostInitialization(IOwsContainer container)
    {
      container.RegisterSingletonInstance<VolumeAdjustmentScreenModelFactory>();
      // The widget is listed under all toolbar categories within measurements, with an icon, an
      // icon resource key, separate enabled and disabled tooltips, and the default group.
      container.RegisterCommandWidget<OpenPanoramaRegionEditorCommandWidget>(ToolbarRegistrationCategory.All, WidgetCategories.Measurements, Evvovik.VolumeAdjustment.Resources.Properties.ModuleResources.Icon_OpenPanoramaCurveEditorCommandWidget, "UIControls_IconPanoramaCurve", Evvovik.VolumeAdjustment.Resources.Properties.Resources.ToolTip_EnabledOpenPanoramaCurveEditorCommandWidget, Evvovik.VolumeAdjustment.Resources.Properties.Resources.ToolTip_DisabledOpenPanoramaCurveEditorCommandWidget, "DefaultGroup");
    }
  }
}
