/*
 * Abstract renderer bases. GeometryRenderer adds ID picking, geometry-buffer output and
 * orthographic camera control. The generic variants store the scene under its concrete type while
 * also passing it to the base constructor, so subclasses can read MyScene without casting.
 */
using System.Windows;

namespace Evvovik.Quatato.Visualization
{
    public abstract class GeometryRenderer : Renderer
    {
        public abstract void RenderToGeometryBuffer();
        public abstract void RenderIDToTexture();
        public abstract int GetID();
        public abstract void ActivateOrthographicCameraProjection(bool activate);
        public abstract void SetupForOrthographicCamera(float initialWidth, float initialHeight, float initialZoom);

        protected GeometryRenderer(PriorityInfo priority, Scene scene):base(priority,scene)
        {
        }
    }

    public abstract class GeometryRenderer<TScene> : GeometryRenderer
        where TScene : Scene
    {
        /// <summary>
        /// The same scene the base receives, kept here under its concrete type.
        /// </summary>
        private readonly TScene m_Scene;

        public TScene MyScene
        {
            get { return m_Scene; }
        }

        protected GeometryRenderer(PriorityInfo priority, TScene scene) : base(priority, scene)
        {
            m_Scene = scene;
        }
    }

    public abstract class Renderer<TScene> : Renderer
        where TScene: Scene
    {
        private readonly TScene m_Scene;

        public TScene MyScene
        {
            get { return m_Scene; }
        }

        protected Renderer(PriorityInfo priority, TScene scene) : base(priority, scene)
        {
            m_Scene = scene;
        }
    }
}
