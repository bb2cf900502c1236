using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace Evvovik.Api.Common.V2.Acquisition
{
    /// <summary>
    /// Both import methods take bitmaps in the acquisition pixel format. Import needs the Guid of
    /// an existing patient, while ImportWithoutSelectedPatient writes the bitmaps into a named temp
    /// folder and is meant for processes outside the application.
    /// </summary>
    public interface IRasterImageImporter
    {
        /// <summary>
        /// The import work flow functionality offered by the application client shell solely.
        /// Use this method to import a <see cref="BitmapSource"/> into the media data base bypassing an already created order state machine.
        /// </summary>
        /// <param name="bitmap">The <see cref="BitmapSource"/> with a pixel format of <see cref="DentalSureAcquisitionPixelFormat"/>.</param>
        /// <param name="imageType">The <see cref="RasterImageTypes"/> of the image. Reflects the <see cref="Evvovik.Api.Common.V2.Media.IMediaDescriptorSummary"/> to be applied</param>
        /// <param name="captureDevice">An <see cref="RasterImageTypes"/> to describe the capturing device or the data/image acquisition software</param>
        /// <param name="patientGuid">The <see cref="Guid"/> of the target patient for this image.</param>
        /// <param name="tryDisplayMedia">True of the client application should try to display the created media in the workspace. If set to false this parameter will not affect the import of the data.</param>
        /// <param name="isBillingRelevant">True if the created media is billing relevant. Defaults to true.</param>
        /// <remarks>If a consumer needs to acquire image data in respect of a middleware order they should at least use the Acquisition functionality of the application services.</remarks>
        [Obsolete("Use the acquisition functionality of the REST application services.")]
        void Import(BitmapSource bitmap, RasterImageTypes imageType, string captureDevice, Guid patientGuid, bool tryDisplayMedia, bool isBillingRelevant);

        /// <summary>
        /// The import work flow functionality offered by the application client shell solely.
        /// Use this method to import a list if <see cref="BitmapSource"/> objects into the temp folder. 
        /// Call this method only from a process outside sidexis app context, e.g. a middleware driver.
        /// </summary>
        /// <param name="bitmaps">A list of <see cref="BitmapSource"/> objects containing a pixel format of <see cref="DentalSureAcquisitionPixelFormat"/> and an unset creation timstamp.</param>
        /// <param name="imageType">The <see cref="RasterImageTypes"/> of the image. Reflects the <see cref="Evvovik.Api.Common.V2.Media.IMediaDescriptorSummary"/> to be applied</param>
        /// <param name="captureDevice">An <see cref="RasterImageTypes"/> to describe the capturing device or the data/image acquisition software</param>
        /// <param name="tempFolderName">The name of temp folder where the images should be stored.</param>
        void ImportWithoutSelectedPatient(IEnumerable<BitmapSource> bitmaps, RasterImageTypes imageType, string captureDevice, string tempFolderName);
    }
}
