/*
 * Interactive scene model that is also a 3D point list and is bound to a PointBasedMeasurement,
 * with separate pens for normal and selected lines.
 */
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Domain.Measurement;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.SceneModelInterfaces;

namespace Evvovik.Quatato.Visualization
{
    public interface ISceneModelPointBasedMeasurement : ISceneModelInteractive, IPoint3DList
    {
        PointBasedMeasurement Measurement { get; }

        Pen LinePen { get; set; }

        Pen SelectionLinePen { get; set; }
    }
}
