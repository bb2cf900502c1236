/*
 * Pairs a CAD/CAM mesh descriptor with the label text shown for it, as a plain holder whose two
 * properties are read and written without any checks.
 */
using VelnoLin.Business.MediaManagement.Contracts.CadCam;

namespace Evvovik.CadCamEditor.Models
{
    public class ComboBoxItemMeshDescriptor
    {
        private CadCamMeshDescriptor _meshDescriptor;
        private string _meshLabelText;

        public CadCamMeshDescriptor MeshDescriptor
        {
            get => _meshDescriptor;
            set { _meshDescriptor = value; }
        }

        public string MeshLabelText
        {
            get => _meshLabelText;
            set { _meshLabelText = value; }
        }
    }
}
