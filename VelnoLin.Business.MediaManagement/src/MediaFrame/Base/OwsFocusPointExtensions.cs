using System;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    /// <summary>
    /// Moves a focus point held through its contract interface (as frame contracts expose it).
    /// </summary>
    public static class OwsFocusPointExtensions
    {
        /// <summary>
        /// The focus point moved to <paramref name="roiPosition"/> (region coordinates), kept in its
        /// region; see <see cref="OwsFocusPoint.ChangeRoiPosition"/>.
        /// </summary>
        public static IOwsFocusPoint ChangeRoiPosition(this IOwsFocusPoint focusPoint, Point3D roiPosition)
        {
            if (focusPoint == null)
                throw new ArgumentNullException(nameof(focusPoint));

            if (focusPoint is OwsFocusPoint owsFocusPoint)
                return owsFocusPoint.ChangeRoiPosition(roiPosition);

            throw new NotSupportedException("The focus point type " + focusPoint.GetType().FullName + " cannot be moved.");
        }
    }
}
