namespace Evvovik.Api.Common.V2.Acquisition
{
    /// <summary>
    /// This is a closed set of instances, because the constructor is private. Code outside this
    /// class cannot add descriptor names, and two instances are equal only by reference.
    /// </summary>
    public class RasterImageTypes
    {
        /// <summary>
        /// Intraoral X-ray image of the type Image2D
        /// with a matching media descriptor: Image2D.Intraoral.
        /// </summary>
        public static readonly RasterImageTypes Image2D_Intraoral =
            new RasterImageTypes("Image2D.Intraoral");

        /// <summary>
        /// 2D X-ray image of the type Image2D with a matching media
        /// descriptor: Image2D.
        /// </summary>
        public static readonly RasterImageTypes Image2D = new RasterImageTypes("Image2D");

        /// <summary>
        /// Intraoral color photo of the type Image2D
        /// with a matching media descriptor: Image2D.ColorPhoto.
        /// </summary>
        public static readonly RasterImageTypes Image2D_ColorPhoto =
            new RasterImageTypes("Image2D.ColorPhoto");

        private RasterImageTypes(string descriptorLogicalName)
        {
            DescriptorLogicalName = descriptorLogicalName;
        }

        /// <summary>
        /// Gets the target media descriptor's logical name.
        /// <see cref="Evvovik.Api.Common.V2.Media.IMediaDescriptorService"/>
        /// </summary>
        public string DescriptorLogicalName { get; private set; }
    }
}
