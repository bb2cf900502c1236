/*
 * Builds a panorama frame and an axial slice frame over one volume, and swaps the volume's
 * panorama curve for a named preset. Presets are read once from global configuration into a map
 * from name to control points. Only names starting with "Mandibula" are offered as choices, but
 * every preset is checked when matching the current curve back to a name. Swapping the curve keeps
 * the region's other settings and keeps the focus point's earlier Z height.
 */
namespace Evvovik.Business.VolumeAdjustment
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Media3D;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
    using Evvovik.VolumeAdjustment.Resources.Properties;
    using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.Model.Contracts.Configuration;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions.Debugging;

    public class PanoramaCurveEditorModel
    {
        /// <summary>
        /// Preset name to stored control points; ToDictionary throws if two presets share a name.
        /// </summary>
        private readonly Dictionary<string, List<Point3D>> _curveConfigurations;
        private readonly ILogger _logger;

        public PanoramaCurveEditorModel(ISidexisMediaFrameFactory mediaFrameFactory, VolumeAdjustmentVolumeModel volume, IOwsCategorizedConfiguration configuration, ILogger logger, bool highPerformanceMode)
        {
            _logger = logger;

            MediaFramePanoramaModel = mediaFrameFactory.CreatePanoramaFrame(volume);
            MediaFramePanoramaModel.FitExtentToVolume = false;
            MediaFrameVolumeAxialModel = mediaFrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSliceAxial);
            MediaFrameVolumeAxialModel.Title = volume.Name + ", " + Resources.Axial;

            var configs = configuration.LoadGlobalConfigurationFor<PancurveConfigurations>();
            _curveConfigurations = configs.CurveConfigurations.ToDictionary(key => key.Name,
                value => value.ControlPoints);
            // Keeps the configuration's order, filtered to names with the "Mandibula" prefix.
            PanoramaCurveNames = _curveConfigurations.Where(keyValuePair => keyValuePair.Key.StartsWith("Mandibula")).Select(keyValuePair => keyValuePair.Key).ToList();

            if (!DesignTime.IsInDesignMode)
            {
                this.RegisterForDebug(string.Empty, true);
            }

            HighPerformanceMode = highPerformanceMode;
        }

        public IEnumerable<string> PanoramaCurveNames { get; }

        public IMediaFrameVolPanoramaModel MediaFramePanoramaModel { get; }

        public IMediaFrameVolSliceProjection MediaFrameVolumeAxialModel { get; }
        
        public bool HighPerformanceMode { get; }

        /// <summary>
        /// Returns the first preset whose stored points equal the live spline's control points in
        /// count, order and value, or null if none does.
        /// </summary>
        public string GetPresetNameFromCurrentControlPoints()
        {
            var positions = MediaFramePanoramaModel.Volume.PanoramaCurve.Spline.ControlPoints.ToList();
            foreach (var keyValuePair in _curveConfigurations)
            {
                if (keyValuePair.Value.SequenceEqual(positions))
                {
                    return keyValuePair.Key;
                }
            }
            return null;
        }
        public void LoadAndSetSpline(string name)
        {
           var controlPoints = LoadSpline(name);
            // The cast throws InvalidCastException if the current curve is not a PanoramaRegion.
            var region = (PanoramaRegion)MediaFramePanoramaModel.Volume.PanoramaCurve;

            // Read before the swap, because setting a new curve can move the focus point.
            var oldPosition = MediaFramePanoramaModel.FocusPoint.RoiPosition;

            // Up, thickness, height, rotation, translation and ROI offset come from the old
            // region, so only the control points change.
            MediaFramePanoramaModel.Volume.PanoramaCurve = new PanoramaRegion(region.Up,
                                                              region.Thickness,
                                                              region.Height,
                                                              new OwsSpline(controlPoints,
                                                                            region.Spline.RotationZ,
                                                                            region.Spline.TranslationXY),
                                                              region.SplineRoiOffset);

            var newPosition = MediaFramePanoramaModel.FocusPoint.RoiPosition;

            ((IMediaFrameModelSplineRoiFocusPoint)MediaFramePanoramaModel).SetSplineRoiPosition(new Point3D(newPosition.X, newPosition.Y, oldPosition.Z));

        }

        /// <summary>
        /// For an unknown name, logs an error and returns an empty list, so the new spline gets no
        /// control points.
        /// </summary>
        private IEnumerable<Point3D> LoadSpline(string name)
        {
            if (!_curveConfigurations.ContainsKey(name))
            {
                _logger.Error($"could not find panorama curve with name: {name}");
                return new List<Point3D>();
            }

            // Flattens every point to Z = 0, e.g. (10, 20, 5) becomes (10, 20, 0).
            return _curveConfigurations[name].Select(point3D => new Point3D(point3D.X, point3D.Y, 0)).ToList();
        }
    }
}
