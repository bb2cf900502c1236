using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Media3D;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.MediaFrame;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Container;
using Xunit;
using OrientedRectangle = VelnoLin.Tools.Extensions.Media.OrientedRectangle;

namespace Business.Tests
{
    public class MediaFrameFactoryTests
    {
        /// <summary>
        /// Builds the factory over an empty container and a configuration read from an interface
        /// fake; the two trailing delegates yield null.
        /// </summary>
        private static SidexisMediaFrameFactory CreateSidexisFactory()
        {
            var platformFactory = new MediaFrameFactory(new OwsContainer());
            var typeConfiguration = new MFTypeConfiguration(ProxyFake<IOwsCategorizedConfiguration>.Create());
            return new SidexisMediaFrameFactory(platformFactory, typeConfiguration, () => null, () => null);
        }

        /// <summary>
        /// A volume that reports itself loaded, with an extent of 80 x 80 x 60 starting at the
        /// origin.
        /// </summary>
        private static IVolumeModel CreateVolume()
        {
            return ProxyFake<IVolumeModel>.Create(
                ("get_IsLoaded", _ => true),
                ("get_Extent", _ => new Rect3D(0, 0, 0, 80, 80, 60)));
        }

        [WpfFact]
        public void MediaFrameFactory_CreatesTheFrameOfTheAskedViewType()
        {
            var factory = CreateSidexisFactory();
            var volume = CreateVolume();

            // A lateral ceph must come back as a thick slice looking at the sagittal plane of the
            // same volume, carrying exactly one scale annotation.
            var ceph = factory.CreatePlanarFrame(volume, MFTypes.PlanarCephLateralFromRight);
            Assert.IsType<MediaFrameVolThickSliceModel>(ceph);
            Assert.Equal(OrientedRectangle.Sagittal, ceph.Slice);
            Assert.Same(volume, ceph.MediaRoot);
            Assert.Single(ceph.Annotations.OfType<ScaleAnnotationModel>());

            var tsa = factory.CreatePlanarFrame(volume, MFTypes.PlanarSliceTSA);
            Assert.IsType<MediaFrameVolSliceCurvedModel>(tsa);

            Assert.IsType<MediaFrameVolPanoramaModel>(factory.CreatePanoramaFrame(volume));

            // The 3D perspective gets an orientation indicator instead of a scale annotation.
            var perspective = factory.CreatePerspective3DFrame(volume);
            Assert.IsType<MediaFrameVol3DModel>(perspective);
            Assert.Single(perspective.Annotations.OfType<OrientationIndicator3DAnnotationModel>());
            Assert.Empty(perspective.Annotations.OfType<ScaleAnnotationModel>());

            // Copies are frames of the source's type, looking at the same slice.
            var copy = factory.Copy(ceph);
            Assert.IsType<MediaFrameVolThickSliceModel>(copy);
            Assert.NotSame(ceph, copy);
            Assert.Equal(OrientedRectangle.Sagittal, ((IMediaFrameVolSliceProjection)copy).Slice);
            Assert.Single(copy.Annotations.OfType<ScaleAnnotationModel>());
        }

        [WpfFact]
        public void MediaFrameFactory_RefusesMediaNoFrameShows()
        {
            var platformFactory = new MediaFrameFactory(new OwsContainer());
            var rasterImage = ProxyFake<IRasterImageModel>.Create(("get_IsLoaded", _ => true));

            // No raster image frame is registered, and no frame shows a volume as a plain 2D projection.
            Assert.False(platformFactory.CanCreateNewAndSetMedia(rasterImage, VolumeProjectionType.VolumeRender3D));
            Assert.False(platformFactory.CanCreateNewAndSetMedia(CreateVolume(), VolumeProjectionType.Volume2D));
            // Creating what cannot be created throws rather than returning null.
            Assert.Throws<OwsInvalidArgumentException>(() => platformFactory.CreateNewAndSetMedia(CreateVolume(), VolumeProjectionType.Volume2D));
        }

        [WpfFact]
        public void MediaFrameFactory_SplineComputationSamplesThePlacedCurve()
        {
            // A straight curve of 10 mm along X, turned by 90 degrees and moved by 5 along X: it runs
            // from (5, 0) to (5, 10), its normal points along +X.
            var spline = new OwsSpline(new[] { new Point3D(0, 0, 0), new Point3D(10, 0, 0) }, 90, new Vector(5, 0));
            var region = new PanoramaRegion(new Vector3D(0, 0, 1), 6, 40, spline, 0);

            // Length 10 gives 21 samples, which fits one sample every 0.5 along the curve: 10 /
            // 0.5 + 1 = 21.
            var computation = new SplineComputationFactory().Create(region, 0.5);

            Assert.Equal(10, computation.Length, 6);

            // The point's Y of 1 shifts the curve by 1 along its +X normal (x 5 becomes 6), and
            // its Z of 4 becomes the height of every sample.
            var curve = computation.CreateFreehandAnnotationPoints(new Point3D(3, 1, 4)).ToList();
            Assert.Equal(21, curve.Count);
            AssertPoint(6, 0, 4, curve.First());
            AssertPoint(6, 10, 4, curve.Last());

            // The hull runs down one side at x 5 - 2 = 3, back up the other at 5 + 2 = 7, all at
            // height 3, and repeats its first point to close: 2 * 21 + 1 = 43 points.
            var hull = computation.CreatePointsForSplineHull(2, 3);
            Assert.Equal(2 * 21 + 1, hull.Count);
            AssertPoint(3, 0, 3, hull[0]);
            AssertPoint(3, 10, 3, hull[20]);
            AssertPoint(7, 10, 3, hull[21]);
            AssertPoint(7, 0, 3, hull[41]);
            Assert.Equal(hull[0], hull[42]);

            // A region without a curve has nothing to sample.
            var empty = new SplineComputationFactory().Create(new PanoramaRegion(), 1);
            Assert.Equal(0, empty.Length);
            Assert.Empty(empty.CreatePointsForSplineHull(2, 3));
        }

        // Takes no WPF type in its signature, so test discovery does not need PresentationCore.
        private static void AssertPoint(double x, double y, double z, object actual)
        {
            // Cast here so callers can pass the sampled points without naming the type.
            var point = (Point3D)actual;
            Assert.True((new Point3D(x, y, z) - point).Length < 1e-9, $"Expected ({x}, {y}, {z}), got {point}.");
        }
    }
}
