
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A medium holding a texture (e.g. the photo of a face scan).
    /// </summary>
    public interface ITextureSequenceModel : IMediaBaseModel
    {
        Texture Texture { get; }

        int BitsPerPixel { get; }

        /// <summary>Takes over an imported texture.</summary>
        void Import(Texture texture);
    }
}
