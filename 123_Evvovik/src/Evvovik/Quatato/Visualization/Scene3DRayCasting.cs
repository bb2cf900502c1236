/*
 * Base for volume scenes that render through a RendererGroup3DRayCasting created at construction,
 * and that remove and dispose that group when disposed.
 */
using System.Runtime.ExceptionServices;

namespace Evvovik.Quatato.Visualization
{
    public abstract class Scene3DRayCasting : Scene3DVolumetric
    {
        /// <summary>
        /// The group is built with priority 0.0 and a default scene argument before the base
        /// constructor runs.
        /// </summary>
        public Scene3DRayCasting()
            : base(new RendererGroup3DRayCasting(new PriorityInfo(0.0), default(Scene3DVolumetric)))
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseRendererGroup();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void ReleaseRendererGroup()
        {
            // The group is removed from Rendering before it is disposed, so the rendering no
            // longer refers to it.
            base.Rendering.RemoveRenderer(m_RendererGroup);
            RendererGroup3DVolumetric rendererGroup3DVolumetric = m_RendererGroup;
            if (rendererGroup3DVolumetric != null)
            {
                rendererGroup3DVolumetric.Dispose();
            }
        }
    }
}
