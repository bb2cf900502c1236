using System;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;

namespace VelnoLin.Presentation.Model.Interaction
{
    /// <summary>
    /// Lets the user jump with the focus of a panorama frame: a click moves the focus point to the
    /// volume point shown under the mouse (on the panorama surface), so the other views of the volume
    /// follow it there.
    /// </summary>
    public class InteractorJumpable : InteractorBase
    {
        public InteractorJumpable(PriorityInfo priority, IMediaFrameVolPanoramaModel frame)
            : base(priority)
        {
            Frame = frame ?? throw new ArgumentNullException(nameof(frame));
        }

        public IMediaFrameVolPanoramaModel Frame { get; }

        public override bool OnMouseLeftButtonDown(Point position, int clickCount)
        {
            if (clickCount != 1 || Frame.Volume == null)
                return false;

            var content = Frame.FrameToContent(position);
            Frame.SetPosition(Frame.ContentToProjection(new Point3D(content.X, content.Y, 0.0)));
            return true;
        }
    }
}
