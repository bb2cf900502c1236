using VelnoLin.Business.OrderManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Lookups in the media tree of a model (called by their full name; the extension forms are in
    /// <see cref="MediaBaseModelExtensions"/>).
    /// </summary>
    public static class MediaBaseModelTreeExtensions
    {
        /// <summary>The order of the model or of the nearest node above it that has one; null if none has.</summary>
        public static IOrderModel TryGetOrderFromTree(IMediaBaseModel model)
        {
            return MediaBaseModelExtensions.TryGetOrderFromTree(model);
        }
    }
}
