using System;
using System.Windows;

namespace Evvovik.Presentation.MediaManagement.Helper
{
    public static class Utilities
    {
        /// <summary>
        /// Evaluates if the movement from mouse down point and the current mouse position is big enough to start a drag.
        /// </summary>
        /// <param name="initialMousePosition">This is the initial point of the left mouse button down.</param>
        /// <param name="currentPosition">This is the current position of the mouse.</param>
        /// <returns><c>True</c>, if movement is big enough. Else the value is <c>False</c>.</returns>
        public static bool IsMovementBigEnough(Point initialMousePosition, Point currentPosition)
        {
            // Either axis alone is enough: a purely horizontal or purely vertical move that
            // reaches the system drag distance starts a drag, so a diagonal move can trigger one
            // before its straight-line length reaches that distance.
            return Math.Abs(currentPosition.X - initialMousePosition.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                   Math.Abs(currentPosition.Y - initialMousePosition.Y) >= SystemParameters.MinimumVerticalDragDistance;
        }
    }
}
