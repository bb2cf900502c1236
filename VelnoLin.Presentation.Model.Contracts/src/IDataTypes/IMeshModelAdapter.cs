using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;

namespace VelnoLin.Presentation.Model.Contracts.IDataTypes
{
    /// <summary>
    /// Hands the CAD/CAM meshes a 3D frame view model shows on to the view that renders them; each
    /// 3D frame view model makes its own adapter.
    /// </summary>
    public interface IMeshModelAdapter
    {
        /// <summary>The meshes shown; empty while the frame shows none.</summary>
        IReadOnlyList<IMeshAnnotationModel> Meshes { get; set; }
    }
}
