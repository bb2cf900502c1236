using System;

namespace VelnoLin.Business.MediaManagement.Contracts.CadCam
{
    /// <summary>
    /// The settings of one mesh chosen in the CAD/CAM editor.
    /// </summary>
    public interface ICadCamMeshSetting
    {
        Guid Id { get; }

        string Name { get; }

        CadCamMeshDescriptor CadCamModelType { get; }

        bool AcceptForImport { get; }
    }
}
