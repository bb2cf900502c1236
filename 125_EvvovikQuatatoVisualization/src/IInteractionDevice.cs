using System.Windows.Input;
using System;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// IInteractionDevice that provides necessary functionality for 
    /// the xyz-Center-Interactionhandling.
    /// </summary>
    public interface IInteractionDevice
    {
        /// <summary>
        /// Adds a delegate to the queue of the 3D window's dispatcher and returns immediately.
        /// The delegate will be executed while the 3D window is rendering.
        /// </summary>
        /// <param name="d"></param>
        void AsyncInvoke(Delegate d);

        /// <summary>
        /// Mouse capture keeps pointer events flowing to the 3D window while a drag leaves its
        /// bounds; pair each capture with a release.
        /// </summary>
        void CaptureMouse();

        /// <summary>
        /// Ends the capture taken by CaptureMouse.
        /// </summary>
        void ReleaseMouseCapture();

        /// <summary>
        /// Lets a handler check capture before releasing it or reacting to a move.
        /// </summary>
        bool HasMouseCapture();

        /// <summary>
        /// Sets the pointer cursor shown over the 3D window.
        /// </summary>
        void ChangeCursor(Cursor c);
    }
}
