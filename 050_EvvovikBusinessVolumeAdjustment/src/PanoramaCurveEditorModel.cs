/*
 * Backs the panorama curve editor for one volume. It builds a panorama frame and an axial slice
 * frame, loads the stored curve presets, and replaces the frame's custom panorama region when a
 * preset is chosen. The presets are read once in the constructor into a name-to-points dictionary
 * that every later lookup uses. Loading a preset keeps the current region's up vector, thickness,
 * height, rotation, translation and ROI offset, and replaces only the spline's control points. It
 * then restores the focus point's earlier Z.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Debugging;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Business.VolumeAdjustment.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.VolumeAdjustment.Resources.Properties;

// ReSharper disable once CheckNamespace
namespace Evvovik.Business.VolumeAdjustment
{
    internal class PanoramaCurveEditorModel : IPanoramaCurveEditorModel
    {
        private readonly Dictionary<string, List<Point3D>> _curveConfigurations;
        private readonly ILogger _logger;
        /// <summary>
        /// Only names that begin with "Mandibula" are offered, but every preset stays in the
        /// dictionary and can still be matched or loaded by name.
        /// </summary>
        private readonly IEnumerable<string> _panoramaCurveNames;

        public PanoramaCurveEditorModel(ISidexisMediaFrameFactory mediaFrameFactory, IVolumeModel volume, IOwsCategorizedConfiguration configuration, ILogger logger, bool highPerformanceMode)
        {
            _logger = logger;
            
            MediaFramePanoramaModel = mediaFrameFactory.CreatePanoramaFrame(volume);

            MediaFrameVolumeAxialModel =
                mediaFrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSliceAxial);
            MediaFrameVolumeAxialModel.Title = $"{volume.Name}, {Resources.Axial}";

            ((IMediaFrameVolProjection)MediaFramePanoramaModel).CustomVolumeViewTransformation = volume.PatientPoseRelativeToDevice.Inverse();
            // The line before views the volume through the inverse of its pose relative to the
            // device, and editing starts from Clone() of the volume's own panorama curve.
            MediaFramePanoramaModel.CustomPanoramaRegion = volume.PanoramaCurve.Clone();

            var pancurveConfigurations = configuration.LoadGlobalConfigurationFor<PancurveConfigurations>();
            // ToDictionary throws on a duplicate or null preset name, so the constructor fails for
            // such a configuration.
            _curveConfigurations = pancurveConfigurations.CurveConfigurations.ToDictionary(key => key.Name, value => value.ControlPoints);
            _panoramaCurveNames = _curveConfigurations.Where(keyValuePair => keyValuePair.Key.StartsWith("Mandibula")).Select(keyValuePair => keyValuePair.Key).ToList();

            if (!DesignTime.IsInDesignMode)
            {
                this.RegisterForDebug();
            }

            HighPerformanceMode = highPerformanceMode;
        }

        public IEnumerable<string> PanoramaCurveNames => _panoramaCurveNames;

        public IMediaFrameVolPanoramaModel MediaFramePanoramaModel { get; }

        public IMediaFrameVolSliceProjection MediaFrameVolumeAxialModel { get; } 

        public bool HighPerformanceMode { get; }
        
        /// <summary>
        /// True as soon as the custom region differs from the default region by Equals, for example
        /// after loading a preset with other points.
        /// </summary>
        public bool IsModified => !MediaFramePanoramaModel.DefaultPanoramaRegion.Equals(MediaFramePanoramaModel.CustomPanoramaRegion);

        public string GetPresetNameFromCurrentControlPoints()
        {
            var effectiveControlPoints = MediaFramePanoramaModel.EffectivePanoramaRegion.GetValueOrDefault(panoramaRegion => panoramaRegion.Spline.ControlPoints).ToList();
            // Returns the first preset whose points equal the effective control points exactly and
            // in order. With no match, FirstOrDefault yields a default pair, so the result is
            // null.
            var matchingPanoramaCurveName = _curveConfigurations.FirstOrDefault(keyValuePair => keyValuePair.Value.SequenceEqual(effectiveControlPoints)).Key;
            return matchingPanoramaCurveName;
        }

        public void LoadAndSetSpline(string name)
        {
            var loadedSpline = LoadSpline(name);

            var effectiveSplinePanoramaRegion = MediaFramePanoramaModel.EffectivePanoramaRegion;
            // Z is captured before the region is replaced, and X and Y are read afterwards, so the
            // focus point keeps its earlier height.
            var focusOffsetZ = MediaFramePanoramaModel.FocusPoint.RoiPosition.Z;
            var rotationZOfEffectiveRegion = effectiveSplinePanoramaRegion.Spline.RotationZ;
            // An unknown name gives an empty point list, and the region is still replaced with a
            // spline built from it.
            MediaFramePanoramaModel.CustomPanoramaRegion = new PanoramaRegion(
                effectiveSplinePanoramaRegion.Up, 
                effectiveSplinePanoramaRegion.Thickness, 
                effectiveSplinePanoramaRegion.Height, 
                new OwsSpline(loadedSpline, rotationZOfEffectiveRegion, effectiveSplinePanoramaRegion.Spline.TranslationXY), 
                effectiveSplinePanoramaRegion.SplineRoiOffset);
            
            var focusPosition = MediaFramePanoramaModel.FocusPoint.RoiPosition;
            ((IMediaFrameModelSplineRoiFocusPoint)MediaFramePanoramaModel).SetSplineRoiPosition(new Point3D(focusPosition.X, focusPosition.Y, focusOffsetZ));
        }

        private IEnumerable<Point3D> LoadSpline(string name)
        {
            if (!_curveConfigurations.ContainsKey(name))
            {
                _logger.Error("could not find panorama curve with name: " + name);
                return new List<Point3D>();
            }

            // Z is forced to 0 on every control point, so a point stored as (10, 20, 5) loads as
            // (10, 20, 0).
            var newControlPoints = _curveConfigurations[name].Select(point3D => new Point3D(point3D.X, point3D.Y, 0)).ToList();
            return newControlPoints;
        }
    }
}
