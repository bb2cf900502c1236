namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// This object will control OpenGL Rendering of MeshRenderer objects
    /// </summary>
    public interface ICadCamRenderingController
    {
        /// <summary>
        /// this function adds a MeshRenderer to this controller
        /// The controller will render <paramref name="meshRenderer"/> whenever the rendering function is performed
        /// </summary>
        /// <param name="meshRenderer"></param>
        void AddMeshRenderer(Evvovik.Quatato.Visualization.GeometryRenderer meshRenderer);

        /// <summary>
        /// this function adds a GeometryRenderer to this controller
        /// The controller will render <paramref name="geometryRenderer"/> whenever the rendering function is performed
        /// </summary>
        /// <param name="geometryRenderer"></param>
        void AddGeometryRenderer(Evvovik.Quatato.Visualization.GeometryRenderer geometryRenderer);

        /// <summary>
        /// this function selects a mesh with the ID <paramref name="meshID"/> and highlights it during rendering
        /// </summary>
        /// <param name="meshID">an ID representing a mesh </param>
        void SetSelectedMeshID(int meshID);

        /// <summary>
        /// Activated Rotation Controller
        /// </summary>
        void ActivateRotationControl();

        /// <summary>
        /// Sets up controller for otrhographic camera
        /// </summary>
        /// <param name="initialWidth"></param>
        /// <param name="initialHeight"></param>
        /// <param name="initialZoom"></param>
        void SetupForOrthographicCamera(float initialWidth, float initialHeight, float initialZoom);
    }
}
