using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Renders a <see cref="Texture2D"/> on 
    /// a plane.
    /// </summary>
    public class Renderer2DImage : Renderer<Scene>
    {
        private readonly ISceneModelOrientedImageFromProjection _sceneModel;
        private Texture2D _texture;

        /// <summary>
        /// Recreates the texture on the new render device
        /// </summary>
        public override void OnRenderDeviceChanged()
        {
            // Assigns the texture that Render and Dispose use, so Render needs this to have run at
            // least once.
            _texture = MyScene.RenderDevice.Engine.CreateTexture2D();
            base.OnRenderDeviceChanged();
        }

        /// <summary>
        /// Render this Renderer
        /// </summary>
        public override void Render()
        {
            Image2DUShortCli image = _sceneModel.GetImage();
            if (image == null)
                return;
            // Skips only when both sides are zero or less. A zero width with a positive height
            // still reaches SetData.
            if (image.Width <= 0 && image.Height <= 0)
                return;
            OrientedRectangle rect = _sceneModel.RenderRectangle;
            // Uploads the image on every frame, so changes to the image or transfer function
            // appear without invalidating anything.
            _texture.SetData(image, _sceneModel.TransferFunction);
            // P is the plane origin, and U and V span its two edges in scene space.
            MyScene.RenderDevice.Engine.RenderTexture2D(_texture, rect.P, rect.U, rect.V);
        }

        /// <summary>
        /// Tells this renderer to cleanup
        /// it's resources
        /// </summary>
        /// <param name="disposing">
        /// True if it should be disposing, 
        /// false otherwise
        /// </param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Runs after the base cleanup, and only when the device-change handler has created
                // a texture.
                _texture.Dispose();
            }
        }
    }
}
