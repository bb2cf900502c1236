using VelnoLin.Data.MediaManagement.Contracts;

namespace VelnoLin.Data.MediaManagement.WebApi
{
    internal sealed partial class MediaStorageInfo
    {
        /// <inheritdoc />
        public IMediaData OriginalMediaData => _originalMediaData;

        /// <inheritdoc />
        public IMediaData PreviewMediaData => _previewMediaData;
    }
}
