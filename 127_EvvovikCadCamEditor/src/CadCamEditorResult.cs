/*
 * Carries the result of a CAD/CAM editing session as three settable values: a normals flip flag, a
 * list of per-mesh settings, and a 3D transformation matrix. The properties only read and write
 * their backing fields, with no validation or copying.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;

namespace Evvovik.CadCamEditor
{
    /// <summary>
    /// Provides data transfer object for CAD/CAM editor results.
    /// </summary>
    /// <seealso cref="ICadCamEditorResult" />
    internal class CadCamEditorResult : ICadCamEditorResult
    {
        private bool _flipNormals;
        /// <summary>
        /// This stays null until it is assigned. The setter keeps the caller's list reference, so
        /// later changes to that list show through the getter.
        /// </summary>
        private List<ICadCamMeshSetting> _meshSettings;
        /// <summary>
        /// Matrix3D is a value type, so the getter returns a copy and editing that copy leaves the
        /// stored transformation unchanged.
        /// </summary>
        private Matrix3D _meshTransformation;

        /// <inheritdoc />
        public bool FlipNormals
        {
            get
            {
                return _flipNormals;
            }
            set
            {
                _flipNormals = value;
            }
        }

        /// <inheritdoc />
        public List<ICadCamMeshSetting> MeshSettings
        {
            get
            {
                return _meshSettings;
            }
            set
            {
                _meshSettings = value;
            }
        }

        /// <inheritdoc />
        public Matrix3D MeshTransformation
        {
            get
            {
                return _meshTransformation;
            }
            set
            {
                _meshTransformation = value;
            }
        }
    }
}
