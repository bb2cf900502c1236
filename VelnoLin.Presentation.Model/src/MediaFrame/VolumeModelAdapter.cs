using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Model.MediaFrame
{
    /// <summary>Holds the volume a frame shows for the view that renders it; tells when it changes.</summary>
    public class VolumeModelAdapter : NotifyPropertyChangedBase, IVolumeModelAdapter
    {
        private IVolumeModel _volume;

        public IVolumeModel Volume
        {
            get { return _volume; }
            set { CompareSetRaiseProperty(ref _volume, value); }
        }
    }

    /// <summary>Holds the CAD/CAM meshes a 3D frame shows for the view that renders them; tells when they change.</summary>
    public class MeshModelAdapter : NotifyPropertyChangedBase, IMeshModelAdapter
    {
        private IReadOnlyList<IMeshAnnotationModel> _meshes = new IMeshAnnotationModel[0];

        public IReadOnlyList<IMeshAnnotationModel> Meshes
        {
            get { return _meshes; }
            set { CompareSetRaiseProperty(ref _meshes, value ?? new IMeshAnnotationModel[0]); }
        }
    }
}
