/*
 * Base for interactive line models: it holds a line pen, a selection pen and a render mode, and
 * gives subclasses a hit test in canvas pixels. HitTestWithPoint walks the points as consecutive
 * segments, projects both ends of each through the scene's render device, and reports a hit when
 * the query point lies within tolerance of any segment. ConvertPointToSpace maps patient-space
 * points to projection space before that projection.
 */
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.SceneModels;
using System.Collections.Generic;
using System.Security;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
    public abstract class SceneModelLineBase<TScene> : SceneModelInteractive<TScene> where TScene : Scene
    {
        private Pen _selectionLinePen;
        private Pen _linePen;

        private LineRenderMode _lineRenderMode;

        protected SceneModelLineBase(SceneModelConfig<TScene> config, Pen linePen)
            : base(config)
        {
            LinePen = linePen;
            // The selection pen starts as the same pen as the line pen until a caller assigns
            // another.
            SelectionLinePen = linePen;
        }

        public Pen SelectionLinePen
        {
            get
            {
                return _selectionLinePen;
            }
            set
            {
                _selectionLinePen = value;
            }
        }

        public Pen LinePen
        {
            get
            {
                return _linePen;
            }
            set
            {
                _linePen = value;
            }
        }

        public LineRenderMode LineRenderMode
        {
            get
            {
                return _lineRenderMode;
            }
            set
            {
                _lineRenderMode = value;
            }
        }

        /// <summary>
        /// Tolerance is in canvas pixels, because the query point is compared with projected
        /// segment ends. Fewer than two points form no segment and return false.
        /// </summary>
        protected bool HitTestWithPoint(Point point, IEnumerable<Point3D> pointList, double tolerance, bool pointListIsInPatientSpace = true)
        {
            // The device dimensions are read once and reused for every projection in the loop.
            RenderDeviceDimensions rd = Scene.RenderDevice.CurrentDimensions;

            Point3D prevPoint = new Point3D();
            double distance = 0;

            bool firstIteration = true;
            foreach (var currPoint in pointList)
            {
                if (firstIteration)
                {
                    prevPoint = currPoint;
                    firstIteration = false;
                    continue;
                }

                // The value these calls write to distance is not read; the segment distance below
                // overwrites it.
                var startCanvasPoint = Scene.RenderDevice.WorldToCanvasPixel(ConvertPointToSpace(prevPoint, pointListIsInPatientSpace), rd, out distance);
                var endCanvasPoint = Scene.RenderDevice.WorldToCanvasPixel(ConvertPointToSpace(currPoint, pointListIsInPatientSpace), rd, out distance);

                if (DistanceComputation.PointLineSegment2D(point, startCanvasPoint, endCanvasPoint, out distance) < tolerance)
                {
                    return true;
                }
                else
                {
                    // Each segment's end becomes the next segment's start, so n points test n-1
                    // segments, stopping at the first hit.
                    prevPoint = currPoint;
                }
            }

            return false;
        }

        private Point3D ConvertPointToSpace(Point3D point, bool pointIsInPatientSpace)
        {
            // Points flagged as patient space go through Scene.PatientToProjection; the rest are
            // taken as already in projection space.
            return pointIsInPatientSpace == false
                ? point
                : Scene.PatientToProjection(point);
        }
    }
}
