using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    /// <summary>
    /// A frame rendering a volume (and optional CAD/CAM meshes) in 3D.
    /// </summary>
    public interface IMediaFrameVol3DModel : IMediaFrameVolProjection
    {
        ITransferFunctionModel TransferFunction { get; set; }

        /// <summary>The mesh shown together with the volume (e.g. a face scan); null shows none.</summary>
        IMeshModel Mesh { get; set; }

        OrientedRectangle ClippingPlane { get; set; }

        ICadCamCaseModel CadCamCaseModel { get; }

        double BoneValueShift { get; set; }

        RangeWithDefault<double> BoneValueShiftRange { get; }

        double MeshOpacity { get; set; }

        RangeWithDefault<double> MeshOpacityRange { get; }

        IReadOnlyList<IMeshAnnotationModel> CadCamMeshList { get; }

        IMeshesCaseAnnotationModel CadCamMeshesCase { get; }
    }
}
