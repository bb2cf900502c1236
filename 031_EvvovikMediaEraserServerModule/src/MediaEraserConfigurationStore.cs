namespace Evvovik.MediaEraser.ServerModule
{
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions.Container.Contracts;
    using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;

    /// <summary>
    /// The configuration source and store for the media eraser.
    /// </summary>
    internal class MediaEraserConfigurationStore : EraserConfigurationStore
    {
        /// <summary>
        /// Passes a fixed store name to the base so this store is kept apart from other eraser
        /// stores under the same base path.
        /// </summary>
        public MediaEraserConfigurationStore(string eraserServiceBasePath)
            : base(eraserServiceBasePath, "MediaEraserConfigurationStore")
        {
        }
    }
}
