using System;
using System.Windows.Media.Imaging;

namespace Evvovik.Api.Planning.V4.Runtime.Media
{
    /// <summary>
    /// Changes how an extension medium is shown in the program (its name and preview image).
    /// </summary>
    public interface IMediaAttacher
    {
        /// <summary>
        /// At least one of name or image must be given; a null argument leaves that value unchanged.
        /// </summary>
        void UpdateMedia(Guid extensionGuid, string mediaName = null, BitmapSource previewImage = null);
    }
}
