using Evvovik.Quatato.Utilities;
using System;

namespace Evvovik.Quatato.Domain.Context
{
    /// <summary>
    /// A set of parameters defining a rectangle. Generally speaking, you define a rectangle by specifying its origin and the size
    /// of the displayed rectangle, together with the plane it is projected onto.
    /// </summary>
    public class RectangleParams
    {
        #region Fields
        private OrientedRectangle rectangle;
        /// <summary>
        /// Stored as a callback rather than a plane, so each call returns whatever the supplier
        /// gives at that moment. It is null until assigned, and invoking it then throws.
        /// </summary>
        private Func<OrientedPlane> _getProjectionPlane;
        /// <summary>
        /// Same pattern as the projection plane callback: unset means null, so callers must check
        /// before invoking.
        /// </summary>
        private Func<double> _getSceneResolution;
        /// <summary>
        /// Defaults to false, so control points stay unmapped unless a caller opts in.
        /// </summary>
        private bool _mapControlPointsToProjection;
        /// <summary>
        /// Starts as null, so readers must allow for no original plane until a caller assigns one.
        /// Nothing here sets it from GetProjectionPlane.
        /// </summary>
        private OrientedPlane _originalProjectionPlane;
        #endregion
        #region Properties
        /// <summary>
        /// Defines the displayed rectangle. This rectangle may or may not match the on disk, tightest or minimum sized bounding rectangle.
        /// </summary>
        public OrientedRectangle Rectangle
        {
            get => rectangle;
            set
            {
                // The setter stores the reference as given, with no validation, so null is
                // accepted.
                rectangle = value;
            }
        }
        /// <summary>
        /// Defines a function whose return value defines the plane of projection. Generally, this plane is what the
        /// ultimate rectangle resulting from the selected region of interest should be, but if you are allowing the underlying algorithms
        /// to guess, then this can be an empty plane.
        /// </summary>
        public Func<OrientedPlane> GetProjectionPlane { get => _getProjectionPlane; set => _getProjectionPlane = value; }
        /// <summary>
        /// The scene resolution
        /// </summary>
        public Func<double> GetSceneResolution { get => _getSceneResolution; set => _getSceneResolution = value; }
        /// <summary>
        /// When this is set to true, the control points defined by this core rectangle shape can also be
        /// projected back into the 3D space allowing for more revolved movement of the core rectangle (for 3D and alignment purposes)
        /// </summary>
        public bool MapControlPointsToProjection { get => _mapControlPointsToProjection; set => _mapControlPointsToProjection = value; }
        /// <summary>
        /// The original projection plane
        /// </summary>
        public OrientedPlane OriginalProjectionPlane
        {
            get => _originalProjectionPlane;
            set
            {
                _originalProjectionPlane = value;
            }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Constructor that doesn't take any positional parameters.
        /// </summary>
        public RectangleParams()
        {
        }
        #endregion
    }
}
