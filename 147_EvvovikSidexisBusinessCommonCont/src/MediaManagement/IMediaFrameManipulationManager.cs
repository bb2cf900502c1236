/*
 * Declares rotation and mirroring of a media frame model. It exposes a separate step size for
 * clockwise and for counter-clockwise rotation, and resource keys for the icon and icon brush of
 * each command. Both the Can methods and the action methods take the caller's own execute and
 * canExecute delegates, together with the angle in degrees or an AxisAligned2DMirroring value. The
 * action methods can suppress a confirmation dialog.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Media.Contracts;
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaManagement
{
    public interface IMediaFrameManipulationManager
    {
        double SingleClockwiseRotationStep { get; }

        double SingleCounterClockwiseRotationStep { get; }

        string IconResourceKeyRotateClockwise { get; }

        string IconBrushResourceKeyRotateClockwise { get; }

        string IconResourceKeyRotateCounterClockwise { get; }

        string IconBrushResourceKeyRotateCounterClockwise { get; }

        string IconResourceKeyMirrorHorizontal { get; }

        string IconBrushResourceKeyMirrorHorizontal { get; }

        string IconResourceKeyMirrorVertical { get; }

        string IconBrushResourceKeyMirrorVertical { get; }

        bool CanRotateFrame(IMediaFrameModel frame, Func<double, bool> canExecute, double degrees);

        void RotateFrame(
            IMediaFrameModel frame,
            Action<double> execute,
            Func<double, bool> canExecute,
            double degrees,
            bool suppressConfirmationDialog = false);

        bool CanMirrorFrame(
            IMediaFrameModel frame,
            Func<AxisAligned2DMirroring, bool> canExecute,
            AxisAligned2DMirroring mirroring);

        void MirrorFrame(
            IMediaFrameModel frame,
            Action<AxisAligned2DMirroring> execute,
            Func<AxisAligned2DMirroring, bool> canExecute,
            AxisAligned2DMirroring mirroring,
            bool suppressConfirmationDialog = false);
    }
}
