/*
 * Declares a volume slice frame that also has a box region of interest with a focus point. It adds
 * axis rotation state: a reference point, rotation angles with a settable range, and two separate
 * rotation requests. Flags report rotation or focus-point movement in progress, and the started,
 * finished and reset members mark the rotation lifecycle.
 */
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    public interface ISidexisMediaFrameSlice : IMediaFrameVolSliceModel, IMediaFrameBoxRoiFocusPoint
    {
        bool IsAxisRotationOngoing { get; }

        bool IsFocusPointMovementOngoing { get; }

        bool IsRotationFinished { get; }

        AxisRotationRequest AxisRotationRequest { get; set; }

        AxisRotationRequest RotationSynchroRequest { get; set; }

        Point3D AxisReferencePoint { get; set; }

        Rotation AxisRotationAngles { get; set; }

        RangeWithDefault<double> RotationAngleRange { get; set; }

        void SliceRotationStarted();

        void SliceRotationFinished();

        void ResetSliceRotation();

        void DeregisterEndoInteractionCallbacks(EndoLayoutInteraction endoInteraction);
    }
}
