/*
 * Ray-casting scene model that, when activated, builds a RendererVolumeRayCastingMOBricking under
 * the priority kept for SceneModelVolumeRayCasting, so it ranks the same as the bricking variant.
 * It hands the renderer to the base AddRenderer, which installs it as the group's ray-cast
 * renderer.
 */
using System;
using Evvovik.Quatato.Domain.Common;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Domain.Core;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.CommonCs;
using System.Runtime.InteropServices;

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelVolumeRayCastingMOBricking : SceneModelVolumeRayCasting
    {
        public SceneModelVolumeRayCastingMOBricking(SceneModelConfig<Scene3DVolumetric> config, Guid volumeID, VolumeRenderingVisSettings vrSettings)
            : base(config, volumeID, vrSettings)
        {
        }
        protected override void OnActivate()
        {
            RendererVolumeRayCastingMOBricking renderer = new RendererVolumeRayCastingMOBricking(Priorities.Renderers[typeof(SceneModelVolumeRayCasting)], this.Scene, this);
            
            this.AddRenderer( renderer);
        }
    }
}
