using System.Collections.Generic;
using Evvovik.Business.Imaging3D;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.Logging.Contracts;
using Xunit;
using CommonImaging3D = Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

namespace Business.Tests
{
    public class Imaging3DLayoutProviderTests
    {
        /// <summary>
        /// Every dependency is a proxy fake. Only the frame factory can be replaced, so a test
        /// decides which frames can be built.
        /// </summary>
        private static Imaging3DLayoutProviderFactory CreateFactory(ISidexisMediaFrameFactory frameFactory = null)
        {
            return new Imaging3DLayoutProviderFactory(
                frameFactory ?? ProxyFake<ISidexisMediaFrameFactory>.Create(),
                ProxyFake<ISplineComputationFactory>.Create(),
                ProxyFake<ILoggerService>.Create(),
                ProxyFake<IOwsCategorizedConfiguration>.Create());
        }

        [Theory]
        [InlineData(Imaging3DLayoutModus.MultiplanarReconstruction, typeof(IMprLayout))]
        [InlineData(Imaging3DLayoutModus.Endo, typeof(IEndoLayout))]
        [InlineData(Imaging3DLayoutModus.TrueIsotropicTriSliceMaximized, typeof(IGalaxisLayout))]
        public void Factory_GivesTheLayoutOfTheRequestedModus(Imaging3DLayoutModus modus, System.Type layoutType)
        {
            var provider = CreateFactory().Create(modus);

            Assert.IsAssignableFrom(layoutType, provider.Layout);
            // The layout reports the modus it was asked for, so switching to it again is a no-op.
            Assert.Equal(modus, provider.Layout.Modus);
        }

        [Fact]
        public void Workspace_AndItsLayouts_AreTheCommonContracts3DWorkspaceAndLayouts()
        {
            // The position guide toggle and the object browser's slice rotation look for these.
            Assert.Contains(typeof(CommonImaging3D.IImaging3DWorkspace), typeof(Imaging3DWorkspace).GetInterfaces());
            // The common contract has its own modus enum, so the value is checked there as well.
            var layout = Assert.IsAssignableFrom<CommonImaging3D.IGalaxisLayout>(CreateFactory().Create(Imaging3DLayoutModus.Galaxis).Layout);
            Assert.Equal(CommonImaging3D.Imaging3DLayoutModus.Galaxis, layout.Modus);
        }

        [Fact]
        public void Factory_RejectsAModusWithoutLayout()
        {
            // 42 has no layout registered, and the factory throws rather than handing out a
            // provider without one.
            Assert.Throws<KeyNotFoundException>(() => CreateFactory().Create((Imaging3DLayoutModus)42));
        }

        [Fact]
        public void MprLayout_CanBeCreatedOnlyWhenAllFourFramesCanBeBuilt()
        {
            var volume = ProxyFake<IVolumeContainer>.Create();
            bool coronalPossible = false;
            // Perspective frames are always possible. A planar frame is refused only for a coronal
            // slice (the second call argument), and only while coronalPossible is false.
            var frameFactory = ProxyFake<ISidexisMediaFrameFactory>.Create(
                ("CanCreatePerspective3DFrame", _ => true),
                ("CanCreatePlanarFrame", args => coronalPossible || !(args[1] is MFTypePlanarSliceCoronal)));
            var provider = CreateFactory(frameFactory).Create(Imaging3DLayoutModus.Mpr);

            Assert.False(provider.CanCreate(volume));

            // The fake reads the flag on each call, so the same provider now answers differently:
            // CanCreate asks again and keeps no earlier answer.
            coronalPossible = true;
            Assert.True(provider.CanCreate(volume));
        }
    }
}
