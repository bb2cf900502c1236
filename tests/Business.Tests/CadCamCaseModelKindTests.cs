using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaModels;
using VelnoLin.Tools.Extensions.Media;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The STL importer (137) asks the media factory for a CAD/CAM case ("CADCAM.CadCamCase", no stored descriptor)
    /// and for the texture of each surface ("CADCAM.TextureSequence"): the factory makes the case model and the texture
    /// model for them. (The models themselves carry WPF types that Mono cannot load.)
    /// </summary>
    public class CadCamCaseModelKindTests
    {
        [Fact]
        public void TheStlImportersRequests_ChooseTheCaseAndTextureModels()
        {
            Assert.Equal(MediaModelKind.CadCamCase, MediaModelKinds.Choose(null, MediaModelKinds.ForModelType(typeof(ICadCamCaseModel))));
            Assert.Equal(MediaModelKind.TextureSequence, MediaModelKinds.Choose(null, MediaModelKinds.ForModelType(typeof(ITextureSequenceModel))));
            Assert.Equal(MediaModelKind.TextureSequence, MediaModelKinds.Choose(MediaCategory.TextureSequence, null));
            Assert.Equal(MediaModelKind.Surface, MediaModelKinds.Choose(null, MediaModelKinds.ForModelType(typeof(ISurfaceModel))));
        }
    }
}
