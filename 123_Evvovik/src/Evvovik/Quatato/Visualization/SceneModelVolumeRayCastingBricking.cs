/*
 * Ray-casting scene model whose activation creates a RendererVolumeRayCastingBricking from the
 * priority registered for SceneModelVolumeRayCasting, the scene and the model itself. It registers
 * that renderer through the base AddRenderer, which also makes it the scene group's ray-cast
 * renderer.
 */
using System;
using Evvovik.Quatato.Domain.Common;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Domain.Core;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.CommonCs;

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelVolumeRayCastingBricking : SceneModelVolumeRayCasting
    {
        public SceneModelVolumeRayCastingBricking(SceneModelConfig<Scene3DVolumetric> config, Guid volumeID, VolumeRenderingVisSettings vrSettings)
            : base(config, volumeID, vrSettings)
        {
        }
        
        protected override void OnActivate()
        {
            RendererVolumeRayCastingBricking renderer = new RendererVolumeRayCastingBricking(Priorities.Renderers[typeof(SceneModelVolumeRayCasting)], this.Scene, this);
            
            this.AddRenderer(renderer);
        }
    }
}
