using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Evvovik.Business.VolumeAdjustment;
using Evvovik.Sidexis.Business.Common.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Types;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test and calls Dispose after it, so every test gets its
    /// own configuration root.
    /// </summary>
    public class VolumeAdjustmentTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "VolumeAdjustmentTests", Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Directory.Delete throws DirectoryNotFoundException for a folder that was never
            // written.
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }

        /// <summary>
        /// Choosing a stored jaw curve in the panorama curve editor puts its control points into the region of the
        /// edited volume (rotation, translation and thickness kept), the panorama frame follows the new region, the
        /// focus keeps its height, and the editor then names the preset; the source volume is left alone until Update.
        /// </summary>
        [WpfFact]
        public void PanoramaCurveEditor_LoadingAPreset_ChangesThePanoramaRegion()
        {
            var configuration = new OwsCategorizedConfiguration(new CachingHelper<IVersionableConfiguration>(null), null, _root, "STATION-A");
            var preset = new List<Point3D> { new Point3D(-30, 10, 0), new Point3D(0, 40, 0), new Point3D(30, 10, 0) };
            var stored = new PancurveConfigurations();
            stored.CurveConfigurations.Add(new PancurveConfiguration { Name = "Mandibula Medium", ControlPoints = preset });
            // Same points under another name; only "Mandibula Medium" is listed below, and the
            // preset name found from the points is also "Mandibula Medium".
            stored.CurveConfigurations.Add(new PancurveConfiguration { Name = "Maxilla", ControlPoints = preset });
            configuration.StoreGlobalConfigurationFor(stored);

            var original = new PanoramaRegion(new Vector3D(0, 0, 1), 10, 40,
                new OwsSpline(new[] { new Point3D(-20, 0, 0), new Point3D(20, 0, 0) }, 15, new Vector(2, 3)), 0);
            var sourceChanged = false;
            // The setter only raises a flag, so the test can prove that the editor never writes to
            // the source volume.
            var source = ProxyFake<IVolumeModel>.Create(
                ("set_PanoramaCurve", _ => sourceChanged = true),
                ("get_IsLoaded", _ => true),
                ("get_Name", _ => "Volume"),
                ("get_Extent", _ => new Rect3D(-40, -40, 0, 80, 80, 60)),
                ("get_PanoramaCurve", _ => original),
                ("get_PatientPoseRelativeToDevice", _ => (Pose3D?)Pose3D.Neutral));
            // The frame factory sits over an empty container.
            var factory = new SidexisMediaFrameFactory(new MediaFrameFactory(new OwsContainer()),
                new MFTypeConfiguration(ProxyFake<IOwsCategorizedConfiguration>.Create()), () => null, () => null);

            var editor = new PanoramaCurveEditorModel(factory, new VolumeAdjustmentVolumeModel(source), configuration,
                ProxyFake<ILogger>.Create(), false);
            var panorama = (MediaFrameVolPanoramaModel)editor.MediaFramePanoramaModel;
            // Focus height 12 is set before the preset is loaded and checked after it.
            panorama.SetSplineRoiPosition(new Point3D(10, 0, 12));

            Assert.Equal(new[] { "Mandibula Medium" }, editor.PanoramaCurveNames);
            // The original two points match no preset, so no name is given.
            Assert.Null(editor.GetPresetNameFromCurrentControlPoints());

            editor.LoadAndSetSpline("Mandibula Medium");

            var region = panorama.Volume.PanoramaCurve;
            // The region is a new object; the original one is not changed in place.
            Assert.NotSame(original, region);
            Assert.Equal(preset, region.Spline.ControlPoints);
            Assert.Equal(15, region.Spline.RotationZ);
            Assert.Equal(new Vector(2, 3), region.Spline.TranslationXY);
            // Thickness 10 comes from the original region, not from the preset.
            Assert.Equal(10, region.Thickness);
            Assert.Same(region, panorama.PanoramaRegion);
            Assert.Equal(12, panorama.FocusPoint.RoiPosition.Z, 6);
            Assert.Equal("Mandibula Medium", editor.GetPresetNameFromCurrentControlPoints());
            Assert.False(sourceChanged);
        }
    }
}
