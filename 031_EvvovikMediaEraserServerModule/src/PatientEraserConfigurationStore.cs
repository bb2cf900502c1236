namespace Evvovik.MediaEraser.ServerModule
{
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions.Container.Contracts;
    using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;

    /// <summary>
    /// The configuration source and store for the patient eraser.
    /// </summary>
    internal class PatientEraserConfigurationStore : EraserConfigurationStore
    {
        /// <summary>
        /// Passes a fixed store name to the base, keeping this configuration apart from the media
        /// eraser store.
        /// </summary>
        public PatientEraserConfigurationStore(string eraserServiceBasePath)
            : base(eraserServiceBasePath, "PatientEraserConfigurationStore")
        {
        }
    }
}
